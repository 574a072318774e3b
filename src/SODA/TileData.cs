using UnityEngine;

namespace SODA
{
	/// <summary>
	/// One entry of a tile set: what a new tile looks like and the tag it carries. A null Sprite
	/// means no tile is created.
	/// </summary>
	public class TileData
	{
		public string Tag;
		public float Rotation;
		public Sprite Sprite;
		public bool FlipHorizontally;
		public bool FlipVertically;
		public int OrderInLayer;
	}
}
