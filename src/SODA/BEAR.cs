using System.Collections.Generic;
using UnityEngine;

namespace SODA
{
    /// <summary>
    /// Struct constructors must assign every field. This one also gives useGrids its own list,
    /// which default(BEAR) leaves null. Copies of a BEAR still share that list.
    /// </summary>
    public struct BEAR
    {
        public Grid grid;                   // °î¸¶À» ¸»°î¸®´Ï±î ÈÄº¸ÁöÀÇ ³ªÄÚÁöÁ¡À» ÀúÀåÇÑ´Ù.
        public int width;                // ±æÀÌ
        public int height;               // Å©±â
        public List<Grid> useGrids;
        public bool bFindFlag;
        public bool bHorizontalFlag;     // °î¸¶ÀÇ ¹æÇâÀÌ °¡·Î ¹æÇâÀÎÁö ¼¼·Î ¹æÇâÀÎÁö ¾Ë¸°´Ù.
        public float fCenterCol;           // ¿½ñ¹Þ´Â ÀüÅõ·Î ¼¾ÅÍÁ¡ÀÇ col Á¤º¸
        public float fCenterRow;           // ¿½ñ¹Þ´Â ÀüÅõ·Î ¼¾ÅÍÁ¡ÀÇ row Á¤º¸

        public BEAR( bool _bFindFlag)
        {
            grid = new Grid();
            width = 0;
            height = 0;
            useGrids = new List<Grid>();
            bFindFlag      = _bFindFlag;
            bHorizontalFlag = false;
            fCenterCol = 0;
            fCenterRow = 0;
        }
    }
}
