using System.Collections.Generic;

namespace SODA
{
    [System.Serializable]
    public class TileSet
    {
        public List<TileData> TileList = new List<TileData>();
    }
}
