/*
 * Resolves swaps that involve special pieces on the tile grid, either two props or a prop with a
 * plain element. It also counts, for each plain element, how many side neighbours hold a tile of a
 * given layer. Prop-with-prop swaps enter through swapOperatePropAndProp, which clears prop types
 * and routes each tag pair to a combo handler. Fish pairings first slide both tiles to their
 * midpoint; setFishAndPropSwapComplete then dispatches by tag to the fish combos. Those combos fly
 * an effect to a random target and clear a row or a 3x3 block from a LeanTween completion
 * callback. All methods share the static m_tileMapInstance flags and layers, and address cells by
 * key = width * row + col.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SODA
{
    public partial class SodaUtil
    {
        /// <summary>
        /// Runs the fish combined with a horizontal-line prop. The launch point is desTile when its
        /// tag contains "_fish", otherwise srcTile. The method marks a random target, shows a
        /// selection effect there and a flying effect at the launch point, destroys both swapped
        /// tiles, and tweens the flying effect along a Bezier path. The row clear itself happens
        /// later, in setUseFishHComplete.
        /// </summary>
        public static void fishAnd4HSwap(ref Tile srcTile, ref Tile desTile)
        {
            // The flag is raised before target selection. It is cleared either on the no-target
            // path below or when the flight's completion handler runs.
            m_tileMapInstance.m_bUseFishPropTime = true;

            Tile operationTile = srcTile;
            string desTag = desTile.gameObject.tag;
            if (desTag.Contains("_fish"))
            {
                operationTile = desTile;
            }

            m_tileMapInstance.m_bGridStableFlag = false;
            Tile fishTarget;
            // If no target can be chosen, the method returns before anything is destroyed. Both
            // swapped tiles stay in place, and the fish time ends so the grid can settle again.
            enumTILETYPE type = fishSelectRandomTile(ref operationTile, out fishTarget);
            if (type == enumTILETYPE.TileType_NUL)
            {
                Debug.Log("---- useFish4H --fishTarget==null?--error!----");
                m_tileMapInstance.m_bUseFishPropTime = false;
                return;
            }
            // The completion handler later clears this mark through resetFishTargetGrid, using the
            // same cell's key.
            fishTarget.m_bFishTarget = true;

            Vector3 srcTilePos = operationTile.transform.position;
            Vector3 desTilePos = fishTarget.transform.position;
            // The flight duration comes from the straight-line distance through getFishFlyTime.
            // Both effects are removed after that same time, so they disappear when the flight
            // ends.
            float dis = Vector3.Distance(srcTilePos, desTilePos);
            float flyTime = getFishFlyTime(dis);

            ParticleEffectObj effect = ParticleEffectObj.CreateAndShow(fishTarget, enumParticleEffectType.EnumPSEffectType_FishSel);
            effect.delayRemoveEffect(flyTime);

            ParticleEffectObj effect2 = ParticleEffectObj.CreateAndShow(operationTile, enumParticleEffectType.EnumPSEffectType_FISHFLY_HV);
            GameObject go = effect2.getEffectGO();
            effect2.delayRemoveEffect(flyTime);

            // Both swapped tiles are consumed here, before the flight starts; only the target area
            // is hit later. The positions for the path were read above, before destruction.
            srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            GameObject.DestroyObject(srcTile.gameObject);
            desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            GameObject.DestroyObject(desTile.gameObject);

            LTBezierPath flyPath = getFishFlyPath(srcTilePos, desTilePos);

            // Only the target's world position travels to the completion handler, which converts
            // it back into a grid cell.
            TILEPOINT tilePoint = new TILEPOINT();
            tilePoint.pos = fishTarget.transform.position;
            // setOrientToPath2d turns the effect to face along the curve. setUseFishHComplete
            // unpacks the object[] wrapper as arr[0].
            LeanTween.move(go, flyPath.pts, flyTime).setOrientToPath2d(true).setOnComplete(setUseFishHComplete).setOnCompleteParam(new object[] { tilePoint });
        }

        /// <summary>
        /// Completion handler for the fish+4H flight. It maps the stored world position to a grid
        /// index, with x as the column and y as the row. It plays the line effect there and clears
        /// the target mark. Then it removes every cell of that row through useRemovePropInKey, ends
        /// fish time and resets m_fStableTime to zero.
        /// </summary>
        public static void setUseFishHComplete(object obj)
        {
			AudioManager.instance.PlayLineBlastSound();
            object[] arr = obj as object[];
            TILEPOINT tilePoint = arr[0] as TILEPOINT;
            Vector2 gridDisPos = TransformPositionToGridIndex(tilePoint.pos);
            int row = (int)gridDisPos.y;
            int col = (int)gridDisPos.x;
            
            Vector2 orgPos = new Vector2(tilePoint.pos.x, tilePoint.pos.y);
            useEffect(orgPos, enumParticleEffectType.EnumPSEffectType_EFFECT4H);

            // Example: with width 9, a target at row 3, col 5 gives key 9*3+5 = 32.
            int fishKey = (int)(m_tileMapInstance.MapSize.x * row + col);// fish grid
            resetFishTargetGrid(fishKey);

            // With width 9 and row 3 this visits keys 27 through 35, the whole row, including the
            // target cell itself.
            for (int c = 0; c < m_tileMapInstance.MapSize.x; c++)
            {
                int key = (int)(m_tileMapInstance.MapSize.x * row + c);
                useRemovePropInKey(key, true);
            }

            m_tileMapInstance.m_bUseFishPropTime = false;
            m_tileMapInstance.m_fStableTime = 0.0f;
        }

        /// <summary>
        /// Starting point for a fish paired with another fish, a 4V, a 4H or a T. Both tiles slide
        /// to the midpoint of their positions over 0.25 seconds and are flagged unstable. Only the
        /// source tile's tween carries the completion callback, which receives both tiles and
        /// performs the actual combo. Example: tiles at (0,0) and (1,0) meet at (0.5,0).
        /// </summary>
        public static void useFishAndPropSwap(ref Tile srcTile, ref Tile desTile)
        {
            Vector3 srcTilePos = srcTile.gameObject.transform.position;
            Vector3 desTilePos = desTile.gameObject.transform.position;
            Vector3 midTilePos = (srcTilePos + desTilePos) / 2.0f;

            srcTile.m_bStableFlag = false;
            desTile.m_bStableFlag = false;
            LeanTween.move(srcTile.gameObject, midTilePos, 0.25f).setOnComplete(setFishAndPropSwapComplete).setOnCompleteParam(new object[] { srcTile, desTile });
            LeanTween.move(desTile.gameObject, midTilePos, 0.25f);
        }

        /// <summary>
        /// Completion of the midpoint slide. It restores the stable flag on each tile that still
        /// exists and stops if either is missing. The tag checks are separate ifs rather than an
        /// else-if chain, so a pair whose tags match more than one substring runs each matching
        /// handler in turn. twoFishSwap runs only when both tags contain "_fish". Pairings with _5
        /// and _6 never come here, because swapOperatePropAndProp sends them straight to their
        /// handlers.
        /// </summary>
        public static void setFishAndPropSwapComplete(object obj)
        {
            object[] arr = obj as object[];
            Tile t1 = arr[0] as Tile;
            Tile t2 = arr[1] as Tile;
            // Stable flags are restored before the null check, so a surviving tile is not left
            // unstable when its partner is missing.
            if(t1 != null)
            {
                t1.m_bStableFlag = true;
            }
            if(t2 != null)
            {
                t2.m_bStableFlag = true;
            }
            if (t1 == null || t2 == null)
            {
                return;
            }
            string tag1 = t1.gameObject.tag;
            string tag2 = t2.gameObject.tag;

            if (tag1.Contains("_T") || tag2.Contains("_T"))
            {
                fishAndTSwap(ref t1, ref t2);
            }
            if (tag1.Contains("_4H") || tag2.Contains("_4H"))
            {
                fishAnd4HSwap(ref t1, ref t2);
            }
            if (tag1.Contains("_4V") || tag2.Contains("_4V"))
            {
                fishAnd4VSwap(ref t1, ref t2);
            }
            if (tag1.Contains("_fish") && tag2.Contains("_fish"))
            {
                twoFishSwap(ref t1, ref t2);
            }
        }
        
        /// <summary>
        /// Same flow as fishAnd4HSwap, but it uses the T flight effect and passes
        /// setUseFishTComplete as the callback. That callback clears a 3x3 block instead of a row.
        /// </summary>
        public static void fishAndTSwap(ref Tile srcTile, ref Tile desTile)
        {
            m_tileMapInstance.m_bUseFishPropTime = true;

            Tile operationTile = srcTile;
            string desTag = desTile.gameObject.tag;
            if (desTag.Contains("_fish"))
            {
                operationTile = desTile;
            }

            m_tileMapInstance.m_bGridStableFlag = false;
            Tile fishTarget;
            enumTILETYPE type = fishSelectRandomTile(ref operationTile, out fishTarget);
            if (type == enumTILETYPE.TileType_NUL)
            {
                Debug.Log("---- useFishT --fishTarget==null?--error!----");
                m_tileMapInstance.m_bUseFishPropTime = false;
                return;
            }
            fishTarget.m_bFishTarget = true;

            Vector3 srcTilePos = operationTile.transform.position;
            Vector3 desTilePos = fishTarget.transform.position;
            float dis = Vector3.Distance(srcTilePos, desTilePos);
            float flyTime = getFishFlyTime(dis);

            ParticleEffectObj effect = ParticleEffectObj.CreateAndShow(fishTarget, enumParticleEffectType.EnumPSEffectType_FishSel);
            effect.delayRemoveEffect(flyTime);

            ParticleEffectObj effect2 = ParticleEffectObj.CreateAndShow(operationTile, enumParticleEffectType.EnumPSEffectType_FISHFLY_T);
            GameObject go = effect2.getEffectGO();
            effect2.delayRemoveEffect(flyTime);

            srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            GameObject.DestroyObject(srcTile.gameObject);
            desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
            GameObject.DestroyObject(desTile.gameObject);

            LTBezierPath flyPath = getFishFlyPath(srcTilePos, desTilePos);

            TILEPOINT tilePoint = new TILEPOINT();
            tilePoint.pos = fishTarget.transform.position;
            LeanTween.move(go, flyPath.pts, flyTime).setOrientToPath2d(true).setOnComplete(setUseFishTComplete).setOnCompleteParam(new object[] { tilePoint });
        }

        /// <summary>
        /// Completion handler for the fish+T flight. It clears the target mark and plays the bomb
        /// effect at the stored position. Then it removes each in-bounds cell of the 3x3 block
        /// centred on the target, and ends fish time as the row variant does.
        /// </summary>
        public static void setUseFishTComplete(object obj)
        {
			AudioManager.instance.PlayBombSound();
            object[] arr = obj as object[];
            TILEPOINT tilePoint = arr[0] as TILEPOINT;
            Vector2 gridDisPos = TransformPositionToGridIndex(tilePoint.pos);
            int row = (int)gridDisPos.y;
            int col = (int)gridDisPos.x;

            int key = (int)(m_tileMapInstance.MapSize.x * row + col);// fish
            resetFishTargetGrid(key);
            
            Vector2 orgPos = new Vector2(tilePoint.pos.x, tilePoint.pos.y);
            useEffect(orgPos, enumParticleEffectType.EnumPSEffectType_BOMBT1);
            // Out-of-range rows and columns are skipped, so fewer cells are hit at the map edges.
            // Example: on a 9x9 map with the target at row 0, col 8, row -1 and column 9 are
            // skipped, leaving keys 7, 8, 16 and 17.
            for (int r = -1; r <= 1; r++)// from top line to bottom line
            {
                int tmpRow = row + r;
                if (tmpRow < 0 || tmpRow > m_tileMapInstance.MapSize.y - 1)
                {
                    continue;
                }
                for (int c = -1; c <= 1; c++)// from left col to right col
                {
                    int tmpCol = col + c;
                    if (tmpCol < 0 || tmpCol > m_tileMapInstance.MapSize.x - 1)
                    {
                        continue;
                    }
                    int tmpKey = (int)(m_tileMapInstance.MapSize.x * tmpRow + tmpCol);
                    useRemovePropInKey(tmpKey, true);
                }
            }

            m_tileMapInstance.m_bUseFishPropTime = false;
            m_tileMapInstance.m_fStableTime = 0.0f;
        }

        /// <summary>
        /// Runs the fish combined with the _6 prop. Both swapped tiles are marked for removal, and
        /// a colour prefix is taken from each tag. Every element-layer tile whose tag equals either
        /// prefix is then replaced in place by a fish tile built from the fish's full tag. Unlike
        /// the fish+4H and fish+T combos, no flight is launched here.
        /// </summary>
        public static void fishAnd6Swap(ref Tile srcTile, ref Tile desTile)
        {
            Vector3 srcTilePos = srcTile.gameObject.transform.position;
            Vector3 desTilePos = desTile.gameObject.transform.position;
            Vector3 midTilePos = (srcTilePos + desTilePos) / 2.0f;

            // bSrcIsFish is true when the source tile is the fish. fishTag always ends up holding the
            // fish tile's tag.
            bool bSrcIsFish = true;
            string desTag = desTile.gameObject.tag;
            if (desTag.Contains("_fish"))
            {
                bSrcIsFish = false;
            }

            // The tiles are only marked here; unlike the flight combos, this method does not
            // destroy them itself.
            markTileNeedRemove(ref srcTile);
            markTileNeedRemove(ref desTile);

            string fishTag = string.Empty;
            string otherTag = string.Empty;
            int index = -1;
            if (bSrcIsFish)
            {
                fishTag = srcTile.gameObject.tag;
                otherTag = desTile.gameObject.tag;
            }
            else
            {
                fishTag = desTile.gameObject.tag;
                otherTag = srcTile.gameObject.tag;
            }
            string fishColor = string.Empty;
            string otherColor = string.Empty;
            // The colour is the tag text before the first '_'; for example, a tag "red_fish" gives
            // "red". Both tags must contain '_'. Otherwise IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            index = fishTag.IndexOf('_');
            fishColor = fishTag.Substring(0, index);
            index = otherTag.IndexOf('_');
            otherColor = otherTag.Substring(0, index);

            // Scans every cell row by row; cells with no element tile are skipped.
            TileLayer elemLayer = getLayerByName("elem");
            // remove all related ele
            for (int row = 0; row < m_tileMapInstance.MapSize.y; row++)
            {
                for (int col = 0; col < m_tileMapInstance.MapSize.x; col++)
                {
                    int key = (int)(m_tileMapInstance.MapSize.x * row + col);
                    Tile t = elemLayer.Tiles[key];
                    if (t != null)
                    {
                        // Matching is by exact tag, so only tiles whose whole tag is a bare colour
                        // are converted. Props of that colour carry a suffix and are left alone.
                        if (t.gameObject.tag == fishColor || t.gameObject.tag == otherColor)
                        {
                            // A separate tile is fetched for each match and typed as
                            // PropType_FISH. replaceTileSrcToDes then moves it into the matched
                            // cell and destroys the old tile.
                            Tile tile = getTileByTag(fishTag);
                            tile.m_enumPropType = enumPROPTYPE.PropType_FISH;

                            replaceTileSrcToDes(t, ref tile);
                        }
                    }
                }
            }
        }

        // swap
        public static void swapOperatePropAndProp(ref Tile srcTile, ref Tile desTile)
        {
            // Dispatches a swap of two props by the substrings in their tags, testing _fish, _4V,
            // _4H, _T, _5 and _6 in that order for the source, then for the destination. Most
            // pairings clear both prop types before calling their handler. When exactly one side
            // is a _5, only that side is cleared. Two T props reach useTwoBombTSwap with their
            // prop types untouched. A fish source with a _6 destination clears only the
            // destination, while a _6 source with a fish clears both. Pairs with no matching
            // branch change nothing in the dispatch.
            string szsTag = srcTile.gameObject.tag;
            string szdTag = desTile.gameObject.tag;

            if (szsTag.Contains("_fish"))
            {
                if (szdTag.Contains("_fish"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4V"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4H"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_T"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_5"))
                {
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    fishAnd5Swap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_6"))
                {
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    fishAnd6Swap(ref srcTile, ref desTile);
                }
                else
                {
                }
            }
            else if (szsTag.Contains("_4V"))
            {
                if (szdTag.Contains("_fish"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4V"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    two4VSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4H"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Vand4H(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_T"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    use4HVAndTSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_5"))
                {
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Vand5(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_6"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Vand6(ref srcTile, ref desTile);
                }
                else
                {
                }
            }
            else if (szsTag.Contains("_4H"))
            {
                if (szdTag.Contains("_fish"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4V"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Vand4H(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4H"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    two4HSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_T"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    use4HVAndTSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_5"))
                {
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Hand5(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_6"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Hand6(ref srcTile, ref desTile);
                }
                else
                {
                }
            }
            else if (szsTag.Contains("_T"))
            {
                if (szdTag.Contains("_fish"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    useFishAndPropSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4V"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    use4HVAndTSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4H"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    use4HVAndTSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_T"))
                {
                    useTwoBombTSwap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_5"))
                {
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swapTand5(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_6"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swapTand6(ref srcTile, ref desTile);
                }
                else
                {
                }
            }
            else if (szsTag.Contains("_5"))
            {
                if (szdTag.Contains("_fish"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    fishAnd5Swap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4V"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Vand5(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4H"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Hand5(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_T"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swapTand5(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_5"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    two5Swap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_6"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap5and6(ref srcTile, ref desTile);
                }
                else
                {
                }
            }
            else if (szsTag.Contains("_6"))
            {
                if (szdTag.Contains("_fish"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    fishAnd6Swap(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4V"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Vand6(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_4H"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap4Hand6(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_T"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swapTand6(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_5"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    swap5and6(ref srcTile, ref desTile);
                }
                else if (szdTag.Contains("_6"))
                {
                    srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    m_tileMapInstance.m_bSwapTwoProp6Flag = true;
                    srcTile.m_bStableFlag = false;
                    desTile.m_bStableFlag = false;
                    two6Swap(ref srcTile, ref desTile);
                }
                else
                {
                }
            }
            else
            {
            }
			
            // The extra handling below applies only when exactly one side is a _5. A pair of two
            // _5 props is left entirely to two5Swap.
            bool prop5Flag = false;
			if (szsTag.Contains("_5") && szdTag.Contains("_5")) {
                prop5Flag = true;
			}
            
            // judge prop4 = 5
            if(!prop5Flag)
            {
                if (szsTag.Contains("_5") || szdTag.Contains("_5"))
                {
					AudioManager.instance.PlayElectricSound();

                    enumParticleEffectType bombEffectType = enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY;
                    // The _5 tile is picked by its tag and flagged unstable.
                    // delaySetElemStableFlag is handed m_fProp5Time to restore it. The tile then
                    // grows to 1.2 scale over m_fProp5Time + 0.1 seconds, so removeProp5 fires 0.1
                    // seconds later than that delay.
                    if (szsTag.Contains("_5"))
                    {
                        srcTile.m_bStableFlag = false;
                        m_tileMapInstance.delaySetElemStableFlag(m_fProp5Time, srcTile);
                        srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                        LTDescr lt = LeanTween.scale(srcTile.gameObject, new Vector3(1.2f, 1.2f, 1.0f), m_fProp5Time + 0.1f).setOnComplete(m_tileMapInstance.removeProp5).setOnCompleteParam(srcTile.gameObject);
                        ParticleEffectObj effect = ParticleEffectObj.CreateAndShow(srcTile, bombEffectType);
                    }
                    else
                    {
                        desTile.m_bStableFlag = false;
                        m_tileMapInstance.delaySetElemStableFlag(m_fProp5Time, desTile);
                        desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                        LTDescr lt = LeanTween.scale(desTile.gameObject, new Vector3(1.2f, 1.2f, 1.0f), m_fProp5Time + 0.1f).setOnComplete(m_tileMapInstance.removeProp5).setOnCompleteParam(desTile.gameObject);
                        ParticleEffectObj effect = ParticleEffectObj.CreateAndShow(desTile, bombEffectType);
                    }
                    return;
                }
            }

            if(szsTag.Contains("_fish") || szdTag.Contains("_fish"))
            {
                return;
            }
        }

        /// <summary>
        /// Handles a prop swapped with a plain element, but only for the _5 prop; any other pairing
        /// returns false with nothing changed. Every element tile that shares the plain tile's
        /// non-empty m_strSamekindSubTag is sent to useProp5, unless a cookie, coc or trans tile
        /// sits in its cell. The swapped element itself is included when uncovered. Returns true
        /// once the effects have started.
        /// </summary>
        public static bool swapOperatePropAndElem(ref Tile srcTile, ref Tile desTile)
        {
            string szsTag = srcTile.gameObject.tag;
            string szdTag = desTile.gameObject.tag;
            enumPROPTYPE propType;
            if (szsTag.Contains("_5") || szdTag.Contains("_5"))
            {
                propType = enumPROPTYPE.PropType_5;
            }
            else
            {
                return false;
            }

            TileLayer elemLayer = getLayerByName("elem");
            TileLayer cookieLayer = getLayerByName("cookie");
            TileLayer cocLayer = getLayerByName("coc");
            TileLayer iceLayer = getLayerByName("ice");
            TileLayer netLayer = getLayerByName("net");
            TileLayer transLayer = getLayerByName("trans");
            TileLayer netTerrainLayer = getLayerByName("netTerrain");

            Tile propTile = srcTile;
            Tile eleTile = desTile;
            // The side whose tag contains '_' is treated as the prop. If desTile's tag has none,
            // srcTile is the prop.
            if (szdTag.Contains("_"))
            {
                propTile = desTile;
                eleTile = srcTile;
            }

            if (propType == enumPROPTYPE.PropType_5)
            {
                enumParticleEffectType bombEffectType = enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY;
                ParticleEffectObj effect = ParticleEffectObj.CreateAndShow(propTile, bombEffectType);

                m_tileMapInstance.m_bGridStableFlag = false;

                // Each struck tile has m_bUseProp5Complete cleared before useProp5 starts on it.
                // replaceTileSrcToDes is one place in this class that sets that flag back to true.
                m_tileMapInstance.m_bCheckUseProp5 = true;
                for (int row = 0; row < m_tileMapInstance.MapSize.y; row++)
                {
                    for (int col = 0; col < m_tileMapInstance.MapSize.x; col++)
                    {
                        int key = (int)(m_tileMapInstance.MapSize.x * row + col);
                        Tile t = elemLayer.Tiles[key];
                        if (t != null)
                        {
                            // An empty subtag never matches, so tiles without a kind are never
                            // struck, even when the plain tile's subtag is empty too.
                            if (t.m_strSamekindSubTag != string.Empty && t.m_strSamekindSubTag == eleTile.m_strSamekindSubTag)
                            {
                                Tile t2 = cookieLayer.Tiles[key];
                                if (t2 != null)
                                {
                                    continue;
                                }
                                Tile t3 = cocLayer.Tiles[key];
                                if (t3 != null)
                                {
                                    continue;
                                }
                                Tile transTile = transLayer.Tiles[key];
                                if(transTile != null)
                                {
                                    continue;
                                }
                                t.m_bUseProp5Complete = false;
                                SodaUtil.useProp5(propTile, t);
                            }
                        }
                    }
                }

                // Both swapped tiles stay unstable for m_fProp5Time. The prop tile then finishes
                // its scale-up and is removed by removeProp5 0.1 seconds after that delay.
                eleTile.m_bStableFlag = false;
                m_tileMapInstance.delaySetElemStableFlag(m_fProp5Time, eleTile);
                propTile.m_bStableFlag = false;
                m_tileMapInstance.delaySetElemStableFlag(m_fProp5Time, propTile);

                propTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                LTDescr lt2 = LeanTween.scale(propTile.gameObject, new Vector3(1.2f, 1.2f, 1.0f), m_fProp5Time + 0.1f).setOnComplete(m_tileMapInstance.removeProp5).setOnCompleteParam(propTile.gameObject);
				
                AudioManager.instance.PlayElectricSound();
            }

            return true;
        }

        /// <summary>
        /// Moves desTile into srcTile's cell in the element layer. The source object is destroyed
        /// and its slot cleared. desTile then takes over the row, column and direction tag, moves
        /// to that cell's world position, and is stored under the same key. desTile need not
        /// already be on the grid; fishAnd6Swap passes a tile obtained from getTileByTag.
        /// </summary>
        public static void replaceTileSrcToDes(Tile srcTile, ref Tile desTile)
        {
            desTile.m_bUseProp5Complete = true;
            TileLayer elemLayer = getLayerByName("elem");

            string srcDirTag = srcTile.m_dirTag;

            int nrow = srcTile.m_nRow;
            int ncol = srcTile.m_nCol;

            GameObject srcGameObj = srcTile.gameObject;
            // The key uses the source tile's own row and column. For example, width 9 with row 2,
            // col 4 gives 22, and the replacement lands there.
            int key = (int)(m_tileMapInstance.MapSize.x * nrow + ncol);
            GameObject.DestroyObject(srcGameObj);
            elemLayer.Tiles[key] = null;

            desTile.m_nRow = nrow;
            desTile.m_nCol = ncol;

            desTile.m_dirTag = srcDirTag;

            // GetGridIndexPosInWorldSpace takes (column, row) as (x, y), the same order that
            // TransformPositionToGridIndex returns.
            Vector2 worldPos = GetGridIndexPosInWorldSpace(new Vector2(ncol, nrow));
            desTile.gameObject.transform.position = worldPos;

            elemLayer.Tiles[key] = desTile;
        }
        
        /// <summary>
        /// Counts, for each cell, how many of its four side neighbours hold a qualifying tile of
        /// the named layer. A counted cell must hold a plain element, meaning a tag without '_'. It
        /// must not be under trans or net and must not hold a tile of that layer itself. Results
        /// are appended to listJointInfos and sorted with the highest counts first. For the "coc"
        /// layer, netTerrain also blocks both cells, and only blackcoc tiles count as sources, or
        /// coc1 and coc2 tiles when bBlackCocFlag is false.
        /// </summary>
        public static void getJointInfos(string strLayerName, ref List<JOINTINFO> listJointInfos, bool bBlackCocFlag = false)
        {
            // One entry per cell is appended in key order, so before the sort an entry's index
            // equals its key. The list must be empty on entry for the later listJointInfos[key]
            // lookups to reach the right entry.
            for (int r = 0; r < m_tileMapInstance.MapSize.y; r++)
            {
                for (int c = 0; c < m_tileMapInstance.MapSize.x; c++)
                {
                    int key = (int)(m_tileMapInstance.MapSize.x * r + c);
                    JOINTINFO joint = new JOINTINFO();
                    joint.nKey = key;
                    joint.nJointValue = 0;
                    listJointInfos.Add(joint);
                }
            }

            TileLayer elemLayer = getLayerByName("elem");
            TileLayer cocLayer = getLayerByName(strLayerName);
            TileLayer transLayer = getLayerByName("trans");
            TileLayer netLayer = getLayerByName("net");
            TileLayer netTerrainLayer = getLayerByName("netTerrain");
            for (int r = 0; r < m_tileMapInstance.MapSize.y; r++) 
            {
                for (int c = 0; c < m_tileMapInstance.MapSize.x; c++)
                {
                    int key = (int)(m_tileMapInstance.MapSize.x * r + c);
                    Tile t = cocLayer.Tiles[key];
                    if (t != null)
                    {
                        Tile transTile = transLayer.Tiles[key];
                        if (transTile != null)
                        {
                            continue;
                        }
                        Tile tempNetTile = netLayer.Tiles[key];
                        if (tempNetTile != null)
                        {
                            continue;
                        }
                        Tile tempNetTerrainTile = netTerrainLayer.Tiles[key];
                        // The tag and netTerrain filters apply only when strLayerName is "coc".
                        // Any other layer counts every tile it holds that is not under trans or
                        // net.
                        if (strLayerName == "coc")
                        {
                            if (tempNetTerrainTile != null)
                            {
                                continue;
                            }
                            if (bBlackCocFlag)
                            {
                                if (t.gameObject.tag != "blackcoc")
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (t.gameObject.tag != "coc1" && t.gameObject.tag != "coc2")
                                {
                                    continue;
                                }
                            }
                        }
                        // Neighbour keys are stored in the order left, right, up, down, with -1
                        // for a side that falls off the map. Example: on a 9-wide map with at
                        // least four rows, row 2 col 0 gives -1, 19, 9, 27.
                        int[] sideKeyAry = new int[4]{ -1, -1, -1, -1};

                        if (c > 0)
                        {
                            sideKeyAry[0] = (int)(m_tileMapInstance.MapSize.x * r + c-1);
                        }
                        if (c < m_tileMapInstance.MapSize.x - 1)
                        {
                            sideKeyAry[1] = (int)(m_tileMapInstance.MapSize.x * r + c + 1);
                        }
                        if (r > 0)
                        {
                            sideKeyAry[2] = (int)(m_tileMapInstance.MapSize.x * (r-1) + c);
                        }
                        if (r < m_tileMapInstance.MapSize.y - 1)
                        {
                            sideKeyAry[3] = (int)(m_tileMapInstance.MapSize.x * (r + 1) + c);
                        }
                        for (int i=0; i<4; ++i)
                        {
                            if (sideKeyAry[i] == -1)
                            {
                                continue;
                            }
                            Tile sideTile = elemLayer.Tiles[sideKeyAry[i]];
                            if (sideTile == null)
                            {
                                continue;
                            }
                            transTile = transLayer.Tiles[sideKeyAry[i]];
                            if (transTile != null)
                            {
                                continue;
                            }
                            tempNetTile = netLayer.Tiles[sideKeyAry[i]];
                            if (tempNetTile != null)
                            {
                                continue;
                            }
                            if (strLayerName == "coc")
                            {
                                tempNetTerrainTile = netTerrainLayer.Tiles[sideKeyAry[i]];
                                if (tempNetTerrainTile != null)
                                {
                                    continue;
                                }
                            }

                            string tag = sideTile.gameObject.tag;
                            // A tag containing '_' marks a prop, so only plain elements gain joint
                            // value.
                            if (tag.Contains("_"))
                            {
                                continue;
                            }

                            Tile t2 = cocLayer.Tiles[sideKeyAry[i]];
                            if (t2 != null)
                            {
                                continue;
                            }
                            // Each source cell adds one to each qualifying neighbour, so an
                            // element with coc1 tiles on both its left and right ends at 2.
                            // Incrementing a field through the list indexer compiles only because
                            // JOINTINFO is a reference type, so the stored entry itself is
                            // updated.
                            listJointInfos[sideKeyAry[i]].nJointValue++;
                            listJointInfos[sideKeyAry[i]].nKey = sideKeyAry[i];
                        }
                    }
                }
            }

            // Sorts descending by nJointValue. After sorting, nKey is what ties each entry to its
            // cell. List.Sort is not stable, so the order among equal counts is not guaranteed.
            listJointInfos.Sort(delegate(JOINTINFO p1, JOINTINFO p2)
            {
                return p2.nJointValue.CompareTo(p1.nJointValue);
            }
            );
        }
    }
}
