/*
 * Serializable level description: LevelData carries version, ID, map size and layers, and each
 * layer holds tiles with a tag, row, column and fall index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SODA
{
    [System.Serializable]
    public class TileParam
    {
        public string strTag;
        public int nRow;
        public int nCol;
        public int nFallIndex;
    }
    [System.Serializable]
    public class LayerData
    {
        public string strLayerName;
        public List<TileParam> listTileParam;
    }
    [System.Serializable]
    public class LevelData
    {
        public int nVersion;
        public int nLevelID;
        public int nMapSizex;
        public int nMapSizey;
        public List<LayerData> listLayerData;
    }
    /// <summary>
    /// Pairs a GameObject with a flag telling whether that object is currently taken.
    /// </summary>
    public class CACHEGAMEOBJECT
    {
        public bool bUsed;      // ÇöÀç»çÅÍ¿¡¼­ »ç¿ëÁßÀÎÁö
        public GameObject go;

    }
}
