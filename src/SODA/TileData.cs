using UnityEngine;

namespace SODA
{
	/// <summary>
	/// One entry of a tile set: what a new tile looks like and the tag it carries. A null Sprite
	/// means no tile is created. The tile-set file gives the tag (and any rotation, flip or
	/// order); the sprite is set after loading, every tile sharing the one placeholder.
	/// </summary>
	[System.Serializable]
	public class TileData
	{
		public string Tag;
		public float Rotation;
		[System.NonSerialized]
		public Sprite Sprite;
		public bool FlipHorizontally;
		public bool FlipVertically;
		public int OrderInLayer;
	}
}
