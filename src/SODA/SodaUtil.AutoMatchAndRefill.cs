/*
 * Finds matches already on the board without a player move and turns each into a reward prop or a
 * plain removal by a fixed priority. It also refills emptied cells, resolves a hit on stacked
 * cover layers and runs the fish prop's flight. CheckAutoMatch scans the elem layer cell by cell
 * and builds horizontal and vertical runs for each tile, and the isCanAutoMatch helpers re-check a
 * found chain so a bigger shape through any of its tiles wins. Drops walk the m_dictTilesDir
 * lists, whose index 0 is the cell dropNewElement fills. useFish hands control through a LeanTween
 * callback to setUseFishComplete, which hits the target through useRemovePropInKey. All share the
 * grid through m_tileMapInstance and index layers by MapSize.x * row + col.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SODA
{
    // solitaire--soda--4 各种算法工具类
    public partial class SodaUtil
    {
        // ----------------------- 可自动匹配的情况检测 ---------------------

        //检查是否可以自动消除--》 5+
        public static bool isCanAutoMatch6(ref List<Tile> curChain, ref List<Tile> resChain)
        {
            // Each tile of the given chain is tried as a centre. The search ends at the first tile
            // whose horizontal and vertical runs combine into a 5+ shape of more than five tiles.
            for (int i = 0; i < curChain.Count; i++)
            {
                Tile curTile = curChain[i];
                //检查水平连锁
                List<Tile> chainH = new List<Tile>();
                int numInHor = getHorizontalChain(curTile, chainH);
                //检查竖直连锁
                List<Tile> chainV = new List<Tile>();
                int numInVer = getVerticalChain(curTile, chainV);

                // Clear empties whichever list the caller's variable holds. get5PlusChain then
                // rebinds that same variable through out, so the caller keeps the list built by
                // the last try, even a failed one.
                resChain.Clear();
                bool isCur5Plus = get5PlusChain(ref chainH, ref chainV, out resChain);
                // The strict > 5 is what sets this apart from isCanAutoMatch5: a shape of exactly
                // five passes there but not here.
                if (isCur5Plus && resChain.Count > 5)
                {
                    return true;
                }
            }

            // Also reached for an empty curChain, in which case resChain is left as the caller
            // passed it.
            return false;
        }

        //检查是否可以自动消除--》 5
        public static bool isCanAutoMatch5(ref List<Tile> curChain, ref List<Tile> resChain)
        {
            // Same scan as isCanAutoMatch6 with the bound relaxed to five or more. CheckAutoMatch
            // uses it to see whether any tile of a smaller shape it found also belongs to a 5+
            // shape.
            for (int i = 0; i < curChain.Count; i++)
            {
                Tile curTile = curChain[i];
                //检查水平连锁
                List<Tile> chainH = new List<Tile>();
                int numInHor = getHorizontalChain(curTile, chainH);
                //检查竖直连锁
                List<Tile> chainV = new List<Tile>();
                int numInVer = getVerticalChain(curTile, chainV);

                resChain.Clear();
                bool isCur5Plus = get5PlusChain(ref chainH, ref chainV, out resChain);
                // Example: a shape returned with exactly 5 tiles gives true here, while
                // isCanAutoMatch6 would reject it.
                if (isCur5Plus && resChain.Count >= 5)
                {
                    return true;
                }
            }

            return false;
        }

        //检查是否可以自动去除--》 T
        public static bool isCanAutoMatchT(ref List<Tile> curChain, ref List<Tile> resChain)
        {
            // Returns on the first tile whose runs getTChain accepts. No size check is added on
            // top of getTChain's own answer.
            for (int i = 0; i < curChain.Count; i++)
            {
                Tile curTile = curChain[i];
                //检查水平连锁
                List<Tile> chainH = new List<Tile>();
                int numInHor = getHorizontalChain(curTile, chainH);
                //检查竖直连锁
                List<Tile> chainV = new List<Tile>();
                int numInVer = getVerticalChain(curTile, chainV);

                resChain.Clear();
                bool isCurT = getTChain(ref chainH, ref chainV, out resChain);
                if (isCurT)
                {
                    return true;
                }
            }

            return false;
        }

        //检查是否可以自动消除--》 4
        public static bool isCanAutoMatch4(ref List<Tile> curChain, ref List<Tile> resChain, out bool bVflag)
        {
            for (int i = 0; i < curChain.Count; i++)
            {
                // Same per-tile scan using get4Chain. On success the out flag also reports which
                // run was four long.
                Tile curTile = curChain[i];
                //检查水平连锁
                List<Tile> chainH = new List<Tile>();
                int numInHor = getHorizontalChain(curTile, chainH);
                //检查竖直连锁
                List<Tile> chainV = new List<Tile>();
                int numInVer = getVerticalChain(curTile, chainV);


                resChain.Clear();
                bool isCur4 = get4Chain(ref chainH, ref chainV, out resChain);
                if (isCur4)
                {
                    // bVflag follows the horizontal run length of the tile that found the 4 shape:
                    // a run of exactly 4 gives true, any other count gives false. CheckAutoMatch
                    // maps true to PropType_4V.
                    if (numInHor == 4)
                    {
                        bVflag = true;
                    }
                    else
                    {
                        bVflag = false;
                    }

                    return true;
                }
            }
            // An out parameter must be set on every path. With no 4 shape it is false, and
            // resChain holds the list from the last try.
            bVflag = false;
            return false;
        }

        //检查是否可以自动消除--》 消风车 
        public static bool isCanAutoMatchSquare(ref List<Tile> curChain, ref List<Tile> resChain)
        {
            // getSquareChain takes resChain by ref rather than out, so the same list is reused
            // across tries. Clearing it first starts each try empty.
            for (int i = 0; i < curChain.Count; i++)
            {
                Tile curTile = curChain[i];
                resChain.Clear();
                bool bFlag = getSquareChain(ref curTile, ref resChain);
                if (bFlag == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans every cell of the elem layer once and resolves each settled tile's match in the
        /// order 5+, T, 4, square, 3. Every shape below 5+ is first re-checked, through any of its
        /// tiles, against the larger shapes so the best reward wins. The first tile of the chosen
        /// chain gets the reward type, rewardPropElems receives the chain, and m_nAutoMatchNum
        /// grows by 5, 3, 2, 2 or 1. Every exit returns false, so all results come through those
        /// side effects.
        /// </summary>
        public static bool CheckAutoMatch()
        {
            TileLayer elemLayer = getLayerByName("elem");
            // Without an elem layer there is nothing to scan.
            if (elemLayer == null)
            {
                return false;
            }

            for (int k = 0; k < m_tileMapInstance.MapSize.x; k++)
            {
                for (int m = 0; m < m_tileMapInstance.MapSize.y; m++)
                {
                    // Row-major key. With MapSize.x = 9, column k = 2 in row m = 3 gives 9*3+2 =
                    // 29. The outer loop runs over columns, so cells are visited column by column.
                    int keyNum = (int)(m_tileMapInstance.MapSize.x * m + k);
                    Tile curTile = elemLayer.Tiles[keyNum];
                    if (curTile == null)
                    {
                        continue;
                    }
                    int pathCount = curTile.m_dropPath.Count;
                    // A tile already marked for removal, whose prop move hasn't finished, or that
                    // still has drop-path points is skipped and left for a later call.
                    if (curTile.m_bIsNeedRemove || !curTile.m_bMovePropElemComplete || pathCount > 0)
                    {
                        continue;
                    }
                    //检查水平连锁
                    List<Tile> chainH = new List<Tile>();
                    // Both runs are built once per tile and shared by all the shape checks below.
                    int numInHor = getHorizontalChain(curTile, chainH);
                    //检查竖直连锁
                    List<Tile> chainV = new List<Tile>();
                    int numInVer = getVerticalChain(curTile, chainV);

                    //检查是否有第五种情况
                    List<Tile> resChain = new List<Tile>();
                    //          检查是否可以自动消除--》 5+
                    bool isCur5Plus = get5PlusChain(ref chainH, ref chainV, out resChain);
                    // A 5+ shape needs no re-check, since nothing ranks above it. Its sub-tag is
                    // cleared, and it adds 5 to the auto-match count.
                    if (isCur5Plus)
                    {
                        resChain[0].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                        resChain[0].m_strSamekindSubTag = string.Empty;
                        m_tileMapInstance.rewardPropElems(ref resChain, true);
                        m_tileMapInstance.m_nAutoMatchNum += 5;
                        continue;
                    }
                    //          检查是否可以自动消除--》 T
                    // 1. 先检查是否有5+宝石 2. 检查是否可以自动消除--》 4
                    bool isCurT = getTChain(ref chainH, ref chainV, out resChain);
                    if (isCurT)
                    {
                        List<Tile> chain5 = new List<Tile>();
                        // A T may share a tile with a 5+ shape found from another of its tiles.
                        // isCanAutoMatch5 tries every tile of the T, and a hit replaces the T with
                        // that 5+ chain.
                        bool isNextAutoMatch5 = isCanAutoMatch5(ref resChain, ref chain5);
                        if (isNextAutoMatch5)
                        {
                            chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                            chain5[0].m_strSamekindSubTag = string.Empty;
                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 5;
                            continue;
                        }
                        // Otherwise the T stands: its first tile takes PropType_T and the count
                        // rises by 3.
                        resChain[0].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                        m_tileMapInstance.rewardPropElems(ref resChain, true);
                        m_tileMapInstance.m_nAutoMatchNum += 3;
                        continue;
                    }
                    //          检查是否可以自动消除--》 4
                    // 1. 先怎是否有5+宝石 2. 检查是否可以自动消除--》 T
                    bool isCur4 = get4Chain(ref chainH, ref chainV, out resChain);
                    if (isCur4)
                    {
                        List<Tile> chain5 = new List<Tile>();
                        bool isNextAutoMatch5 = isCanAutoMatch5(ref resChain, ref chain5);
                        if (isNextAutoMatch5)
                        {
                            chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                            chain5[0].m_strSamekindSubTag = string.Empty;
                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 5;
                            continue;
                        }
                        // chain5 is reused here: isCanAutoMatchT rebinds it through out to the
                        // chain it returns.
                        bool isNextAutoMatchT = isCanAutoMatchT(ref resChain, ref chain5);
                        if (isNextAutoMatchT)
                        {
                            chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 3;
                            continue;
                        }
                        // A horizontal run of exactly 4 gives PropType_4V; any other horizontal
                        // count gives PropType_4H.
                        if (numInHor == 4)
                        {
                            resChain[0].m_enumRewardPropType = enumPROPTYPE.PropType_4V;
                        }
                        else
                        {
                            resChain[0].m_enumRewardPropType = enumPROPTYPE.PropType_4H;
                        }

                        m_tileMapInstance.rewardPropElems(ref resChain, true);
                        m_tileMapInstance.m_nAutoMatchNum += 2;
                        continue;
                    }
                    // 检查是否可以自动消除--》 消风车 
                    List<Tile> chainSqu = new List<Tile>();
                    // Reached only when no 5+, T or 4 shape passes through curTile. getSquareChain
                    // fills chainSqu in place.
                    bool bSquareFlag = getSquareChain(ref curTile, ref chainSqu);
                    if (bSquareFlag == true)
                    {
                        List<Tile> chain5 = new List<Tile>();
                        bool isNextAutoMatch5 = isCanAutoMatch5(ref chainSqu, ref chain5);
                        if (isNextAutoMatch5)
                        {
                            chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                            chain5[0].m_strSamekindSubTag = string.Empty;
                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 5;
                            continue;
                        }
                        bool isNextAutoMatchT = isCanAutoMatchT(ref chainSqu, ref chain5);
                        if (isNextAutoMatchT)
                        {
                            chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 3;
                            continue;
                        }
                        // bVflag comes from the horizontal run of whichever square tile found the
                        // 4 shape, not from curTile.
                        bool bVflag = false;
                        bool isNextAutoMatch4 = isCanAutoMatch4(ref chainSqu, ref chain5, out bVflag);
                        if (isNextAutoMatch4)
                        {
                            if (bVflag)
                            {
                                chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_4V;
                            }
                            else
                            {
                                chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_4H;
                            }

                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 2;
                            continue;
                        }

                        // When no bigger shape passes through any square tile, the square itself
                        // becomes a PropType_FISH reward worth 2.
                        chainSqu[0].m_enumRewardPropType = enumPROPTYPE.PropType_FISH;
                        m_tileMapInstance.rewardPropElems(ref chainSqu, true);
                        m_tileMapInstance.m_nAutoMatchNum += 2;
                        continue;

                    }
                    //          检查是否可以自动消除--》 3
                    bool isCur3 = get3Chain(ref chainH, ref chainV, out resChain);
                    if (isCur3)
                    {
                        List<Tile> chain5 = new List<Tile>();

                        // A plain three is the last resort, so it is re-checked against every
                        // larger shape, the square included, before it is removed as is.
                        bool isNextAutoMatch5 = isCanAutoMatch5(ref resChain, ref chain5);
                        if (isNextAutoMatch5)
                        {
                            chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_5;
                            chain5[0].m_strSamekindSubTag = string.Empty;
                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 5;
                            continue;
                        }
                        bool isNextAutoMatchT = isCanAutoMatchT(ref resChain, ref chain5);
                        if (isNextAutoMatchT)
                        {
                            chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_T;
                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 3;
                            continue;
                        }
                        bool bVflag = false;
                        bool isNextAutoMatch4 = isCanAutoMatch4(ref resChain, ref chain5, out bVflag);
                        if (isNextAutoMatch4)
                        {
                            if (bVflag)
                            {
                                chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_4V;
                            }
                            else
                            {
                                chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_4H;
                            }

                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 2;
                            continue;
                        }
                        bool isNextAutoMatchSquare = isCanAutoMatchSquare(ref resChain, ref chain5);
                        if (isNextAutoMatchSquare)
                        {
                            chain5[0].m_enumRewardPropType = enumPROPTYPE.PropType_FISH;
                            m_tileMapInstance.rewardPropElems(ref chain5, true);
                            m_tileMapInstance.m_nAutoMatchNum += 2;
                            continue;
                        }
                        // 消除相关
                        for (int i = 0; i < resChain.Count; i++)
                        {
                            Tile tile = resChain[i];
                            // The match-3 flag is set on every tile of the run. Only tiles with an
                            // empty drop path are passed to markTileNeedRemove; moving tiles keep
                            // just the flag.
                            tile.m_bMatch3RemoveFlag = true;
                            if (tile.m_dropPath.Count > 0)
                            {
                                continue;
                            }
                            markTileNeedRemove(ref tile);
                        }
                        // A plain three adds 1 to the count.
                        m_tileMapInstance.m_nAutoMatchNum++;

                        continue;
                    }
                }
            }

            return false;
        }

        /**
         * 检查水果类型是否相同
         * */
        public static bool isSameKindByType(string strTypeA, string strTypeB)
        {
            // Plain string equality: two types match only when both strings are identical, case
            // included. Two nulls also count as the same.
            if (strTypeA == strTypeB)
            {
                return true;
            }

            return false;
        }

        //========================================================
        // --------------------- 元素下落检测 ---------------------

        /**
         * 消除元素后往下掉落元素,  统计每一列往下掉落的元素。最后对整个元素列表进行掉落。
         * */
        public static void dropOldElement_newFunc()
        {
            // 进行坠落的元素表清空
            m_tileMapInstance.m_acrossVector.Clear();

            // Paths are computed for every listed tile before any drop starts.
            initDropPath_newFunc();

            TileLayer layer = getLayerByName("elem");
            // Each key of m_dictTilesDir holds one direction's list of cells. The tile that moves
            // is looked up in the elem layer at each listed cell's row and column rather than
            // taken from the list itself.
            foreach (string direct in m_tileMapInstance.m_dictTilesDir.Keys)
            {
                List<Tile> elemTileList = m_tileMapInstance.m_dictTilesDir[direct];              //拿到每一列的下落元素列表
                for (int i = elemTileList.Count - 1; i >= 0; i--)                  // 倒叙遍历下落元素
                {
                    // Walking from the last entry toward index 0 handles cells far from the spawn
                    // end before those behind them. Index 0 is where dropNewElement places new
                    // tiles.
                    int currow = elemTileList[i].m_nRow;
                    int curcol = elemTileList[i].m_nCol;
                    int nkey = (int)(m_tileMapInstance.MapSize.x * currow + curcol);                    // 映射键
                    Tile elemTile = layer.Tiles[nkey];                              // 获取对应的元素块
                    if (elemTile == null)
                    {
                        continue;
                    }
                    if (true != elemTile.canDrop())
                    {
                        continue;
                    }
                    // The true argument is what separates this path-based drop from
                    // dropOldElement_oldFunc, which calls drop() and builds no paths first.
                    elemTile.drop(true);
                }
            }
        }

        /// <summary>
        /// Builds drop paths for every droppable tile in the same list order as the drop. The whole
        /// pass repeats while any initDropPath call asks for recalculation, and the method returns
        /// true in every case.
        /// </summary>
        public static bool initDropPath_newFunc()
        {
            bool bNeedRecal = false;

            TileLayer layer = getLayerByName("elem");
            foreach (string direct in m_tileMapInstance.m_dictTilesDir.Keys)
            {
                List<Tile> elemTileList = m_tileMapInstance.m_dictTilesDir[direct];              //拿到每一列的下落元素列表
                for (int i = elemTileList.Count - 1; i >= 0; i--)                  // 倒叙遍历下落元素
                {
                    int currow = elemTileList[i].m_nRow;
                    int curcol = elemTileList[i].m_nCol;
                    int nkey = (int)(m_tileMapInstance.MapSize.x * currow + curcol);                    // 映射键
                    Tile elemTile = layer.Tiles[nkey];                              // 获取对应的元素块
                    if (elemTile == null)
                    {
                        continue;
                    }
                    if (true != elemTile.canDrop())
                    {
                        continue;
                    }
                    // The |= keeps the flag set once any tile in this pass requests another pass.
                    bNeedRecal |= elemTile.initDropPath(ref currow, ref curcol, true);
                    // A path longer than 20 points is logged and clears the flag gathered so far
                    // in this pass. Tiles visited later in the same pass can still set it again.
                    if (elemTile.m_dropPath.Count > 20)
                    {
                        Debug.Log("--- elemTile.m_dropPath.Count:   " + elemTile.m_dropPath.Count);
                        bNeedRecal = false;
                    }
                }
            }
            if (bNeedRecal == true)
            {
                // The recursion re-runs the full pass over all lists and ends once a pass finishes
                // with the flag clear.
                initDropPath_newFunc();
            }
            return true;
        }

        /**
        * 消除元素后往下掉落元素,  统计每一列往下掉落的元素。最后对整个元素列表进行掉落。
        * */
        public static void dropOldElement_oldFunc()
        {
            // 进行坠落的元素表清空
            m_tileMapInstance.m_acrossVector.Clear();

            // Same list walk as dropOldElement_newFunc, but no paths are built first and each tile
            // calls drop() with no arguments.
            TileLayer layer = getLayerByName("elem");
            foreach (string direct in m_tileMapInstance.m_dictTilesDir.Keys)
            {
                List<Tile> elemTileList = m_tileMapInstance.m_dictTilesDir[direct];              //拿到每一列的下落元素列表
                for (int i = elemTileList.Count - 1; i >= 0; i--)                  // 倒叙遍历下落元素
                {
                    int currow = elemTileList[i].m_nRow;
                    int curcol = elemTileList[i].m_nCol;
                    int nkey = (int)(m_tileMapInstance.MapSize.x * currow + curcol);                    // 映射键
                    Tile elemTile = layer.Tiles[nkey];                              // 获取对应的元素块
                    if (elemTile == null)
                    {
                        continue;
                    }
                    if (true != elemTile.canDrop())
                    {
                        continue;
                    }
                    elemTile.drop();
                }
            }
        }

        /**
         * 元素掉落, 坠落掏空的方块---注意有块空的时候，最上面的坑元素会出现坠落现象
         * */
        public static void dropNewElement()
        {
            TileLayer layerElemBG = getLayerByName("elem");
            if (layerElemBG == null)
            {
                return;
            }
            // The nutInfo layer is optional; without it no nut tiles are spawned.
            TileLayer layerNutBG = getLayerByName("nutInfo");

            // The spawn offsets live on each list's first cell. They count the tiles spawned there
            // during this call, so they start from zero on every call.
            foreach (string drict in m_tileMapInstance.m_dictTilesDir.Keys)
            {
                List<Tile> tilelist = m_tileMapInstance.m_dictTilesDir[drict];
                tilelist[0].m_nRoundx = 0;
                tilelist[0].m_nRoundy = 0;
            }
            TileLayer layerSodaBG = getLayerByName("soda");


            // Integer Random.Range excludes its upper bound, so this call may spawn at most 3, 4
            // or 5 prop tiles.
            int createPropTotal = UnityEngine.Random.Range(3, 6);

            int createPropNum = 0;
            // Passes repeat until one full pass spawns nothing. A spawn cell takes another tile in
            // a later pass only if its elem layer entry is empty again by then.
            while (true)
            {
                bool stable = true;
                foreach (string drict in m_tileMapInstance.m_dictTilesDir.Keys)
                {
                    List<Tile> tilelist = m_tileMapInstance.m_dictTilesDir[drict];

                    int row = tilelist[0].m_nRow;
                    int col = tilelist[0].m_nCol;


                    int nkey = (int)(m_tileMapInstance.MapSize.x * row + col);

                    // A spawn cell covered by a soda tile gets no new element from this method.
                    if (layerSodaBG != null)
                    {
                        Tile sodaTile = layerSodaBG.Tiles[nkey];
                        if (sodaTile != null)
                        {
                            continue;
                        }
                    }

                    Tile elemTileBG = layerElemBG.Tiles[nkey];

                    // Only an empty, droppable spawn cell gets a new tile.
                    if (elemTileBG == null && isCanDropGrid(row, col))
                    {
                        int nRoundx = 0, nRoundy = 0;
                        enumDropDir endDropDir = getGridDropDir(row, col);

                        // Each spawn pushes the start one more cell away along the drop axis and
                        // zeroes the other axis. Example for DropDir_TB: three tiles spawned at
                        // one list start at row+1, row+2 and row+3, so their start points never
                        // coincide.
                        switch (endDropDir)
                        {
                            case enumDropDir.DropDir_TB:
                                tilelist[0].m_nRoundx = 0;
                                tilelist[0].m_nRoundy += 1;
                                break;
                            case enumDropDir.DropDir_BT:
                                tilelist[0].m_nRoundx = 0;
                                tilelist[0].m_nRoundy += -1;
                                break;
                            case enumDropDir.DropDir_LR:
                                tilelist[0].m_nRoundx += -1;
                                tilelist[0].m_nRoundy = 0;
                                break;
                            case enumDropDir.DropDir_RL:
                                tilelist[0].m_nRoundx += 1;
                                tilelist[0].m_nRoundy = 0;
                                break;
                        }

                        nRoundx = tilelist[0].m_nRoundx;
                        nRoundy = tilelist[0].m_nRoundy;

                        string tilename;

                        Tile newtile = null;

                        bool bSwapFlag = false;

                        // A nutIn marker on the spawn cell lets getRandomNutTile supply the tile.
                        // If it reports failure, the normal choice below overwrites whatever it
                        // wrote to newtile.
                        if (layerNutBG != null)
                        {
                            Tile NutTile = layerNutBG.Tiles[nkey];
                            if (NutTile != null)
                            {
                                if (NutTile.tag == "nutIn")
                                {
                                    bool ret = getRandomNutTile(out newtile, col);
                                    if (ret)
                                    {
                                        bSwapFlag = true;
                                    }
                                }
                            }
                        }

                        bool bRandProp6Flag = false;
                        // While m_bSwapTwoProp6Flag is set, each non-nut spawn has a 20% chance
                        // (values 0..19 out of 0..99) of being a random prop tile. This holds
                        // until createPropNum reaches createPropTotal.
                        if (m_tileMapInstance.m_bSwapTwoProp6Flag && bSwapFlag == false)
                        {
                            int nrand = UnityEngine.Random.Range(0, 100);
                            if (nrand < 20)
                            {
                                if (createPropNum < createPropTotal)
                                {
                                    createPropNum++;
                                    bRandProp6Flag = true;
                                    newtile = getRandomPropTile(out tilename);
                                    Debug.Log(string.Format("--dropNewElement--createProp--{0}", createPropNum));
                                }
                            }
                        }


                        if (false == bRandProp6Flag && bSwapFlag == false)
                        {
                            newtile = getRandomTile(out tilename);
                        }

                        // The tile is registered at the spawn key at once. Its path runs from the
                        // offset start to the spawn cell's own position.
                        newtile.m_nRow = row; newtile.m_nCol = col; newtile.m_dirTag = drict;

                        Vector2 bgnpos = GetGridIndexPosInWorldSpace(new Vector2(col + nRoundx, row + nRoundy));
                        newtile.gameObject.transform.position = bgnpos;
                        layerElemBG.Tiles[nkey] = newtile;

                        Vector2 lastpos = GetGridIndexPosInWorldSpace(new Vector2(col, row));
                        newtile.m_dropPath.Add(bgnpos);
                        newtile.m_dropPath.Add(lastpos);

                        newtile.drop();
                        // Any spawn keeps the loop going and marks the grid unstable.
                        stable = false;

                        m_tileMapInstance.m_bGridStableFlag = false;
                    }
                }

                if (stable)
                {
                    break;
                }
            }
        }

        /**
	     * 元素掉落, 坠落掏空的方块---但是这里改成 苏打层 1层的相关 生成 泡泡方块
	     * */
        public static void sodaNewElement()
        {
            // Needs both the elem and soda layers and returns without doing anything if either is
            // missing.
            TileLayer layerElemBG = getLayerByName("elem");
            if (layerElemBG == null)
            {
                return;
            }
            TileLayer layerSodaBG = getLayerByName("soda");
            if (layerSodaBG == null)
            {
                return;
            }

            // New tiles start one row index lower than their target cell (row - 1) and move into
            // it.
            int sodaMoveRow = 1;


            foreach (string drict in m_tileMapInstance.m_dictTilesDir.Keys)
            {
                List<Tile> tilelist = m_tileMapInstance.m_dictTilesDir[drict];

                // Unlike dropNewElement, the cell used is the last entry of each direction list,
                // and only when a soda tile sits there.
                int row = tilelist[tilelist.Count - 1].m_nRow;
                int col = tilelist[tilelist.Count - 1].m_nCol;
                int nkey = (int)(m_tileMapInstance.MapSize.x * row + col);


                Tile sodaTileBG = layerSodaBG.Tiles[nkey];
                if (sodaTileBG == null)
                {
                    continue;
                }
                Tile elemTileBG = layerElemBG.Tiles[nkey];

                if (elemTileBG == null && isCanDropGrid(row, col))
                {
                    string tilename;
                    Tile newtile = getRandomTile(out tilename);

                    newtile.m_nRow = row; newtile.m_nCol = col; newtile.m_dirTag = drict;

                    Vector2 bgnpos = GetGridIndexPosInWorldSpace(new Vector2(col, row - sodaMoveRow));
                    newtile.gameObject.transform.position = bgnpos;
                    layerElemBG.Tiles[nkey] = newtile;

                    Vector2 lastpos = GetGridIndexPosInWorldSpace(new Vector2(col, row));
                    newtile.m_dropPath.Add(bgnpos);
                    newtile.m_dropPath.Add(lastpos);

                    newtile.drop();
                    // The break ends the whole scan, so at most one tile is spawned per call.
                    break;
                }
            }
        }

        /**
         * 将此方块设置为即将被消除, 此处应该有分情况： 有无盖子覆盖： 有： 消除盖子  无： 标记json 方块为消除   然后通过步调函数 自动消除
         **/
        public static void useRemovePropInKey(int nKey)
        {
            // Forwards with bBoosterFlag false, so every layer hit goes through
            // markTileNeedRemove.
            useRemovePropInKey(nKey, false);
        }

        /**
         * 将此方块设置为即将被消除, 此处应该有分情况： 有无盖子覆盖： 有： 消除盖子  无： 标记json 方块为消除   然后通过步调函数 自动消除
         **/
        public static void useRemovePropInKey(int nKey, bool bBoosterFlag)
        {
            // elemLayer is indexed without a null check, so callers need an elem layer; the other
            // layers are optional.
            TileLayer elemLayer = getLayerByName("elem");
            TileLayer cocLayer = getLayerByName("coc");
            TileLayer iceLayer = getLayerByName("ice");
            TileLayer netLayer = getLayerByName("net");
            TileLayer transLayer = getLayerByName("trans");
            TileLayer cookieLayer = getLayerByName("cookie");
            TileLayer netTerrainLayer = getLayerByName("netTerrain");

            Tile curTile = elemLayer.Tiles[nKey];
            if (curTile != null)
            {
                if (curTile.m_bIsNeedRemove == true)
                {
                    return;
                }
                // An element already marked for removal, or one whose tag contains nut, ends the
                // call before any cover above it is touched.
                if (curTile.tag.Contains("nut"))
                {
                    return;
                }
            }

            // 优化 预设 一个上面有网络 => 只调用摧毁网络 不会调用到别的
            if (netLayer != null)
            {
                // Covers are checked top-down: net, netTerrain, trans, cookie, coc, then ice, then
                // the element. Each of the first five returns after handling an unmarked tile, so
                // one call strips one cover. A cover that is already marked is passed over to the
                // next layer.
                Tile netTile = netLayer.Tiles[nKey];
                if (netTile != null)
                {
                    // The element's m_bUsedProp5Flag is cleared whenever this cover exists,
                    // whether or not the cover is already marked.
                    if (curTile != null)
                    {
                        curTile.m_bUsedProp5Flag = false;
                    }
                    if (netTile.m_bIsNeedRemove == false)
                    {
                        // A booster removes the net at once, with its sound; without a booster the
                        // net is only marked. The flag is set before removeTile, so this method
                        // treats the net as handled if it is still found in the layer.
                        if (bBoosterFlag == true)
                        {
                            AudioManager.instance.PlayNetBreakSound();
                            netTile.m_bIsNeedRemove = true;
                            m_tileMapInstance.removeTile(netTile.gameObject);
                        }
                        else
                        {
                            markTileNeedRemove(ref netTile);
                        }
                        return;
                    }
                }
            }

            if (netTerrainLayer != null)
            {
                Tile netTerrainTile = netTerrainLayer.Tiles[nKey];
                if (netTerrainTile != null)
                {
                    if (curTile != null)
                    {
                        curTile.m_bUsedProp5Flag = false;
                    }
                    if (netTerrainTile.m_bIsNeedRemove == false)
                    {
                        if (bBoosterFlag == true)
                        {
                            AudioManager.instance.PlayNetBreakSound();
                            netTerrainTile.m_bIsNeedRemove = true;
                            m_tileMapInstance.removeTile(netTerrainTile.gameObject);
                        }
                        else
                        {
                            markTileNeedRemove(ref netTerrainTile);
                        }
                        // Set whenever an unmarked net terrain is hit, with or without a booster.
                        m_tileMapInstance.m_bRemoveNetTerrainFlag = true;
                        return;
                    }
                }
            }


            if (transLayer != null)
            {
                Tile transTile = transLayer.Tiles[nKey];
                if (transTile != null)
                {
                    if (curTile != null)
                    {
                        curTile.m_bUsedProp5Flag = false;
                    }
                    if (transTile.m_bIsNeedRemove == false)
                    {
                        // A booster removes only the trans1 variant at once; other trans tiles are
                        // marked even under a booster.
                        if (bBoosterFlag == true && transTile.tag == "trans1")
                        {
                            AudioManager.instance.PlayBeeGlueSound();
                            transTile.m_bIsNeedRemove = true;
                            m_tileMapInstance.removeTile(transTile.gameObject);
                        }
                        else
                        {
                            markTileNeedRemove(ref transTile);
                        }
                        return;
                    }
                }
            }

            if (cookieLayer != null)
            {
                Tile cookieTile = cookieLayer.Tiles[nKey];
                if (cookieTile != null)
                {
                    if (curTile != null)
                    {
                        curTile.m_bUsedProp5Flag = false;
                    }
                    if (cookieTile.m_bIsNeedRemove == false)
                    {
                        // Likewise, only cookie1 is removed at once by a booster; other cookies
                        // are marked.
                        if (bBoosterFlag == true && cookieTile.tag == "cookie1")
                        {
                            AudioManager.instance.PlayBoxBreakSound();
                            cookieTile.m_bIsNeedRemove = true;
                            m_tileMapInstance.removeTile(cookieTile.gameObject);
                        }
                        else
                        {
                            markTileNeedRemove(ref cookieTile);
                        }
                        return;
                    }
                }
            }

            if (cocLayer != null)//防止循环消除
            {
                Tile cocolateTile = cocLayer.Tiles[nKey];
                if (cocolateTile != null)
                {
                    if (curTile != null)
                    {
                        curTile.m_bUsedProp5Flag = false;
                    }
                    if (cocolateTile.m_bIsNeedRemove == false)
                    {
                        // A booster removes any chocolate except coc2 at once; coc2 is marked
                        // instead.
                        if (bBoosterFlag == true && cocolateTile.tag != "coc2")
                        {
                            AudioManager.instance.PlayChocolateBreakSound();
                            cocolateTile.m_bIsNeedRemove = true;
                            m_tileMapInstance.removeTile(cocolateTile.gameObject);
                        }
                        else
                        {
                            markTileNeedRemove(ref cocolateTile);
                        }


                        // Any tag other than blackcoc counts as white chocolate for these flags.
                        if (cocolateTile.tag == "blackcoc")
                        {
                            m_tileMapInstance.m_bDelBlackCocFlag = true;
                        }
                        else
                        {
                            m_tileMapInstance.m_bDelWhiteCocFlag = true;
                        }
                        return;
                    }
                }
            }

            // Ice does not return, so the element beneath is hit in the same call. A booster
            // removes ice1 at once; other ice is marked.
            if (iceLayer != null)//防止循环消除
            {
                Tile iceTile = iceLayer.Tiles[nKey];
                if (iceTile != null && iceTile.m_bIsNeedRemove == false)
                {
                    if (bBoosterFlag == true && iceTile.tag == "ice1")
                    {
                        AudioManager.instance.PlayIceBreakSound(1);
                        iceTile.m_bIsNeedRemove = true;
                        m_tileMapInstance.removeTile(iceTile.gameObject);
                    }
                    else
                    {
                        markTileNeedRemove(ref iceTile);
                    }
                }
            }

            if (curTile != null)
            {
                if (curTile.m_bIsNeedRemove == false)
                {
                    // A booster removes a plain element at once. An element carrying a prop type
                    // is always marked instead of being removed directly.
                    if (bBoosterFlag == true && curTile.m_enumPropType == enumPROPTYPE.PropType_NULL)//防止循环消除
                    {
                        curTile.m_bIsNeedRemove = true;
                        m_tileMapInstance.removeTile(curTile.gameObject);
                    }
                    else
                    {
                        markTileNeedRemove(ref curTile);
                    }
                    return;
                }

            }
        }

        /**
         * 苏打瓶用下, 须找到第一行
         **/
        public static int getSodaLine()
        {
            // Rows are scanned from the highest index down, and the first row holding any soda
            // tile is returned, or -1 when there is none. The soda layer is used without a null
            // check.
            TileLayer layer = getLayerByName("soda");
            int curLineRow = -1;
            for (int i = (int)(m_tileMapInstance.MapSize.y - 1); i >= 0; --i)
            {
                for (int j = 0; j < (int)m_tileMapInstance.MapSize.x; ++j)
                {
                    int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
                    Tile curTile = layer.Tiles[nKey];
                    if (curTile != null)
                    {
                        curLineRow = i;
                        return curLineRow;
                    }
                }
            }

            return curLineRow;
        }

        // 苏打瓶的上升
        public static void useSodaBottle(Tile bottletile)
        {
            // 获取道具块行列
            int propRow = bottletile.m_nRow;
            int propCol = bottletile.m_nRow;

            // getSodaLine returns the highest row holding soda, so row sodaRow + 1 holds none yet.
            // With no soda at all, -1 + 1 makes row 0 the one filled.
            int sodaRow = getSodaLine();
            // Nothing is added once soda reaches the last row index, MapSize.y - 1.
            if (sodaRow >= m_tileMapInstance.MapSize.y - 1)
            {
                return;
            }
            TileLayer layerSodaBG = getLayerByName("soda");

            for (int i = 0; i < m_tileMapInstance.MapSize.x; ++i)
            {
                // Meta grids are skipped and get no soda.
                bool meta = isMetaGrid(sodaRow + 1, i);
                if (meta == true)
                {
                    continue;
                }

                string drict = getDirTagByGrid(sodaRow + 1, i);                //根据位置获取方向信息

                int indexKey = (int)(m_tileMapInstance.MapSize.x * (sodaRow + 1) + i);   //索引键值
                Tile newtile = getTileByTag("soda");    //生成一个新的泡泡元素
                newtile.m_nRow = sodaRow + 1; newtile.m_nCol = i; newtile.m_dirTag = drict;
                Vector2 posView = GetGridIndexPosInWorldSpace(new Vector2(i, sodaRow + 1));
                newtile.gameObject.transform.position = posView;

                // Each soda tile is placed directly at its cell, with no drop path.
                layerSodaBG.Tiles[indexKey] = newtile;
            }
        }

        /// <summary>
        /// LeanTween completion handler for useFish; obj is the object[] built there, with the
        /// target at index 0. A live target is made stable, loses its target mark and shows the
        /// pre-crush effect. It is then hit through useRemovePropInKey with bBoosterFlag true. Fish
        /// time ends and the stable timer restarts even when the target is null.
        /// </summary>
        public static void setUseFishComplete(object obj)
        {
            object[] tempobj = obj as object[];
            Tile fishTarget = tempobj[0] as Tile;
            bool bTargetFlag = false;
            if (fishTarget == null)
            {
            }
            else
            {
                bTargetFlag = true;
            }
            if (bTargetFlag == true)
            {
                fishTarget.m_bStableFlag = true;
                fishTarget.m_bFishTarget = false;
                useEffect(fishTarget, enumParticleEffectType.EnumPSEffectType_FISH_PRECRUSH);


                int nRow = fishTarget.m_nRow;
                int nCol = fishTarget.m_nCol;
                // The key is rebuilt from the target's row and column with the same row-major
                // formula the layers use.
                int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
                resetFishTargetGrid(nKey);
                useRemovePropInKey(nKey, true);
            }

            m_tileMapInstance.m_bUseFishPropTime = false;
            m_tileMapInstance.m_fStableTime = 0.0f;
        }

        //通过距离求得鱼的飞的时间
        public static float getFishFlyTime(float fDis)
        {
            // The distance argument does not affect the result: every flight lasts 1.4 seconds,
            // and each call also plays the swim sound.
            AudioManager.instance.PlayBeeSwimSound();
            return 1.4f;
        }

        public static LTBezierPath getFishFlyPath(Vector3 strtPos, Vector3 endPos)
        {
            // The control point lies off the start-end line: the half-vector from the midpoint to
            // the end is turned 90 degrees each way. Example: start (0,0,0) and end (2,0,0) give
            // midpoint (1,0,0), half-vector (1,0,0) and candidates (1,1,0) and (1,-1,0).
            Vector3 posm = (strtPos + endPos) / 2;

            Vector3 vector = endPos - posm;
            Vector3 posa = new Vector3(-1 * vector.y, vector.x, vector.z);
            Vector3 posb = new Vector3(vector.y, -1 * vector.x, vector.z);
            Vector3 ptone = posa + posm;
            Vector3 pttwo = posb + posm;

            // Both candidates are scaled about the world origin, not the midpoint, by a random
            // factor from 0.6 to 1.5. With 1.5, the example's first point becomes (1.5,1.5,0).
            float curbz = UnityEngine.Random.Range(0.6F, 1.5F);
            ptone *= curbz; pttwo *= curbz;
            Vector3 ptm = ptone;
            // If the first point falls outside -4.5..4.5 in x or y, the second is taken without a
            // bounds check of its own.
            if (ptm.x < -0.5f - 4 || ptm.x > 0.5f + 4 || ptm.y < -0.5f - 4 || ptm.y > 0.5f + 4)
            {
                ptm = pttwo;
            }

            // Using the same point for both controls gives the curve a single bend toward ptm.
            LTBezierPath path = new LTBezierPath(new Vector3[] { strtPos, ptm, ptm, endPos });

            return path;
        }

        //使用道具1
        private static void useFish(Tile proptile)
        {
            // The fish-time flag stays set until setUseFishComplete or the no-target branch clears
            // it.
            m_tileMapInstance.m_bUseFishPropTime = true;
            m_tileMapInstance.m_bGridStableFlag = false;
            proptile.m_bStableFlag = false; // a bee leaving its cell is no target for another bee (twoFishSwap)

            Tile fishTarget;
            // When no target is found, the prop tile is kept (stable, to fire again) and the fish time ends.
            enumTILETYPE eType = fishSelectRandomTile(ref proptile, out fishTarget);
            // m_bGridStableFlag stays false in this branch even though no flight starts.
            if (eType == enumTILETYPE.TileType_NULL)
            {
                Debug.Log("---- useFish --fishTarget==null?--error!----");
                m_tileMapInstance.m_bUseFishPropTime = false;
                proptile.m_bStableFlag = true;
                return;
            }
            // setUseFishComplete clears this mark when the flight ends.
            fishTarget.m_bFishTarget = true;

            // Both positions are read before the prop tile is destroyed below; the flight uses
            // only these copies.
            Vector3 bgnPos = proptile.transform.position;
            Vector3 fishTargetPos = fishTarget.transform.position;
            float fDis = Vector3.Distance(bgnPos, fishTargetPos);

            float fTime = getFishFlyTime(fDis);

            //对鱼选择的块创建一个选中的效果
            ParticleEffectObj effFishSel = ParticleEffectObj.CreateAndShow(fishTarget, enumParticleEffectType.EnumPSEffectType_FishSel);
            effFishSel.delayRemoveEffect(fTime);

            //方向加拖尾效果 bgPropElem layer上的表现
            ParticleEffectObj curEffObj = ParticleEffectObj.CreateAndShow(proptile, enumParticleEffectType.EnumPSEffectType_FISHFLY);
            // The effect's GameObject is what flies, not the prop tile. The tile's prop type is
            // cleared and the tile is destroyed right after.
            GameObject effGO = curEffObj.getEffectGO();
            curEffObj.delayRemoveEffect(fTime);
            proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            UnityEngine.Object.DestroyObject(proptile.gameObject);

            // 使用path走的方式可以控制路线轨迹了。
            LTBezierPath path = getFishFlyPath(bgnPos, fishTargetPos);
            // The tween runs for the same fTime that sets both effect lifetimes and turns the
            // effect along the path in 2D.
            LTDescr curDR = LeanTween.move(effGO, path.pts, fTime).setOrientToPath2d(true);
            object[] tempobj = { fishTarget };
            // The target reaches setUseFishComplete wrapped in an object[] passed as the
            // completion parameter.
            curDR.setOnComplete(new System.Action<object>(setUseFishComplete)).setOnCompleteParam(tempobj);
        }

        /**
   * 创建一个道具的粒子效果, 采用图片方式
   **/
        public static void useEffect(Tile proptile, enumParticleEffectType enumType)
        {
            ParticleEffectObj curEffObj = ParticleEffectObj.CreateAndShow(proptile, enumType);

            // Effects on a tile last 3 seconds, or 5 for EnumPSEffectType_EFFECTSWAPTWO5.
            float fTime = 3;
            if (enumType == enumParticleEffectType.EnumPSEffectType_EFFECTSWAPTWO5)
            {
                fTime = 5f;
            }
            curEffObj.delayRemoveEffect(fTime);
        }

        // 创建一个游戏道具的选中效果
        public static BoosterEffectObj useGameItemSelEffect(Vector3 posEffect, string strGameItemKey)
        {
            // No removal delay is set here; the effect object is handed back to the caller.
            BoosterEffectObj effObj = BoosterEffectObj.CreateAndShow(posEffect, strGameItemKey);
            return effObj;
        }

        /**
        * 创建一个道具的粒子效果, 采用图片方式
        **/
        public static void useEffect(Vector2 posEffect, enumParticleEffectType enumType)
        {
            ParticleEffectObj curEffObj = ParticleEffectObj.CreateAndShow(posEffect, enumType);

            // Position-based effects last 2 seconds, and the prop-5 energy effect lasts
            // m_fProp5Time plus 0.2 seconds.
            float fTime = 2f;
            if (enumType == enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY)
            {
                fTime = m_fProp5Time + 0.2f;
            }
            curEffObj.delayRemoveEffect(fTime);
        }
    }
}
