using UnityEngine;
using System.Collections.Generic;

namespace SODA
{
	/// <summary>
	/// The board's tile sets: [0] the base elements (first six) and the other drop tiles, [1] the
	/// tiles with "dir" tags, [2] the bear tiles.
	/// </summary>
	public class TileSetManager
	{
		public List<TileSet> TileSets = new List<TileSet>();

		/// <summary>
		/// A random base element of set 0 for a new drop, or null when there is none.
		/// </summary>
		public TileData getRandomDropTileData(bool bAllowSpecial)
		{
			if (TileSets.Count == 0 || TileSets[0].TileList.Count == 0)
			{
				return null;
			}
			int nBaseNum = Mathf.Min(6, TileSets[0].TileList.Count);
			return TileSets[0].TileList[Random.Range(0, nBaseNum)];
		}
	}
}
