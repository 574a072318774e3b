using System.Collections.Generic;

namespace SODA
{
	/// <summary>
	/// A list of tile kinds. In set 0 the first six entries are the base elements.
	/// </summary>
	[System.Serializable]
	public class TileSet
	{
		public List<TileData> TileList = new List<TileData>();
	}
}
