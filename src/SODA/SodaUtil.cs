/*
 * Static helpers for a grid-based tile-matching board, all working on the one TileMap stored by
 * InitTileMapInstance, which must run before any other call. Position helpers convert world points
 * to grid cells and back using the map's transform, tile size and, outside editor mode, a
 * half-map-size offset. Cell queries look layers up by name and index each layer's flat Tiles
 * array as row * MapSize.x + col. Tile builders take TileData from the map's tile sets, create a
 * GameObject through getNewTile and parent it under the chosen layer. Chain finders collect runs
 * of same-kind tiles on the "elem" layer, and the get*Chain selectors pick which run qualifies for
 * a reward.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SODA
{
    public partial class SodaUtil
    {
        public static float m_fProp5Time = 1.75f;
        public static int m_sCurUsedGOindex;
        /// <summary>
        /// Added to half the map's size on each axis only when Config.EDITOR_FLAG is false; the 0.5
        /// on Y pushes the computed bottom edge half a unit lower.
        /// </summary>
        private static float m_fFixedOffsetX = 0f;
        private static float m_fFixedOffsetY = 0.5f;
        /// <summary>
        /// Every helper below dereferences this without a null check, so it must be set through
        /// InitTileMapInstance first.
        /// </summary>
        public static TileMap m_tileMapInstance;
        public static void InitTileMapInstance(TileMap tileMap) { m_tileMapInstance = tileMap; }
        /// <summary>
        /// Edges count as inside. Example with an 8x10 map of 1-unit tiles at (0,0) in runtime
        /// mode: half width 4+0=4 and half height 5+0.5=5.5 give left -4, right 4, bottom -5.5, top
        /// 4.5. In editor mode both halves are 0, so the transform position is the bottom-left
        /// corner.
        /// </summary>
        public static bool IsInTileMap(Vector2 pos)
        {
            float fMapWidthHalf = 0f, fMapHeightHalf = 0f;
            if (Config.EDITOR_FLAG == false)
            {
                fMapWidthHalf = m_tileMapInstance.MapSize.x / 2 + m_fFixedOffsetX;
                fMapHeightHalf = m_tileMapInstance.MapSize.y / 2 + m_fFixedOffsetY;
            }
            float fLeft = m_tileMapInstance.transform.position.x - fMapWidthHalf;
            float fRight = fLeft + m_tileMapInstance.MapSize.x * m_tileMapInstance.TileSize.x;
            float fBottom = m_tileMapInstance.transform.position.y - fMapHeightHalf;
            float fTop = fBottom + m_tileMapInstance.MapSize.y * m_tileMapInstance.TileSize.y;
            return pos.x >= fLeft && pos.x <= fRight && pos.y >= fBottom && pos.y <= fTop;
        }
        /// <summary>
        /// Same bounds test as the Vector2 overload; z is ignored.
        /// </summary>
        public static bool IsInTileMap(Vector3 pos)
        {
            float fMapWidthHalf = 0f, fMapHeightHalf = 0f;
            if (Config.EDITOR_FLAG == false)
            { 
                fMapWidthHalf = m_tileMapInstance.MapSize.x / 2 + m_fFixedOffsetX;
                fMapHeightHalf = m_tileMapInstance.MapSize.y / 2 + m_fFixedOffsetY;
            }
            float fLeft = m_tileMapInstance.transform.position.x - fMapWidthHalf;
            float fRight = fLeft + m_tileMapInstance.MapSize.x * m_tileMapInstance.TileSize.x;
            float fBottom = m_tileMapInstance.transform.position.y - fMapHeightHalf;
            float fTop = fBottom + m_tileMapInstance.MapSize.y * m_tileMapInstance.TileSize.y;
            return pos.x >= fLeft && pos.x <= fRight && pos.y >= fBottom && pos.y <= fTop;
        }
        /// <summary>
        /// x becomes the column and y the row. The int cast truncates toward zero, so a point up to
        /// one tile left of or below the map also yields 0, and the result is not clamped. Example
        /// on the 8x10 map above: (-3.2, 0.7) gives (-3.2+4)/1=0.8 → col 0 and (0.7+5.5)/1=6.2 →
        /// row 6.
        /// </summary>
        public static Vector2 TransformPositionToGridIndex(Vector2 position)
        {
            float fMapWidthHalf = 0f, fMapHeightHalf = 0f;
            if (Config.EDITOR_FLAG == false)
            { 
                fMapWidthHalf = m_tileMapInstance.MapSize.x / 2 + m_fFixedOffsetX;
                fMapHeightHalf = m_tileMapInstance.MapSize.y / 2 + m_fFixedOffsetY;
            }
            Vector2 gridIndex = new Vector2((int)((position.x-
                m_tileMapInstance.transform.position.x+ fMapWidthHalf) / m_tileMapInstance.TileSize.x),
                (int)((position.y -
                m_tileMapInstance.transform.position.y + fMapHeightHalf) / m_tileMapInstance.TileSize.y));
            return gridIndex;
        }
        /// <summary>
        /// Same conversion as the Vector2 overload; z is ignored.
        /// </summary>
        public static Vector2 TransformPositionToGridIndex(Vector3 position)
        {
            float fMapWidthHalf = 0f, fMapHeightHalf = 0f;
            if (Config.EDITOR_FLAG == false)
            { 
                fMapWidthHalf = m_tileMapInstance.MapSize.x / 2 + m_fFixedOffsetX;
                fMapHeightHalf = m_tileMapInstance.MapSize.y / 2 + m_fFixedOffsetY;
            }
            Vector2 gridIndex = new Vector2((int)((position.x-
                m_tileMapInstance.transform.position.x+ fMapWidthHalf) / m_tileMapInstance.TileSize.x),
                (int)((position.y -
                m_tileMapInstance.transform.position.y + fMapHeightHalf) / m_tileMapInstance.TileSize.y));
            return gridIndex;
        }
        /// <summary>
        /// Forces both components into the valid index range, e.g. (9, -2) on an 8x10 map becomes
        /// (7, 0).
        /// </summary>
        public static Vector2 ClampGridIndex(Vector2 gridIndex)
        {
            return new Vector2((int)(Mathf.Clamp(gridIndex.x, 0, m_tileMapInstance.MapSize.x - 1)),
                (int)(Mathf.Clamp(gridIndex.y, 0, m_tileMapInstance.MapSize.y - 1)));
        }
        /// <summary>
        /// Inverse of TransformPositionToGridIndex that returns the centre of the cell. Example on
        /// the 8x10 map: (0,6) → (0.5,6.5) → plus (-4,-5.5) → (-3.5,1.0), which maps back to cell
        /// (0,6).
        /// </summary>
        public static Vector2 GetGridIndexPosInWorldSpace(Vector2 gridIndex)
        {
            Vector2 gridIndexPos = new Vector2( gridIndex.x * m_tileMapInstance.TileSize.x, 
                gridIndex.y * m_tileMapInstance.TileSize.y);
            gridIndexPos += new Vector2(0.5f*m_tileMapInstance.TileSize.x, 0.5f*m_tileMapInstance.TileSize.y);
            float fMapWidthHalf = 0f, fMapHeightHalf = 0f;
            if (Config.EDITOR_FLAG == false)
            { 
                fMapWidthHalf = m_tileMapInstance.MapSize.x / 2 + m_fFixedOffsetX;
                fMapHeightHalf = m_tileMapInstance.MapSize.y / 2 + m_fFixedOffsetY;
            }
            gridIndexPos += new Vector2(m_tileMapInstance.transform.position.x - fMapWidthHalf, 
                m_tileMapInstance.transform.position.y - fMapHeightHalf);
            return gridIndexPos;
        }
        /// <summary>
        /// Row and col are not range-checked here, so they must lie on the map before the Tiles
        /// array is indexed.
        /// </summary>
        public static bool isMeta2Grid(int row, int col)
        {
            TileLayer layerMeta = getLayerByName("meta");
            if (layerMeta == null)
            {
                return false;
            }
            // Flat key is row-major, e.g. width 8, row 2, col 3 → 19.
            int nTileKey = (int)(m_tileMapInstance.MapSize.x * row + col);
            Tile tile = layerMeta.Tiles[nTileKey];
            // A cell counts only when a meta tile exists there and its GameObject carries the
            // "meta2" tag.
            if (tile != null && tile.gameObject.tag == "meta2")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runtime mode uses the map's name-keyed dictionary; editor mode scans TileLayers and
        /// returns the first layer whose GameObject name matches. Both return null when nothing is
        /// found.
        /// </summary>
        public static TileLayer getLayerByName(string strLayerName)
        {
            if (!Config.EDITOR_FLAG)
            {
                bool found = m_tileMapInstance.m_dictTileLayers.ContainsKey(strLayerName);
                if (found)
                {
                    return m_tileMapInstance.m_dictTileLayers[strLayerName];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                for (int i = 0; i < m_tileMapInstance.TileLayers.Count; i++)
                {
                    if (strLayerName == m_tileMapInstance.TileLayers[i].gameObject.name)
                    {
                        return m_tileMapInstance.TileLayers[i];
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Any tile present in the "meta" layer at the cell counts, whatever its tag.
        /// </summary>
        public static bool isMetaGrid(int nRow, int nCol)
        {
            TileLayer layerMeta = getLayerByName("meta");
            if (layerMeta == null)
            {
                return false;
            }
            int nTileKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
            // Only the flat key is range-checked: with width 8, row 0 col 9 gives key 9 and reads
            // row 1 col 1.
            if (nTileKey < 0 || nTileKey >= layerMeta.Tiles.Length)
            {
                return false;
            }
            Tile tile = layerMeta.Tiles[nTileKey];
            if (tile == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True only when the cell is not meta, the "elem" slot is empty and the "elemBear", "coc"
        /// and "cookie" slots are empty too.
        /// </summary>
        public static bool isNeedFillGrid(int nRow, int nCol)
        {
            if (isMetaGrid(nRow, nCol))
            {
                return false;
            }
            TileLayer layer = getLayerByName("elem");
            if (layer == null)
            {
                return false;
            }
            int nTileKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
            if (nTileKey < 0 || nTileKey >= layer.Tiles.Length)
            {
                return false;
            }
            Tile tile = layer.Tiles[nTileKey];
            if (tile != null)
            {
                return false;
            }
            // These three layers are dereferenced without null checks, so they must exist whenever
            // the cell reaches this point.
            TileLayer layerBlock = getLayerByName("elemBear");
            TileLayer layerCocoa = getLayerByName("coc");
            TileLayer layerCookie = getLayerByName("cookie");
            if (layerBlock.Tiles[nTileKey] != null || 
                layerCocoa.Tiles[nTileKey] != null || 
                layerCookie.Tiles[nTileKey] != null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds a random special-piece tile by composing a tag from a colour and a prop kind,
        /// then fetching it through getTileByTag.
        /// </summary>
        public static Tile getRandomPropTile(out string strElemType)
        {
            strElemType = string.Empty;
            // Random.Range with ints excludes the upper bound, so both the colour and the prop
            // kind fall in 1..5.
            int nColorType = Random.Range(1, 6);
            string strColor = "elem" + nColorType;
            int nRandomType = Random.Range(1, 6);
            enumPROPTYPE propType = enumPROPTYPE.PropType_NULL;
            switch(nRandomType)
            {
                case 1:
                    {
                        strElemType = strColor + "_fish";
                        propType = enumPROPTYPE.PropType_FISH;
                        break;
                    }
                case 2:
                    {
                        strElemType = strColor + "_4V";
                        propType = enumPROPTYPE.PropType_4V;
                        break;
                    }
                case 3:
                    {
                        strElemType = strColor + "_4H";
                        propType = enumPROPTYPE.PropType_4H;
                        break;
                    }
                case 4:
                    {
                        strElemType = strColor + "_T";
                        propType = enumPROPTYPE.PropType_T;
                        break;
                    }
                case 5:
                    {
                        // The fifth kind ignores the rolled colour and always uses the same tag.
                        strElemType = "elem_5";
                        propType = enumPROPTYPE.PropType_5;
                        break;
                    }
            }
            Debug.Log("getRandomPropTile:  -- " + strElemType);
            // The composed tag must exist in the tile set, because a null result is dereferenced
            // on the next line.
            Tile tile = getTileByTag(strElemType);
            tile.m_enumPropType = propType;
            return tile;
        }
        /// <summary>
        /// Returns true with a new nut tile only if column nCol holds no nut yet and both the
        /// level's nut limit and the remaining target allow one more.
        /// </summary>
        public static bool getRandomNutTile(out Tile randomTile, int nCol)
        {
            //检查存不存在面包
            bool bHasNutTile = false;
            TileLayer layer = getLayerByName("elem");
            // Any tile tag containing "nut" in the column blocks the spawn, so a column holds at
            // most one nut created this way. Empty cells are skipped.
            for (int nRow = 0; nRow < m_tileMapInstance.MapSize.y; ++nRow)
            {
                int nTileKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
                Tile tile = layer.Tiles[nTileKey];
                if (tile == null)
                {
                    continue;
                }
                if (tile.m_strTag.Contains("nut"))
                {
                    bHasNutTile = true;
                    break;
                }
            }
            if (bHasNutTile)
            {
                randomTile = null;
                return false;
            }
            //控制面包的刷新频率 && 概率
            int nRandomValue = Random.Range(0, 100);
            string strTileTag = string.Empty;
            int nCurLevelNutNum = 0;
            int nLevelLimit = 0;
            // Values 51 to 99 (49 of 100) choose nut1, and 0 to 50 (51 of 100) choose nut2.
            if (nRandomValue > 50)
            {
                //面包1
                strTileTag = "nut1";
            }
            else
            {
                //面包2
                strTileTag = "nut2";
            }
            nCurLevelNutNum = m_tileMapInstance.getCurLevelNuts(strTileTag);
            nLevelLimit = Util.getRefreshNutValue(m_tileMapInstance.m_nLevelID, strTileTag);
            // Both bounds must pass, e.g. limit 3, current 2, remaining target 1: 2<3 holds but
            // 2<1 fails, so no nut is made.
            if (nCurLevelNutNum < nLevelLimit)
            {
                //面包数量还未到达上限
                int nTargetStored = m_tileMapInstance.getRestTargetNum(strTileTag);
                if (nCurLevelNutNum < nTargetStored)
                {
                    randomTile = getTileByTag(strTileTag);
                    // The per-level counter goes up only when a tile is actually returned.
                    m_tileMapInstance.addCurLevelNuts(strTileTag);
                    return true;
                }
            }
            randomTile = null;
            return false;
        }
        /// <summary>
        /// Returns null when there is no tile set, set 0 is empty or the drop table yields nothing.
        /// Otherwise it builds the dropped tile and reports its tag.
        /// </summary>
        public static Tile getRandomTile(out string strElemType)
        {
            strElemType = string.Empty;
            // Row and column stay 0, so the tile is built at the centre of cell (0,0) and named
            // Tile_0_0.
            int nRow = 0;
            int nCol = 0;
            if (m_tileMapInstance.m_tileSetManager.TileSets.Count == 0)
            {
                return null;
            }
            TileSet curTileSet = m_tileMapInstance.m_tileSetManager.TileSets[0];
            int nTileNum = curTileSet.TileList.Count;
            if (nTileNum == 0)
            {
                return null;
            }
            bool canGetSpecialTile = true;
            // Special drop tiles may be chosen only while the game status is STATUS_RUNNING.
            if (m_tileMapInstance.m_enumGameStatus != enumGameStatus.STATUS_RUNNING)
            {
                canGetSpecialTile = false;
            }
            TileData tileData = m_tileMapInstance.m_tileSetManager.getRandomDropTileData(canGetSpecialTile);
            if (tileData == null)
            {
                return null;
            }
            strElemType = tileData.Tag;
            TileLayer layer = getLayerByName("elem");
            Vector2 tilePosition = GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            // Layer alpha is stored on a 0–255 scale and passed as 0–1.
            GameObject go = getNewTile(new Vector3(tilePosition.x, tilePosition.y, 0f), tileData,
                layer.Alpha / 255f, layer.SortingLayer);
            if (tileData.Tag != null) { go.tag = tileData.Tag; }
            go.layer = layer.PhysicsLayer;
            go.name = "Tile_" + nCol + "_" + nRow;
            go.transform.parent = layer.transform;
            // Applies the tile data's rotation in degrees around the z axis.
            go.transform.Rotate(0f, 0f, tileData.Rotation);
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            // Reuses a Tile component already on the created object and adds one only when it is
            // absent.
            if (!tile) { tile = go.AddComponent(typeof(Tile)) as Tile; }
            tile.m_nRow = nRow;
            tile.m_nCol = nCol;
            tile.m_strTag = tileData.Tag;
            tile.initSameKindSubTag();
            //图层材质
            SpriteRenderer renderer = tile.GetComponent<SpriteRenderer>();
            // Assigns the map's custom sprite material, which getTileByTag does not do.
            renderer.material = m_tileMapInstance.m_customSpriteMaterial;
            return tile;
        }
        /// <summary>
        /// Creates a tile for an exact tag match, but does not store it in any layer's Tiles array;
        /// the caller must place it.
        /// </summary>
        public static Tile getTileByTag(string strTag)
        {
            if (m_tileMapInstance.m_tileSetManager.TileSets.Count == 0)
            {
                return null;
            }
            TileSet curTileSet = m_tileMapInstance.m_tileSetManager.TileSets[0];
            // "dir" is tested before "bear", so a tag containing both uses set 1. These branches
            // need at least two or three tile sets to exist.
            if (strTag.Contains("dir"))
            {
                curTileSet = m_tileMapInstance.m_tileSetManager.TileSets[1];
            }
            else if (strTag.Contains("bear"))
            {
                curTileSet = m_tileMapInstance.m_tileSetManager.TileSets[2];
            }
            int nTileNum = curTileSet.TileList.Count;
            if (nTileNum == 0)
            {
                return null;
            }
            int nTileIndex = -1;
            for (int i = 0; i < nTileNum; i++)
            {
                TileData data = curTileSet.TileList[i];
                if (data.Tag == strTag)
                {
                    nTileIndex = i;
                    break;
                }
            }
            // -1 here means no entry in the chosen set had exactly this tag.
            if (nTileIndex < 0 || nTileIndex > nTileNum - 1)
            {
                return null;
            }
            // Row and col 100 place the object at the world centre of cell (100,100), e.g. x =
            // 100.5-4 = 96.5 on the 8x10 example map, and name it Tile_100_100.
            int nRow = 100;
            int nCol = 100;
            TileData tileData = curTileSet.TileList[nTileIndex];
            string strLayerStr = "elem";
            // These checks are not exclusive; a later match overrides an earlier one, so a tag
            // with both "ice" and "cookie" goes to the "cookie" layer.
            if (strTag.Contains("ice"))
            {
                strLayerStr = "ice";
            }
            if (strTag.Contains("coc"))
            {
                strLayerStr = "coc";
            }
            if (strTag.Contains("soda"))
            {
                strLayerStr = "soda";
            }
            if (strTag.Contains("trans"))
            {
                strLayerStr = "trans";
            }
            if (strTag.Contains("cookie"))
            {
                strLayerStr = "cookie";
            }
            if (strTag.Contains("netTerrain"))
            {
                strLayerStr = "netTerrain";
            }
            // The chosen layer must exist, since its fields are read without a null check.
            TileLayer layer = getLayerByName(strLayerStr);
            Vector2 tilePosition = GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            GameObject go = getNewTile(new Vector3(tilePosition.x, tilePosition.y, 0f), tileData,
                layer.Alpha / 255f, layer.SortingLayer);
            if (tileData.Tag != null) { go.tag = tileData.Tag; }
            go.layer = layer.PhysicsLayer;
            go.name = "Tile_" + nCol + "_" + nRow;
            go.transform.parent = layer.transform;
            go.transform.Rotate(0f, 0f, tileData.Rotation);
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (!tile) { tile = go.AddComponent(typeof(Tile)) as Tile; }
            tile.m_nRow = nRow;
            tile.m_nCol = nCol;
            tile.m_strTag = tileData.Tag;
            tile.initSameKindSubTag();
            return tile;
        }
        /// <summary>
        /// Creates a tile at (nRow, nCol) from one of the first six entries of set 0 and writes it
        /// into the "elem" slot.
        /// </summary>
        public static void randomElemFillGrid(int nRow, int nCol)
        {
            if (m_tileMapInstance.m_tileSetManager.TileSets.Count == 0)
            {
                return;
            }
            TileSet curTileSet = m_tileMapInstance.m_tileSetManager.TileSets[0];
            int nTileNum = curTileSet.TileList.Count;
            if (nTileNum == 0)
            {
                return;
            }
            // Draws an index from 0 to 5 with equal odds, so set 0 needs at least six entries; the
            // check above only guards an empty set.
            int nTileIndex = Random.Range(0, 6);
            TileData tileData = curTileSet.TileList[nTileIndex];
            
            TileLayer layer = getLayerByName("elem");
            int nTileKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
            Vector2 tilePosition = GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            GameObject go = getNewTile(new Vector3(tilePosition.x, tilePosition.y, 0f), tileData,
                layer.Alpha / 255f, layer.SortingLayer);
            if (tileData.Tag != null) { go.tag = tileData.Tag; }
            go.layer = layer.PhysicsLayer;
            go.name = "Tile_" + nCol + "_" + nRow;
            go.transform.parent = layer.transform;
            go.transform.Rotate(0f, 0f, tileData.Rotation);
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (!tile) { tile = go.AddComponent(typeof(Tile)) as Tile; }
            SpriteRenderer renderer = tile.GetComponent<SpriteRenderer>();
            renderer.material = m_tileMapInstance.m_customSpriteMaterial;
            tile.m_nRow = nRow;
            tile.m_nCol = nCol;
            tile.m_strTag = tileData.Tag;
            tile.initSameKindSubTag();
            // The slot is overwritten directly; whatever tile reference was there is no longer
            // held by the layer.
            layer.Tiles[nTileKey] = tile;
        }
        /// <summary>
        /// Swaps two tiles between grid slots. Row, column, object name and m_dirTag stay with the
        /// slot, not the tile, so each tile takes on the labels of its new cell. Because both
        /// arguments are ref, the caller's variables are swapped as well. World positions are not
        /// changed here.
        /// </summary>
        public static void swapTileInMemory(ref Tile srcTile, ref Tile desTile)
        {
            TileLayer layer = getLayerByName("elem");
            int nSrcTileRow = srcTile.m_nRow;
            int nSrcTileCol = srcTile.m_nCol;
            int nDestTileRow = desTile.m_nRow;
            int nDestTileCol = desTile.m_nCol;
            int nSrcTileKey = (int)(m_tileMapInstance.MapSize.x * nSrcTileRow + nSrcTileCol);
            int nDestTileKey = (int)(m_tileMapInstance.MapSize.x * nDestTileRow + nDestTileCol);
            // The direction tags are read before the swap so they can be written back to the same
            // slots afterward.
            string srcTileDirTag = srcTile.m_dirTag;
            string desTileDirTag = desTile.m_dirTag;
            Tile tmp = srcTile;
            srcTile = desTile;
            desTile = tmp;
            // Example: src at (2,3) and dest at (2,4). After this block, srcTile holds the former
            // dest tile relabelled (2,3) and named Tile_3_2.
            srcTile.m_nRow = nSrcTileRow;
            srcTile.m_nCol = nSrcTileCol;
            srcTile.gameObject.name = "Tile_" + nSrcTileCol + "_" + nSrcTileRow;
            srcTile.m_dirTag = srcTileDirTag;
            desTile.m_nRow = nDestTileRow;
            desTile.m_nCol = nDestTileCol;
            desTile.gameObject.name = "Tile_" + nDestTileCol + "_" + nDestTileRow;
            desTile.m_dirTag = desTileDirTag;
            layer.Tiles[nSrcTileKey] = srcTile;
            layer.Tiles[nDestTileKey] = desTile;
        }
        /// <summary>
        /// Clears chain, adds curTile, then walks right and then left until it reaches an empty
        /// cell or a tile that differs in kind. Order is curTile, the tiles to its right, then the
        /// tiles to its left. Example row A A [A] A B with curTile at col 2 gives cols 2,3,1,0 and
        /// returns 4. Returns 0 with an empty list for a null tile or a missing layer.
        /// </summary>
        public static int getHorizontalChain(Tile curTile, List<Tile> chain)
        {
            chain.Clear();
            if (curTile == null)
            {
                return 0;
            }
            TileLayer layer = getLayerByName("elem");
            if (layer == null)
            {
                return 0;
            }
            chain.Add(curTile);
            int nRow = curTile.m_nRow;
            int nCol = curTile.m_nCol + 1;
            while (nCol < m_tileMapInstance.MapSize.x)
            {
                int nNextTileKey = (int)(nRow * m_tileMapInstance.MapSize.x + nCol);
                Tile nextTile = layer.Tiles[nNextTileKey];
                if (null == nextTile)
                {
                    break;
                }
                // Every neighbour is compared with curTile, not with the previous tile in the run.
                bool isSameKind = curTile.isSameKind(nextTile);
                if (isSameKind)
                {
                    chain.Add(nextTile);
                    ++nCol;
                }
                else
                {
                    break;
                }
            }
            nCol = curTile.m_nCol - 1;
            while (nCol >= 0)
            {
                int nNextTileKey = (int)(nRow * m_tileMapInstance.MapSize.x + nCol);
                Tile nextTile = layer.Tiles[nNextTileKey];
                if (null == nextTile)
                {
                    break;
                }
                bool isSameKind = curTile.isSameKind(nextTile);
                if (isSameKind)
                {
                    chain.Add(nextTile);
                    --nCol;
                }
                else
                {
                    break;
                }
            }
            return chain.Count;
        }
        /// <summary>
        /// Same scan as getHorizontalChain along the column, first toward higher rows and then
        /// toward lower rows; chain order is curTile, higher rows, lower rows.
        /// </summary>
        public static int getVerticalChain(Tile curTile, List<Tile> chain)
        {
            chain.Clear();
            if (curTile == null)
            {
                return 0;
            }
            TileLayer layer = getLayerByName("elem");
            if (layer == null)
            {
                return 0;
            }
            chain.Add(curTile);
            int nCol = curTile.m_nCol;
            int nRow = curTile.m_nRow + 1;
            while (nRow < m_tileMapInstance.MapSize.y)
            {
                int nNextTileKey = (int)(nRow * m_tileMapInstance.MapSize.x + nCol);
                Tile nextTile = layer.Tiles[nNextTileKey];
                if (null == nextTile)
                {
                    break;
                }
                bool isSameKind = curTile.isSameKind(nextTile);
                if (isSameKind)
                {
                    chain.Add(nextTile);
                    ++nRow;
                }
                else
                {
                    break;
                }
            }
            nRow = curTile.m_nRow - 1;
            while (nRow >= 0)
            {
                int nNextTileKey = (int)(nRow * m_tileMapInstance.MapSize.x + nCol);
                Tile nextTile = layer.Tiles[nNextTileKey];
                if (null == nextTile)
                {
                    break;
                }
                bool isSameKind = curTile.isSameKind(nextTile);
                if (isSameKind)
                {
                    chain.Add(nextTile);
                    --nRow;
                }
                else
                {
                    break;
                }
            }
            return chain.Count;
        }
        /// <summary>
        /// Tries the four 2x2 squares that contain curTile in the order upper-left, lower-left,
        /// lower-right, upper-right, where upper means a higher row, and stops at the first match.
        /// On failure chain holds only curTile.
        /// </summary>
        public static bool getSquareChain(ref Tile curTile, ref List<Tile> chain)
        {
            chain.Clear();
            if (curTile == null)
            {
                return false;
            }
            chain.Add(curTile);
            int curCol = curTile.m_nCol;
            int curRow = curTile.m_nRow;
            int topLeftCol = curCol - 1;
            int topLeftRow = curRow + 1;
            int downLeftCol = curCol - 1;
            int downLeftRow = curRow - 1;
            int downRightCol = curCol + 1;
            int downRightRow = curRow - 1;
            int topRightCol = curCol + 1;
            int topRightRow = curRow + 1;
            if (topLeftCol >= 0 && topLeftRow < m_tileMapInstance.MapSize.y)
            {
                // The keys are the vertical neighbour, the diagonal and the horizontal neighbour.
                // With width 8 and curTile at row 2 col 3: 27, 26 and 18.
                int nKey1 = (int)(topLeftRow * m_tileMapInstance.MapSize.x + curCol);
                int nKey2 = (int)(topLeftRow * m_tileMapInstance.MapSize.x + topLeftCol);
                int nKey3 = (int)(curRow * m_tileMapInstance.MapSize.x + topLeftCol);
                bool ret = getSquareChain(ref curTile, ref chain, nKey1, nKey2, nKey3);
                if (ret)
                {
                    return true;
                }
            }
            if (downLeftCol >= 0 && downLeftRow >= 0)
            {
                int nKey1 = (int)(downLeftRow * m_tileMapInstance.MapSize.x + curCol);
                int nKey2 = (int)(downLeftRow * m_tileMapInstance.MapSize.x + downLeftCol);
                int nKey3 = (int)(curRow * m_tileMapInstance.MapSize.x + downLeftCol);
                bool ret = getSquareChain(ref curTile, ref chain, nKey1, nKey2, nKey3);
                if (ret)
                {
                    return true;
                }
            }
            if (downRightCol < m_tileMapInstance.MapSize.x && downRightRow >= 0)
            {
                int nKey1 = (int)(downRightRow * m_tileMapInstance.MapSize.x + curCol);
                int nKey2 = (int)(downRightRow * m_tileMapInstance.MapSize.x + downRightCol);
                int nKey3 = (int)(curRow * m_tileMapInstance.MapSize.x + downRightCol);
                bool ret = getSquareChain(ref curTile, ref chain, nKey1, nKey2, nKey3);
                if (ret)
                {
                    return true;
                }
            }
            if (topRightCol < m_tileMapInstance.MapSize.x && topRightRow < m_tileMapInstance.MapSize.y)
            {
                int nKey1 = (int)(topRightRow * m_tileMapInstance.MapSize.x + curCol);
                int nKey2 = (int)(topRightRow * m_tileMapInstance.MapSize.x + topRightCol);
                int nKey3 = (int)(curRow * m_tileMapInstance.MapSize.x + topRightCol);
                bool ret = getSquareChain(ref curTile, ref chain, nKey1, nKey2, nKey3);
                if (ret)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Succeeds only when all three cells hold tiles, none is flagged m_bIsNeedRemove and all
        /// match curTile. It then appends them and extends the square by single neighbours on each
        /// side.
        /// </summary>
        public static bool getSquareChain(ref Tile curTile, ref List<Tile> chain, int tileKey1, int tileKey2, int tileKey3)
        {
            TileLayer layer = getLayerByName("elem");
            if (layer == null)
            {
                return false;
            }
            Tile tile1 = layer.Tiles[tileKey1];
            Tile tile2 = layer.Tiles[tileKey2];
            Tile tile3 = layer.Tiles[tileKey3];
            if (tile1 != null && tile2 != null && tile3 != null)
            {
                if (tile1.m_bIsNeedRemove || tile2.m_bIsNeedRemove || tile3.m_bIsNeedRemove)
                {
                    return false;
                }
                bool bIsSameKind1 = curTile.isSameKind(tile1);
                bool bIsSameKind2 = curTile.isSameKind(tile2);
                bool bIsSameKind3 = curTile.isSameKind(tile3);
                if (bIsSameKind1 && bIsSameKind2 && bIsSameKind3)
                {
                    chain.Add(tile1);
                    chain.Add(tile2);
                    chain.Add(tile3);
                    //search for additional tiles on both sides
                    List<Tile> tilesToCheck = new List<Tile>();
                    // These four entries are curTile plus the three just added, which relies on
                    // chain holding only curTile on entry, as the caller guarantees.
                    tilesToCheck.Add(chain[0]);
                    tilesToCheck.Add(chain[1]);
                    tilesToCheck.Add(chain[2]);
                    tilesToCheck.Add(chain[3]);
                    // Sorting by row, then column gives bottom-left, bottom-right, top-left,
                    // top-right, e.g. (2,3),(3,3),(3,2),(2,2) → (2,2),(2,3),(3,2),(3,3).
                    tilesToCheck.Sort(delegate(Tile p1, Tile p2) 
                    {
                        int ret = p1.m_nRow.CompareTo(p2.m_nRow);
                        if (ret == 0)
                        {
                            return p1.m_nCol.CompareTo(p2.m_nCol);
                        }
                        return ret;
                    });
                    // The outer column and row bounds are taken from the sorted corners, so each
                    // extension looks exactly one cell past the square.
                    int nLeftTileCol = tilesToCheck[0].m_nCol - 1;
                    int nRightTileCol = tilesToCheck[1].m_nCol + 1;
                    int nDownTileRow = tilesToCheck[0].m_nRow - 1;
                    int nTopTileRow = tilesToCheck[2].m_nRow + 1;
                    //search left of and below the bottom left tile
                    if (nLeftTileCol >= 0)
                    {
                        // Only the single cell next to the corner is examined and compared with
                        // that corner; runs farther out are not followed, and m_bIsNeedRemove is
                        // not checked on these extras.
                        int nOtherTileKey = (int)(tilesToCheck[0].m_nRow * m_tileMapInstance.MapSize.x + nLeftTileCol);
                        Tile leftCheckTile = layer.Tiles[nOtherTileKey];
                        if (leftCheckTile != null && leftCheckTile.isSameKind(tilesToCheck[0]))
                        {
                            chain.Add(leftCheckTile);
                        }
                    }
                    if (nDownTileRow >= 0)
                    {
                        int nOtherTileKey = (int)(nDownTileRow * m_tileMapInstance.MapSize.x + tilesToCheck[0].m_nCol);
                        Tile downCheckTile = layer.Tiles[nOtherTileKey];
                        if (downCheckTile != null && downCheckTile.isSameKind(tilesToCheck[0]))
                        {
                            chain.Add(downCheckTile);
                        }
                    }
                    //search right of and below the bottom right tile
                    if (nRightTileCol < m_tileMapInstance.MapSize.x)
                    {
                        int nOtherTileKey = (int)(tilesToCheck[1].m_nRow * m_tileMapInstance.MapSize.x + nRightTileCol);
                        Tile rightCheckTile = layer.Tiles[nOtherTileKey];
                        if (rightCheckTile != null && rightCheckTile.isSameKind(tilesToCheck[1]))
                        {
                            chain.Add(rightCheckTile);
                        }
                    }
                    if (nDownTileRow >= 0)
                    {
                        int nOtherTileKey = (int)(nDownTileRow * m_tileMapInstance.MapSize.x + tilesToCheck[1].m_nCol);
                        Tile downCheckTile = layer.Tiles[nOtherTileKey];
                        if (downCheckTile != null && downCheckTile.isSameKind(tilesToCheck[1]))
                        {
                            chain.Add(downCheckTile);
                        }
                    }
                    //search left of and above the top left tile
                    if (nLeftTileCol >= 0)
                    {
                        int nOtherTileKey = (int)(tilesToCheck[2].m_nRow * m_tileMapInstance.MapSize.x + nLeftTileCol);
                        Tile leftCheckTile = layer.Tiles[nOtherTileKey];
                        if (leftCheckTile != null && leftCheckTile.isSameKind(tilesToCheck[2]))
                        {
                            chain.Add(leftCheckTile);
                        }
                    }
                    if (nTopTileRow < m_tileMapInstance.MapSize.y)
                    {
                        int nOtherTileKey = (int)(nTopTileRow * m_tileMapInstance.MapSize.x + tilesToCheck[2].m_nCol);
                        Tile topCheckTile = layer.Tiles[nOtherTileKey];
                        if (topCheckTile != null && topCheckTile.isSameKind(tilesToCheck[2]))
                        {
                            chain.Add(topCheckTile);
                        }
                    }
                    //search right of and above the top right tile
                    if (nRightTileCol < m_tileMapInstance.MapSize.x)
                    {
                        int nOtherTileKey = (int)(tilesToCheck[3].m_nRow * m_tileMapInstance.MapSize.x + nRightTileCol);
                        Tile rightCheckTile = layer.Tiles[nOtherTileKey];
                        if (rightCheckTile != null && rightCheckTile.isSameKind(tilesToCheck[3]))
                        {
                            chain.Add(rightCheckTile);
                        }
                    }
                    if (nTopTileRow < m_tileMapInstance.MapSize.y)
                    {
                        int nOtherTileKey = (int)(nTopTileRow * m_tileMapInstance.MapSize.x + tilesToCheck[3].m_nCol);
                        Tile topCheckTile = layer.Tiles[nOtherTileKey];
                        if (topCheckTile != null && topCheckTile.isSameKind(tilesToCheck[3]))
                        {
                            chain.Add(topCheckTile);
                        }
                    }
                    //select T tile to exchange
                    Tile firstTile = chain[0];
                    // curTile is chain[0] here; when it carries the T prop it moves to index 1 and
                    // the first square neighbour takes index 0.
                    if (firstTile.m_enumPropType == enumPROPTYPE.PropType_T)
                    {
                        //prop square 
                        chain[0] = chain[1];
                        chain[1] = firstTile;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A non-GameObject argument makes go null and the GetComponent call fails. A GameObject
        /// without a Tile component is left unchanged.
        /// </summary>
        public static void setStableFlag(object obj)
        {
            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile != null)
            {
                tile.m_bStableFlag = true;
            }
        }
        /// <summary>
        /// Rejects the chain if any entry is null, already holds a reward prop or still has a drop
        /// path queued. On success it also reorders the list, so it needs at least two entries.
        /// </summary>
        private static bool isCanReward(List<Tile> chain)
        {
            int nCount = chain.Count;
            for (int i = 0; i < nCount; i++)
            {
                if (chain[i] == null)
                {
                    return false;
                }
                if (chain[i].m_bHasRewardProp)
                {
                    return false;
                }
                int nDropPathCount = chain[i].m_dropPath.Count;
                if (nDropPathCount > 0)
                {
                    return false;
                }
            }
            //T type drop 2nd
            Tile tile = chain[0];
            if (tile.m_enumPropType == enumPROPTYPE.PropType_T)
            {
                //prop square 
                chain[0] = chain[1];
                chain[1] = tile;
            }
            return true;
        }
        /// <summary>
        /// The horizontal run is preferred when both qualify. The out value is the same list
        /// object, not a copy, and on false it is the horizontal list.
        /// </summary>
        public static bool get5PlusChain(ref List<Tile> horizontalChain, ref List<Tile> verticalChain, out List<Tile> chain)
        {
            int nHCount = horizontalChain.Count;
            int nVCount = verticalChain.Count;
            // With short-circuit evaluation, isCanReward and its reordering run only for a list
            // that already has five or more tiles.
            if (nHCount >= 5 && isCanReward(horizontalChain))
            {
                chain = horizontalChain;
                return true;
            }
            else if (nVCount >= 5 && isCanReward(verticalChain))
            {
                chain = verticalChain;
                return true;
            }
            chain = horizontalChain;
            return false;
        }
        /// <summary>
        /// Needs both runs to have at least three tiles and both to pass isCanReward.
        /// </summary>
        public static bool getTChain(ref List<Tile> horizontalChain, ref List<Tile> verticalChain, out List<Tile> chain)
        {
            int nHCount = horizontalChain.Count;
            int nVCount = verticalChain.Count;
            if (nHCount >= 3 && nVCount >= 3 && isCanReward(horizontalChain) && isCanReward(verticalChain))
            {
                chain = horizontalChain;
                // chain and horizontalChain are the same object, so the vertical tiles are
                // appended to the caller's horizontal list. When both lists were built from the
                // same tile, that tile appears twice, e.g. 3 + 3 gives 6 entries.
                chain.InsertRange(horizontalChain.Count, verticalChain);
                return true;
            }
            chain = horizontalChain;
            return false;
        }
        /// <summary>
        /// Exactly four tiles are required, so longer runs are left to get5PlusChain or get3Chain.
        /// The horizontal run is checked first.
        /// </summary>
        public static bool get4Chain(ref List<Tile> horizontalChain, ref List<Tile> verticalChain, out List<Tile> chain)
        {
            int nHCount = horizontalChain.Count;
            int nVCount = verticalChain.Count;
            if (nHCount == 4 && isCanReward(horizontalChain))
            {
                chain = horizontalChain;
                return true;
            }
            else if (nVCount == 4 && isCanReward(verticalChain))
            {
                chain = verticalChain;
                return true;
            }
            chain = horizontalChain;
            return false;
        }
        /// <summary>
        /// Unlike the other selectors, this one makes no isCanReward check and does no reordering.
        /// Any run of three or more qualifies, horizontal first.
        /// </summary>
        public static bool get3Chain(ref List<Tile> horizontalChain, ref List<Tile> verticalChain, out List<Tile> chain)
        {
            int nHCount = horizontalChain.Count;
            int nVCount = verticalChain.Count;
            if (nHCount >= 3)
            {
                chain = horizontalChain;
                return true;
            }
            else if (nVCount >= 3)
            {
                chain = verticalChain;
                return true;
            }
            chain = horizontalChain;
            return false;
        }
    }
}
