/*
 * Resolves what happens when two special tiles are swapped together, using the static helpers of
 * the partial SodaUtil class on the named tile layers of the shared m_tileMapInstance, where a
 * cell's key is MapSize.x * row + col. Some combos finish in one board pass, while others run in
 * steps: a LeanTween move carries the tiles or a position in an object[] to a completion callback
 * (useTwoBombTSwap to setTwoBombTSwapComplete to twoTSwap, and fishAnd4VSwap to
 * setUseFishVComplete). two5Swap hands a radius and centre to handleProp55Timer, and
 * handleCircleRemoveElem clears one square ring and passes the next radius back to it. Flags on
 * the tile map (m_bTwoProp5Time, m_bCheckUseProp5, m_bUseFishPropTime, m_bGridStableFlag) mark
 * that one of these effects is in progress.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SODA
{
	// props swap
	public partial class SodaUtil
	{
		// 处理有2个color bombs交换问题                                          done
		public static void useTwoBombTSwap (ref Tile srcTile, ref Tile desTile)
		{
			// Both tiles slide to the midpoint of their two positions, so they meet halfway before
			// the blast.
			Vector3 srcV = srcTile.gameObject.transform.position;
			Vector3 desV = desTile.gameObject.transform.position;
			Vector3 centerV = (srcV + desV) / 2.0f;
			
			// Both tiles are held unstable during the move, and the completion callback sets them
			// stable again.
			srcTile.m_bStableFlag = false;
			desTile.m_bStableFlag = false;
			
			// Only the source tween gets the callback, which works because both moves use the same
			// 0.25 second duration and end together.
			LTDescr desr = LeanTween.move (srcTile.gameObject, centerV, 0.25f);
			LeanTween.move (desTile.gameObject, centerV, 0.25f);
			
			// The callback reads this array by index, so the order must stay source first, then
			// destination.
			object[] ob = { srcTile, desTile };
			desr.setOnComplete (setTwoBombTSwapComplete).setOnCompleteParam (ob);
		}
		
		/// <summary>
		/// Runs when the move ends. Each tile that still casts to Tile is made stable again, and
		/// the sound always plays. The area blast runs only if both tiles are present, so a missing
		/// tile cancels the blast but does not leave the other tile unstable.
		/// </summary>
		public static void setTwoBombTSwapComplete (object obj)
		{
			object[] ob = obj as object[];
			Tile srcTile = ob[0] as Tile;
			Tile desTile = ob[1] as Tile;
			if (srcTile != null) {
				srcTile.m_bStableFlag = true;
			} 
			if (desTile != null) {
				desTile.m_bStableFlag = true;
			}
			
			//播放模块下的音效--多彩糖果特效
			AudioManager.instance.PlayColorBombSound();
			if (srcTile != null && desTile != null) {
				twoTSwap (ref srcTile, ref desTile);
			}
		}
		
		
		
		// 处理2個color bombs交換 august16
		public static void twoTSwap (ref Tile srcTile, ref Tile desTile)
		{
			// The source loses its prop type before the area pass, so if its cell lies inside the
			// area it is handled as a plain tile.
			srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
			
			TileLayer elemLayer = getLayerByName ("elem");
			// Movable props are collected here and fired after the scan, instead of being removed
			// while the grid is still being walked.
			List<Tile> mayUseProp = new List<Tile> ();
			// The area is 5 x 5 around desTile, and cells off the board are skipped.
			for (int i = -2; i <= 2; ++i) {
				int row = desTile.m_nRow + i;
				if (row < 0 || row > m_tileMapInstance.MapSize.y - 1) {
					continue;
				}
				for (int j = -2; j <= 2; ++j) {
					int col = desTile.m_nCol + j;
					if (col < 0 || col > m_tileMapInstance.MapSize.x - 1) {
						continue;
					}
					// Row-major key, for example with MapSize.x of 9, row 3 and column 4 give 9 *
					// 3 + 4 = 31.
					int key = (int)(m_tileMapInstance.MapSize.x * row + col);

					Tile elemTileObj = elemLayer.Tiles [key];
					if (elemTileObj != null) {
						// 2T tiles are left alone completely: they are neither removed nor
						// triggered.
						if (elemTileObj.m_enumPropType == enumPROPTYPE.PropType_2T) {
							continue;
						} else if (elemTileObj.isCanMoveProp () && elemTileObj.m_enumPropType != enumPROPTYPE.PropType_T) {
							mayUseProp.Add (elemTileObj);
							continue;
						}
					}
					useRemovePropInKey (key, true);
				}
			}

			// Each deferred prop is fired only once the whole 5 x 5 area has been handled.
			for (int j = 0; j < mayUseProp.Count; ++j) {
				useProp (mayUseProp [j], true);
			}
			mayUseProp.Clear ();
		}
		
		
		
		// 處理有2個color bomb交換 august16
		public static void two5Swap (ref Tile srcTile, ref Tile desTile)
		{
			// Both swapped tiles are marked for removal first, and the expanding rings then spread
			// out from desTile.
			AudioManager.instance.PlaySuperBombSound ();
			
			useEffect (desTile, enumParticleEffectType.EnumPSEffectType_EFFECTSWAPTWO5);
			// 先做remove effect done
			markTileNeedRemove (ref srcTile);
			markTileNeedRemove (ref desTile);
			// set cur prop to prop 2 5  做姿勢
			m_tileMapInstance.m_bTwoProp5Time = true;

			// The first ring has radius 1, which is the eight cells around desTile.
			int radius = 1;
			m_tileMapInstance.handleProp55Timer (0.7f, radius, desTile.m_nCol, desTile.m_nRow);
		}
		
		/// <summary>
		/// Clears one square ring: cells whose column or row distance from (x0, y0) equals nRadius
		/// exactly. For example, nRadius 2 covers a 5 x 5 block minus its 3 x 3 centre, which is 16
		/// cells before off-board cells are dropped.
		/// </summary>
		public static void handleCircleRemoveElem (int nRadius, int x0, int y0)
		{
			TileLayer elemLayer = getLayerByName ("elem");
			TileLayer cocLayer = getLayerByName ("coc");
			TileLayer iceLayer = getLayerByName ("ice");
			TileLayer netLayer = getLayerByName ("net");
			TileLayer transLayer = getLayerByName ("trans");
			TileLayer cookieLayer = getLayerByName ("cookie");
			TileLayer netterrainLayer = getLayerByName ("netTerrain");

			
			for (int y = y0 - nRadius; y <= y0 + nRadius; ++y) {
				for (int x = x0 - nRadius; x <= x0 + nRadius; ++x) {
					// 判断是否属于表面的点
					bool bxFlag = Math.Abs (x - x0) == nRadius;
					bool byFlag = Math.Abs (y - y0) == nRadius;

					// Inner cells are skipped because earlier, smaller rings already handled them.
					if (!bxFlag && !byFlag) {
						continue;
					}
					
					if (x < 0) {
						continue;
					}
					if (x > m_tileMapInstance.MapSize.x - 1) {
						continue;
					}
					if (y < 0) {
						continue;
					}
					if (y > m_tileMapInstance.MapSize.y - 1) {
						continue;
					}
					
					int key = (int)(m_tileMapInstance.MapSize.x * y + x);
					// Covering layers are checked in order netTerrain, net, trans, cookie, coc.
					// The first one present is marked and the cell stops there, so the elem
					// beneath survives this ring.
					if (netterrainLayer != null) {
						Tile netTerrainObj = netterrainLayer.Tiles [key];
						if(netTerrainObj != null){
							markTileNeedRemove (ref netTerrainObj);
							continue;
						}
					}

					if (netLayer != null) {
						Tile netObj = netLayer.Tiles [key];
						if (netObj != null) {
							markTileNeedRemove (ref netObj);
							continue;
						}
					}

					if (transLayer != null) {
						Tile transObj = transLayer.Tiles [key];
						if (transObj != null) {
							markTileNeedRemove (ref transObj);
							continue;
						}
					}
					if (cookieLayer != null) {
						Tile cookieObj = cookieLayer.Tiles [key];
						if (cookieObj != null) {
							markTileNeedRemove (ref cookieObj);
							continue;
						}
					}
					if (cocLayer != null) {
						Tile cocTileObj = cocLayer.Tiles [key];
						if (cocTileObj != null) {
							markTileNeedRemove (ref cocTileObj);
							continue;
						}
					}

					// The element's prop and reward prop types are cleared before marking, so the
					// removed element carries neither type.
					Tile elemObj = elemLayer.Tiles [key];
					if (elemObj != null) {
						elemObj.m_enumPropType = enumPROPTYPE.PropType_NULL;
						elemObj.m_enumRewardPropType = enumPROPTYPE.PropType_NULL;
						markTileNeedRemove (ref elemObj);
						
						// Ice is marked only together with an element on the same cell.
						if (iceLayer != null) {
							Tile iceObj = iceLayer.Tiles [key];
							if (iceObj != null) {
								markTileNeedRemove (ref iceObj);
							}
						}
					}
				}
			}
			
			// The stop limit is the largest of x0, MapSize.x - x0, y0 and MapSize.y - y0. For
			// example, on a 9 x 9 board centred at (2, 3) the limit is max(2, 7, 3, 6) = 7, so
			// rings run through radius 7 and stop when the radius reaches 8.
			nRadius++;
			//判断影响范围是否已经铺满整个游戏区 done
			int max = (int)m_tileMapInstance.MapSize.x - x0;
			if (max < x0) {
				max = x0;
			}
			if (max < (int)m_tileMapInstance.MapSize.y - y0) {
				max = (int)m_tileMapInstance.MapSize.y - y0;
			}
			if (max < y0) {
				max = y0;
			}

			if (nRadius > max) {

				// Once the rings stop, the flag is cleared and no further timer is requested.
				m_tileMapInstance.m_bTwoProp5Time = false;
				return;
			}
			// Otherwise the next ring is handed to the timer with a 0.2 second value.
			m_tileMapInstance.handleProp55Timer (0.2f, nRadius, x0, y0);
		}
		
		
		// use prop 5 and prop 6
		public static void swap5and6 (ref Tile srcTile, ref Tile desTile)
		{
			// Every cell on every listed layer is marked with m_bRemoveAll. Unlike the ring blast,
			// no covering layer shields the element beneath it.
			TileLayer elemLayer = getLayerByName ("elem");
			TileLayer cocLayer = getLayerByName ("coc");
			TileLayer iceLayer = getLayerByName ("ice");
			TileLayer netLayer = getLayerByName ("net");
			TileLayer transLayer = getLayerByName ("trans");
			TileLayer cookieLayer = getLayerByName ("cookie");
			TileLayer netterrainLayer = getLayerByName ("netTerrain");

			for (int y = 0; y < m_tileMapInstance.MapSize.y; ++y) {
				for (int x = 0; x < m_tileMapInstance.MapSize.x; ++x) {



					int key = (int)(m_tileMapInstance.MapSize.x * y + x);
					if (netterrainLayer != null) {
						Tile netTerrainObj = netterrainLayer.Tiles [key];
						if (netTerrainObj != null) {
							netTerrainObj.m_bRemoveAll = true;
							markTileNeedRemove (ref netTerrainObj);
						}
					}

					if (netLayer != null) {
						Tile netObj = netLayer.Tiles [key];
						if (netObj != null) {
							netObj.m_bRemoveAll = true;
							markTileNeedRemove (ref netObj);
						}
					}

					if (transLayer != null) {
						Tile transObj = transLayer.Tiles [key];
						if (transObj != null) {
							transObj.m_bRemoveAll = true;
							markTileNeedRemove (ref transObj);
						}
					}
					
					Tile elemObj = elemLayer.Tiles [key];
					if (elemObj != null) {
						elemObj.m_bRemoveAll = true;
						markTileNeedRemove (ref elemObj);
					}

					if (cocLayer != null) {
						Tile cocObj = cocLayer.Tiles [key];
						if (cocObj != null) {
							cocObj.m_bRemoveAll = true;
							markTileNeedRemove (ref cocObj);
						}
					}
					if (iceLayer != null) {
						Tile iceObj = iceLayer.Tiles [key];
						if (iceObj != null) {
							iceObj.m_bRemoveAll = true;
							markTileNeedRemove (ref iceObj);
						}
					}
					if (cookieLayer != null) {
						Tile cookieObj = cookieLayer.Tiles [key];
						if (cookieObj != null) {
							cookieObj.m_bRemoveAll = true;
							markTileNeedRemove (ref cookieObj);
						}
					}
				}
			}
		}
		
		
		// 6替換所有同種類的1literal prop august16
		public static void two6Swap (ref Tile srcTile, ref Tile desTile)
		{

			// The colour prefix is the tag text before the first '_', for example "A_x" gives "A".
			// A tag with no '_' makes IndexOf return -1, and Substring then throws
			// ArgumentOutOfRangeException.
			string tag = srcTile.gameObject.tag;
			int index = tag.IndexOf ('_');
			string subtag = tag.Substring (0, index);

			TileLayer elemLayer = getLayerByName ("elem");
			TileLayer netLayer = getLayerByName ("net");
			TileLayer netterrainLayer = getLayerByName ("netTerrain");




			// Net and netTerrain covers are cleared on every cell. Every element is swapped for a
			// fresh tile of the prefix tag, then marked for removal.
			for (int i = 0; i < m_tileMapInstance.MapSize.y; ++i) {
				for (int j = 0; j < m_tileMapInstance.MapSize.x; ++j) {
					int key = (int)(m_tileMapInstance.MapSize.x * i + j);
					Tile netObj = netLayer.Tiles[key];
					if(netObj != null){
						netObj.m_bRemoveAll = true;
						markTileNeedRemove (ref netObj);
					}
					Tile netTerrainObj = netterrainLayer.Tiles[key];
					if(netTerrainObj != null){
						netTerrainObj.m_bRemoveAll = true;
						markTileNeedRemove (ref netTerrainObj);

					}
					Tile elemObj = elemLayer.Tiles [key];
					if (elemObj != null) {
						
						// A new tile is fetched for each occupied cell, so every element gets its
						// own replacement.
						Tile targetObj = getTileByTag (subtag);
						replaceTileSrcToDes (elemObj, ref targetObj);
						// The cell is read again after the replacement, so m_bRemoveAll lands on
						// whatever tile now occupies it.
						elemLayer.Tiles[key].m_bRemoveAll = true;

						markTileNeedRemove (ref targetObj);

						
					}
					
				}
			}
			
		}
		
		/// <summary>
		/// The array holds the source tile, the destination tile and an optional effect, in that
		/// order. When a source is present, the destination is flagged complete and stable before
		/// replaceTileSrcToDes runs.
		/// </summary>
		public static void setUseProp5ReplacePropComplete (object obj)
		{

			object[] ob = obj as object[];
			Tile srcTile = ob [0] as Tile;
			Tile desTile = ob [1] as Tile;
			ParticleEffectObj peo = ob [2] as ParticleEffectObj;
			if (srcTile != null) {
				desTile.m_bUseProp5Complete = true;
				desTile.m_bStableFlag = true;
				replaceTileSrcToDes (srcTile, ref desTile);
			}

			// The effect is removed 0.25 seconds later, whether or not a source was present.
			if (peo != null) {
				peo.delayRemoveEffect (0.25f);
			}

			if (srcTile == null) {
				return;
			}

			// The blast effect is shown on the top cover of the destination's cell. netTerrain
			// wins over net because it is checked second, and the destination itself is used when
			// the cell has no cover.
			Tile effectTile = desTile;

			int row = desTile.m_nRow;
			int col = desTile.m_nCol;

			TileLayer netLayer = getLayerByName ("net");	
			TileLayer netterrainLayer = getLayerByName ("netTerrain");
		
			int key = (int)(m_tileMapInstance.MapSize.x * row + col);

			Tile netObj = netLayer.Tiles [key];
			if (netObj != null) {
				effectTile = netObj;
			}
			Tile netTerrainObj = netterrainLayer.Tiles [key];
			if (netTerrainObj != null) {
				effectTile = netTerrainObj;
			}
			
			ParticleEffectObj.CreateAndShow (effectTile, enumParticleEffectType.EnumPSEffectType_BOMBT2);
		}
		
		
		// 5替换 所有 特殊 literal prop august 16 modify sep30
		public static void useProp5ReplaceProp (Tile proptile, Tile targettile, Tile replacetile)
		{
			// The used flag is set even on a tile already waiting for removal, and such a tile
			// then returns without an effect or a stored replacement.
			targettile.m_bUsedProp5Flag = true;
			if (targettile.m_bIsNeedRemove) {
				return;
			}


			useProp5Effect(proptile, targettile);
			// The replacement is stored on the target, to be used when the effect completes.
			targettile.m_useProp5ReplaceProp = replacetile;
		}

		// 鱼与prop 5 交换 done
		public static void fishAnd5Swap (ref Tile srcTile, ref Tile desTile)
		{
			// If the destination's tag contains "_fish" the source is taken as the prop 5 tile,
			// and otherwise the source is assumed to be the fish.
			m_tileMapInstance.m_bCheckUseProp5 = true;

			
			bool bSrcIsFish = true;
			string desTag = desTile.gameObject.tag;
			if (desTag.Contains ("_fish")) {
				bSrcIsFish = false;
			}
			
			
			Tile prop5 = null;
			
			string tag = string.Empty;
			string subTag = string.Empty;
			int index = -1;
			
			
			if (bSrcIsFish) {
				tag = srcTile.m_strTag;
				prop5 = desTile;
				
			} else {
				tag = desTile.m_strTag;
				prop5 = srcTile;
			}
			

			// subTag is the fish's colour prefix, for example "A_fish" gives "A".
			index = tag.IndexOf ('_');
			subTag = tag.Substring (0, index);
			

			TileLayer elemLayer = getLayerByName ("elem");
			TileLayer cookieLayer = getLayerByName ("cookie");
			TileLayer cocLayer = getLayerByName ("coc");
			TileLayer transLayer = getLayerByName ("trans");
			TileLayer netLayer = getLayerByName ("net");	
			TileLayer netterrainLayer = getLayerByName ("netTerrain");


			for (int y = 0; y < m_tileMapInstance.MapSize.y; ++y) {
				for (int x = 0; x < m_tileMapInstance.MapSize.x; ++x) {
					int key = (int)(m_tileMapInstance.MapSize.x * y + x);
					
					// Empty cells, elements already pending removal, and cells under cookie, coc
					// or trans are skipped.
					Tile elemTile = elemLayer.Tiles [key];
					if (elemTile == null) {
						continue;
					}
					if(elemTile.m_bIsNeedRemove == true){
						continue;
					}
					Tile cookieTile = cookieLayer.Tiles [key];
					if (cookieTile != null) {
						continue;
					}
					Tile cocTile = cocLayer.Tiles [key];
					if (cocTile != null) {
						continue;
					}
					Tile transTile = transLayer.Tiles [key];
					if (transTile != null) {
						continue;
					}
					Tile netTile = netLayer.Tiles [key];
					Tile netterrainTile = netterrainLayer.Tiles [key];
					
					
					// A plain tile whose tag equals the prefix and that has no net or netTerrain
					// over it is replaced by a fresh fish tile. Any other tile whose tag contains
					// the prefix, such as "A_4H" or a netted "A", is hit by useProp5 instead.
					if (elemTile.m_strTag == subTag && netTile == null && netterrainTile == null) {
						Tile replaceTile = getTileByTag (tag);
						
						replaceTile.m_bUsedProp5Flag = true;
						replaceTile.m_bUseProp5Complete = false;
						elemTile.m_bUseProp5Complete = false;
						
						replaceTile.m_enumPropType = enumPROPTYPE.PropType_FISH;
						useProp5ReplaceProp (prop5, elemTile, replaceTile);
					} else if (elemTile.m_strTag.Contains (subTag)) {
						elemTile.m_bUseProp5Complete = false;
						useProp5 (prop5, elemTile);
					} else {
					}
				}
			}
			
			
		}
		
		// 3wT 交换 prop5 done
		public static void swapTand5 (ref Tile srcTile, ref Tile desTile)
		{
			
			// Same pass as the fish combo, but matching plain tiles become T props.
			m_tileMapInstance.m_bCheckUseProp5 = true;
			
			// The destination is the T tile when its tag contains "_T", and the source is used
			// otherwise.
			bool bPropIsT = true;
			string desTag = desTile.m_strTag;
			if (desTag.Contains ("_T")) {
				bPropIsT = false;
			}
			
			
			Tile prop5 = null;
			string tag = string.Empty;
			string subTag = string.Empty;
			int index = -1;
			
			
			if (bPropIsT) {
				tag = srcTile.m_strTag;
				prop5 = desTile;
				
			} else {
				tag = desTile.m_strTag;
				prop5 = srcTile;
			}
			
			index = tag.IndexOf ('_');
			subTag = tag.Substring (0, index);
			
			TileLayer elemLayer = getLayerByName ("elem");
			TileLayer cookieLayer = getLayerByName ("cookie");
			TileLayer cocLayer = getLayerByName ("coc");
			TileLayer transLayer = getLayerByName ("trans");
			TileLayer netLayer = getLayerByName ("net");	
			TileLayer netterrainLayer = getLayerByName ("netTerrain");

			
			for (int y = 0; y < m_tileMapInstance.MapSize.y; ++y) {
				for (int x = 0; x < m_tileMapInstance.MapSize.x; ++x) {
					int key = (int)(m_tileMapInstance.MapSize.x * y + x);
					
					Tile elemTile = elemLayer.Tiles [key];
					if (elemTile == null) {
						continue;
					}
					if(elemTile.m_bIsNeedRemove == true){
						continue;
					}
					Tile cookieTile = cookieLayer.Tiles [key];
					if (cookieTile != null) {
						continue;
					}
					Tile cocTile = cocLayer.Tiles [key];
					if (cocTile != null) {
						continue;
					}
					Tile transTile = transLayer.Tiles [key];
					if (transTile != null) {
						continue;
					}
					Tile netTile = netLayer.Tiles [key];
					Tile netterrainTile = netterrainLayer.Tiles [key];
					
					
					if (elemTile.m_strTag == subTag && netTile == null && netterrainTile == null) {
						Tile replaceTile = getTileByTag (tag);
						
						replaceTile.m_bUsedProp5Flag = true;
						replaceTile.m_bUseProp5Complete = false;
						elemTile.m_bUseProp5Complete = false;
						
						// The fresh tile keeps the T tile's full tag and is typed as PropType_T.
						replaceTile.m_enumPropType = enumPROPTYPE.PropType_T;
						useProp5ReplaceProp (prop5, elemTile, replaceTile);
					} else if (elemTile.m_strTag.Contains (subTag)) {
						elemTile.m_bUseProp5Complete = false;
						useProp5 (prop5, elemTile);
					} else {
					}
				}
			}
			
			
		}
		
		
		
		
		// 普通5隨機 sep30  4hand5
		public static void swap4Hand5 (ref Tile srcTile, ref Tile desTile)
		{
			// Delegates to swap4Vand5, whose side check accepts both "_4H" and "_4V" tags.
			swap4Vand5 (ref srcTile, ref desTile);
		}

		// 普通5隨機 sep30   4vand5
		public static void swap4Vand5 (ref Tile srcTile, ref Tile desTile)
		{	

			
			m_tileMapInstance.m_bCheckUseProp5 = true;
			
			
			// The tile treated as the line prop is the destination when its tag has "_4V" or
			// "_4H", and the source otherwise.
			bool bPropIs4HV = true;
			string desTag = desTile.m_strTag;
			if (desTag.Contains ("_4V") || desTag.Contains ("_4H")) {
				bPropIs4HV = false;
			}
			
			
			Tile prop5 = null;
			string tag = string.Empty;
			string subTag = string.Empty;
			int index = -1;
			
			
			if (bPropIs4HV) {
				tag = srcTile.m_strTag;
				prop5 = desTile;
				
			} else {
				tag = desTile.m_strTag;
				prop5 = srcTile;
			}
			
			index = tag.IndexOf ('_');
			subTag = tag.Substring (0, index);
			
			TileLayer elemLayer = getLayerByName ("elem");
			TileLayer cookieLayer = getLayerByName ("cookie");
			TileLayer cocLayer = getLayerByName ("coc");
			TileLayer transLayer = getLayerByName ("trans");
			TileLayer netLayer = getLayerByName ("net");	
			TileLayer netterrainLayer = getLayerByName ("netTerrain");


			
			for (int y = 0; y < m_tileMapInstance.MapSize.y; ++y) {
				for (int x = 0; x < m_tileMapInstance.MapSize.x; ++x) {
					int key = (int)(m_tileMapInstance.MapSize.x * y + x);
					
					Tile elemTile = elemLayer.Tiles [key];
					if (elemTile == null) {
						continue;
					}
					if(elemTile.m_bIsNeedRemove == true){
						continue;
					}
					Tile cookieTile = cookieLayer.Tiles [key];
					if (cookieTile != null) {
						continue;
					}
					Tile cocTile = cocLayer.Tiles [key];
					if (cocTile != null) {
						continue;
					}
					Tile transTile = transLayer.Tiles [key];
					if (transTile != null) {
						continue;
					}
					Tile netTile = netLayer.Tiles [key];
					Tile netterrainTile = netterrainLayer.Tiles [key];
					
					if (elemTile.m_strTag == subTag && netTile == null && netterrainTile == null) {
						// 生成4h4V
						Tile replaceTile = null;
						// Random.Range with int bounds returns 0 to 99, so values below 50 give a
						// horizontal line tile and the rest a vertical one, each about half the
						// time.
						int nRan = UnityEngine.Random.Range (0, 100);
						if (nRan < 50) {
							string fourh = subTag + "_4H";
							replaceTile = getTileByTag (fourh);
							
							replaceTile.m_enumPropType = enumPROPTYPE.PropType_4H;
						} else {
							string fourv = subTag + "_4V";
							replaceTile = getTileByTag (fourv);
							
							replaceTile.m_enumPropType = enumPROPTYPE.PropType_4V;
						}
						replaceTile.m_bUsedProp5Flag = true;
						replaceTile.m_bUseProp5Complete = false;
						elemTile.m_bUseProp5Complete = false;
						
						// The element is marked incomplete together with its replacement before
						// the prop 5 effect starts.
						useProp5ReplaceProp (prop5, elemTile, replaceTile);
					} else if (elemTile.m_strTag.Contains (subTag)) {
						elemTile.m_bUseProp5Complete = false;
						useProp5 (prop5, elemTile);
					} else {
					}
				}
			}
			
			
		}
		
		
		
		
		// prop T 與prop6 之間的交換，如果有同樣的prop複製一個
		public static void swapTand6 (ref Tile srcTile, ref Tile desTile)
		{
			
			// When the destination's tag contains "_T", the destination is the T tile and the
			// source is the other prop.
			bool bPropIsT = true;
			string desTag = desTile.gameObject.tag;
			if (desTag.Contains ("_T")) {
				bPropIsT = false;
			}
			
			// Both swapped tiles are marked before the scan, and their tags are still read
			// afterwards.
			markTileNeedRemove (ref srcTile);
			markTileNeedRemove (ref desTile);
			
			string tag = string.Empty;
			string proptag = string.Empty;
			int index = -1;
			
			
			if (bPropIsT) {
				tag = srcTile.gameObject.tag;
				proptag = desTile.gameObject.tag;
			} else {
				tag = desTile.gameObject.tag;
				proptag = srcTile.gameObject.tag;
			}
			
			string subTag = string.Empty;
			string prop6tag = string.Empty;
			
			index = tag.IndexOf ('_');
			subTag = tag.Substring (0, index);
			
			// Both tags are cut to their prefixes, so plain tiles of either colour match. For
			// example, "A_T" and "B_x" turn every plain "A" and "B" tile into an "A_T" tile.
			index = proptag.IndexOf ('_');
			prop6tag = proptag.Substring (0, index);

			TileLayer elemLayer = getLayerByName ("elem");
			for (int y = 0; y < m_tileMapInstance.MapSize.y; ++y) {
				for (int x = 0; x < m_tileMapInstance.MapSize.x; ++x) {
					int key = (int)(m_tileMapInstance.MapSize.x * y + x);
					
					Tile tileObj = elemLayer.Tiles [key];
					// 如果相同，就替换成新的
					if (tileObj != null) {
						if (tileObj.gameObject.tag == subTag || tileObj.gameObject.tag == prop6tag) {
							Tile replaceTile = getTileByTag (tag);
							replaceTile.m_enumPropType = enumPROPTYPE.PropType_T;
							
							replaceTileSrcToDes (tileObj, ref replaceTile);
						}
					}
				}
			}
		}
		
		// 普通4隨機 sep30
		public static void swap4Hand6 (ref Tile srcTile, ref Tile desTile)
		{
			// The tile whose tag has "_4H" gives the line tag, and the other tile gives the second
			// matching colour.
			bool bPropIs4H = true;
			string desTag = desTile.gameObject.tag;
			if (desTag.Contains ("_4H")) {
				bPropIs4H = false;
			}
			
			markTileNeedRemove (ref srcTile);
			markTileNeedRemove (ref desTile);
			
			string tag = string.Empty;
			string proptag = string.Empty;
			int index = -1;
			
			
			if (bPropIs4H) {
				tag = srcTile.gameObject.tag;
				proptag = desTile.gameObject.tag;
			} else {
				tag = desTile.gameObject.tag;
				proptag = srcTile.gameObject.tag;
			}
			
			string subTag = string.Empty;
			string prop6tag = string.Empty;
			
			index = tag.IndexOf ('_');
			subTag = tag.Substring (0, index);
			
			index = proptag.IndexOf ('_');
			prop6tag = proptag.Substring (0, index);
			
			TileLayer elemLayer = getLayerByName ("elem");
			for (int y = 0; y < m_tileMapInstance.MapSize.y; ++y) {
				for (int x = 0; x < m_tileMapInstance.MapSize.x; ++x) {
					int key = (int)(m_tileMapInstance.MapSize.x * y + x);
					
					Tile tileObj = elemLayer.Tiles [key];
					// 如果相同，就替换成新的
					if (tileObj != null) {
						if (tileObj.gameObject.tag == subTag || tileObj.gameObject.tag == prop6tag) {
							Tile replaceTile = null;
							
							// 生成4h4V
							int nRan = UnityEngine.Random.Range (0, 100);
							// On values below 50 the full 4H tag is copied. Otherwise a 4V tile of
							// the same colour is built from the prefix.
							if (nRan < 50) {
								
								replaceTile = getTileByTag (tag);
								
								replaceTile.m_enumPropType = enumPROPTYPE.PropType_4H;
							} else {
								string fourv = subTag + "_4V";
								replaceTile = getTileByTag (fourv);
								replaceTile.m_enumPropType = enumPROPTYPE.PropType_4V;
							}
							
							replaceTileSrcToDes (tileObj, ref replaceTile);
						}
					}
				}
			}
		}
		
		
		// 普通4隨機 sep30  4Vand6
		public static void swap4Vand6 (ref Tile srcTile, ref Tile desTile)
		{
			
			
			// Mirror of swap4Hand6: values below 50 copy the full 4V tag, and the rest use a 4H
			// tile of the prefix colour.
			bool bPropIs4V = true;
			string desTag = desTile.gameObject.tag;
			if (desTag.Contains ("_4V")) {
				bPropIs4V = false;
			}
			
			markTileNeedRemove (ref srcTile);
			markTileNeedRemove (ref desTile);
			
			string tag = string.Empty;
			string proptag = string.Empty;
			int index = -1;
			
			
			if (bPropIs4V) {
				tag = srcTile.gameObject.tag;
				proptag = desTile.gameObject.tag;
			} else {
				tag = desTile.gameObject.tag;
				proptag = srcTile.gameObject.tag;
			}
			
			string subTag = string.Empty;
			string prop6tag = string.Empty;
			
			index = tag.IndexOf ('_');
			subTag = tag.Substring (0, index);
			
			index = proptag.IndexOf ('_');
			prop6tag = proptag.Substring (0, index);
			
			TileLayer elemLayer = getLayerByName ("elem");
			for (int y = 0; y < m_tileMapInstance.MapSize.y; ++y) {
				for (int x = 0; x < m_tileMapInstance.MapSize.x; ++x) {
					int key = (int)(m_tileMapInstance.MapSize.x * y + x);
					
					Tile tileObj = elemLayer.Tiles [key];
					// 如果相同，就替换成新的
					if (tileObj != null) {
						if (tileObj.gameObject.tag == subTag || tileObj.gameObject.tag == prop6tag) {
							Tile replaceTile = null;
							
							// 生成4h4V
							int nRan = UnityEngine.Random.Range (0, 100);
							if (nRan < 50) {
								
								replaceTile = getTileByTag (tag);
								
								replaceTile.m_enumPropType = enumPROPTYPE.PropType_4V;
							} else {
								string fourh = subTag + "_4H";
								replaceTile = getTileByTag (fourh);

								replaceTile.m_enumPropType = enumPROPTYPE.PropType_4H;
							}
							
							replaceTileSrcToDes (tileObj, ref replaceTile);
						}
					}
				}
			}
		}
		
		
		// 鱼与4V 交换      done
		// very important: prop5 3bbbb54prop不参与调序
		public static void fishAnd4VSwap (ref Tile srcTile, ref Tile desTile)
		{ 
			
			// The fish flag stays set until the flight completes, or until no target is found.
			m_tileMapInstance.m_bUseFishPropTime = true;
			// The source is taken as the fish unless the destination's tag contains "_fish".
			Tile tileFish = srcTile;
			
			
			string desTag = desTile.gameObject.tag;
			if (desTag.Contains ("_fish")) {
				tileFish = desTile;
			}
			
			// The grid is marked unstable here, and setUseFishVComplete resets the stable timer
			// when the flight ends.
			m_tileMapInstance.m_bGridStableFlag = false;
			
			// 1. 生成卡片s
			// 2. 找到一个prop_T 作做为目标， 不能是cookie，membrane，net，sland之上
			
			Tile fishTarget = null;
			// A return of ENUM_SOLIDTILE_NULL means no target was found; the method returns before
			// any tile is destroyed, and the fish time ends so the grid can settle again.
			enumTILETYPE nRet = fishSelectRandomTile (ref tileFish, out fishTarget);
			
			if (nRet == enumTILETYPE.ENUM_SOLIDTILE_NULL) {
				Debug.Log ("---- useFish4V --fishTarget==null?--error!----");
				m_tileMapInstance.m_bUseFishPropTime = false;
				return;
			}
			
			
			// The chosen target is flagged before any tile is destroyed.
			fishTarget.m_bFishTarget = true;
			
			// 飞行时间问题          done
			
			Vector3 srcPos = tileFish.transform.position;
			Vector3 desPos = fishTarget.transform.position;
			// The flight time comes from the straight-line distance, and the selection and flight
			// effects are both removed after that same time.
			float disF = Vector3.Distance (srcPos, desPos);
			float disT = getFishFlyTime (disF);
			
			ParticleEffectObj selEffect = ParticleEffectObj.CreateAndShow (fishTarget, enumParticleEffectType.EnumPSEffectType_FishSel);
			selEffect.delayRemoveEffect (disT);

			
			ParticleEffectObj flyEffect = ParticleEffectObj.CreateAndShow (tileFish, enumParticleEffectType.EnumPSEffectType_FISHFLY_HV);


			flyEffect.delayRemoveEffect (disT);
			
			GameObject flyGO = flyEffect.getEffectGO ();
			
			// remove tile
			srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
			// Both swapped tiles are destroyed here, after their positions were read above, and
			// the fly effect continues on its own.
			UnityEngine.Object.DestroyObject (srcTile.gameObject);
			desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
			UnityEngine.Object.DestroyObject (desTile.gameObject);
			
			// move go onto path
			LTBezierPath flyPath = getFishFlyPath (srcPos, desPos);
			// The fly effect follows a Bezier path built from the two captured positions, turned
			// to face along the path.
			LTDescr d = LeanTween.move (flyGO, flyPath.pts, disT).setOrientToPath2d (true);
	


			// Only the target's world position goes to the callback, which works out the grid cell
			// from it again.
			TILEPOINT useFishVPoint = new TILEPOINT ();
			useFishVPoint.pos = fishTarget.transform.position;
			
			object[] ob = { useFishVPoint };
			d.setOnComplete (setUseFishVComplete).setOnCompleteParam (ob);
		}
		
		
		public static void setUseFishVComplete (object obj)
		{
			//播放模块下的音效--普通特效/方块火箭/横纵特效
			AudioManager.instance.PlayLineBlastSound ();
			
			object[] ob = obj as object[];
			TILEPOINT tp = ob [0] as TILEPOINT;
			
			
			
			
			// The position is mapped to a grid index and clamped onto the board, with x as the
			// column and y as the row.
			Vector2 pos = TransformPositionToGridIndex (tp.pos);
			pos = ClampGridIndex (pos);

			int nRow = (int)pos.y;
			int nCol = (int)pos.x;
			Vector2 effectPos = new Vector2(tp.pos.x, tp.pos.y);
			useEffect(effectPos, enumParticleEffectType.EnumPSEffectType_EFFECT4V);
			
			
			int key = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);

			
			// 标记tile闪烁
			resetFishTargetGrid (key);
			
			// 方块火箭闪电
			for (int i = 0; i < m_tileMapInstance.MapSize.y; ++i) {
				// The whole column is cleared from top to bottom. For example, with MapSize.x of 9
				// and column 4 the keys are 4, 13, 22 and so on.
				int key2 = (int)(m_tileMapInstance.MapSize.x * i + nCol);
				useRemovePropInKey (key2, true);
			}


			// The fish flag is cleared and the stable timer restarts once the column blast has
			// been requested.
			m_tileMapInstance.m_bUseFishPropTime = false;
			m_tileMapInstance.m_fStableTime = 0;
		}
	}
}
