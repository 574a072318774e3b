using UnityEngine;

namespace SODA
{
    /// <summary>
    /// One kind of tile in a tile set. The tile-set file gives the tag (and, where not the
    /// default, rotation, flips and order); every tile shares the one placeholder sprite, so a
    /// tile is known by its tag.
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
