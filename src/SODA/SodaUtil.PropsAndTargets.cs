/*
 * Resolves what happens when a special tile is fired or two special tiles are swapped on the
 * board, and picks targets for the fish tile. useProp is the hub: each prop type clears its own
 * pattern of cells through useRemovePropInKey and queues any other props it hits, which are then
 * fired recursively. The colour-bomb path is asynchronous, with lightning per matched tile,
 * delayed removal on the tile map, and a scale tween whose completion callback removes the bomb.
 * Swap handlers either blast at once or tween both tiles to their midpoint first and finish in a
 * completion callback. Fish targeting tries level-goal layers in a fixed priority with
 * distance-sorted candidates, then falls back to random sampling per layer; both use
 * isTileFishTargetEnable as the shared eligibility filter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Parse;

namespace SODA
{	
	public partial class SodaUtil
	{
		/// <summary>
		/// Completion callback that receives object[]{tile, effect}. It marks the tile's
		/// colour-bomb hit as done and stable again, fades the effect after 0.25s, and plays the
		/// hit burst on whatever covers the cell. netTerrain is checked after net, so on a cell
		/// with both the burst attaches to the netTerrain tile; with neither, it goes on the tile
		/// itself.
		/// </summary>
		public static void setUseProp5Complete(object obj)
		{			
			object[] objects = obj as object[];
			Tile default_tile = objects[0] as Tile;
			ParticleEffectObj default_pseffect = objects[1] as ParticleEffectObj;
			
			if(default_tile != null)
			{
				default_tile.m_bUseProp5Complete = true;
				default_tile.m_bStableFlag = true;
			}
			
			if(default_pseffect != null)
			{
				default_pseffect.delayRemoveEffect(0.25f);
			}
			
			if(default_tile == null)
			{
				return;
			}
			
			Tile del_tile = default_tile;
			int nRow = default_tile.m_nRow, nCol = default_tile.m_nCol;
			
			TileLayer layer_net_grid = getLayerByName("net");
			TileLayer layer_netterrain_grid = getLayerByName("netTerrain");
			
			// Layers are flat row-major arrays. With MapSize.x = 9, row 2, col 4 gives index 9*2+4
			// = 22.
			int del_idx = (int)(m_tileMapInstance.MapSize.x*nRow+nCol);
			
			Tile net_tile = layer_net_grid.Tiles[del_idx];
			if(net_tile != null)
			{
				del_tile = net_tile;
			}
			
			Tile netterrain_tile = layer_netterrain_grid.Tiles[del_idx];
			if(netterrain_tile != null)
			{
				del_tile = netterrain_tile;
			}
			
			ParticleEffectObj.CreateAndShow(del_tile, enumParticleEffectType.EnumPSEffectType_BOMBT2);
		}
		
		/// <summary>
		/// Fires one colour-bomb bolt at a single target and schedules its removal after
		/// m_fProp5Time.
		/// </summary>
		public static void useProp5(Tile proptile, Tile targettile)
		{
			// This is set before the early return, so a tile already queued for removal is still
			// excluded from later fish targeting.
			targettile.m_bUsedProp5Flag = true;
			
			if(targettile.m_bIsNeedRemove)
			{
				return;
			}
			
			// The flag is reset here and is expected to be set back by setUseProp5Complete once
			// the delayed removal finishes.
			targettile.m_bUseProp5Complete = false;
			useProp5Effect(proptile, targettile);
			
			m_tileMapInstance.delayRemoveProp5Target(targettile, m_fProp5Time);
		}
		
		public static void useProp5Effect(Tile proptile, Tile targettile)
		{
			LightningBolt bolt = LightningBolt.CreateAndShow(proptile, targettile, m_tileMapInstance.m_objEffectDir.transform);
			
			// The bolt outlives the scheduled removal by 0.2s, so it is still visible when the
			// target disappears.
			bolt.delayRemoveEffect(m_fProp5Time+0.2f);
		}
		
		/// <summary>
		/// Picks the colour for the colour bomb. Up to ten random draws of elem1..elem6 are made. A
		/// draw wins as soon as more than three eligible tiles of that tag are seen. Otherwise the
		/// result is the tag of the last eligible tile counted in any draw, or empty when no draw
		/// found one.
		/// </summary>
		public static string getRandomBaseElemTag()
		{
			TileLayer layer_elem = getLayerByName("elem");
			
			int idx_max = (int)(m_tileMapInstance.MapSize.x*m_tileMapInstance.MapSize.y-1);
			
			string str_ret = string.Empty;
			
			int nTimes = 0;
			do
			{
				nTimes++;
				// The integer overload of Random.Range excludes its upper bound, so type is 0..5
				// and the tags are elem1..elem6.
				int type = UnityEngine.Random.Range(0, 6);
				string strTag = string.Format("elem{0}", type+1);

				
				int nCount = 0;
				for(int i = 0; i <= idx_max; i++)
				{
					Tile tile = layer_elem.Tiles[i];
					if(tile == null)
						continue;
						
					if(tile.tag == strTag && isTileFishTargetEnable(tile))
					{
						nCount++;
						str_ret = strTag;
						
					}
					
					// The check sits inside the scan, so the fourth match returns right away
					// without finishing the board.
					if(nCount > 3)
					{
						return strTag;
					}
				}
				
				
			}while(nTimes < 10);
			
			return str_ret;
		}
		
		public static void useProp(Tile proptile)
		{
			useProp(proptile, false);
		}
		
		/// <summary>
		/// Fires a prop tile and the chain it sets off. With bImmediately the cells are cleared
		/// without delay, which is how swap blasts call it. A tile that is not stable is ignored,
		/// and m_bStableFlag is cleared on entry. Because of that, a prop hit again during its own
		/// chain does not fire a second time.
		/// </summary>
		public static void useProp(Tile proptile, bool bImmediately)
		{
			if(!proptile.m_bStableFlag)
			{
				return;
			}
			
			proptile.m_bStableFlag = false;
			
			int row = proptile.m_nRow, col = proptile.m_nCol;
			TileLayer layer_elem = getLayerByName("elem");
			TileLayer layer_coc = getLayerByName("coc");
			TileLayer layer_ice = getLayerByName("ice");
			TileLayer layer_net = getLayerByName("net");
			TileLayer layer_netTerrain = getLayerByName("netTerrain");
			TileLayer layer_trans = getLayerByName("trans");
			TileLayer layer_cookie = getLayerByName("cookie");
			
			// Props caught in a blast are gathered here and fired after the pattern has been
			// cleared, not in the middle of the scan.
			List<Tile> lt_deltiles = new List<Tile>();			
			
			enumPROPTYPE type = proptile.m_enumPropType;
			switch(type)
			{
				// Colour bomb: the grid is marked unstable and the tile map is told to watch for
				// bomb completion before any bolts are sent.
				case enumPROPTYPE.PropType_5:
					AudioManager.instance.PlayElectricSound();					
					Debug.Log("--- case enumPROPTYPE.PropType_5 ---");
					
					m_tileMapInstance.m_bGridStableFlag = false;
					m_tileMapInstance.m_bCheckUseProp5 = true;
					
					string str_target_tag = getRandomBaseElemTag();
					
					for(int r = 0; r < m_tileMapInstance.MapSize.y; r++)
					{
						for(int c = 0; c < m_tileMapInstance.MapSize.x; c++)
						{
							int idx = (int)(m_tileMapInstance.MapSize.x*r+c);
							Tile tile = layer_elem.Tiles[idx];
							
							if(tile == null)
								continue;
								
							// Uses a substring match, so any elem tag containing the chosen tag is
							// hit; an empty tag (no colour had an eligible tile) hits nothing. Cells
							// covered by cookie, coc or trans tiles are skipped, and so are tiles
							// already marked for removal.
							if(str_target_tag != string.Empty && tile.m_strTag.Contains(str_target_tag))
							{
								
								Tile cookie_tile = layer_cookie.Tiles[idx];
								if(cookie_tile != null)
								{
									continue;
								}
								
								Tile coc_tile = layer_coc.Tiles[idx];
								if(coc_tile != null)
								{
									continue;
								}
								
								Tile trans_tile = layer_trans.Tiles[idx];
								if(trans_tile != null)
								{									
									continue;
								}
								
								if(tile.m_bIsNeedRemove)
								{
									continue;
								}

								tile.m_bUseProp5Complete = false;
								useProp5(proptile, tile);
							}
						}
					}
					
					ParticleEffectObj.CreateAndShow(proptile, enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY);
					
					// The flag was already cleared at entry. It is cleared again just before the
					// delayed call that restores it after m_fProp5Time.
					proptile.m_bStableFlag = false;
					
					m_tileMapInstance.delaySetElemStableFlag(m_fProp5Time, proptile);
					
					proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
					
					// The bomb grows for slightly longer than the bolts' removal delay.
					// removeProp5 then gets the bomb's GameObject when the tween ends.
					LTDescr des = LeanTween.scale(proptile.gameObject, new Vector3(1.2f, 1.2f, 1.0f), m_fProp5Time+0.1f);
					des.setOnComplete(m_tileMapInstance.removeProp5).setOnCompleteParam(proptile.gameObject);
					break;
					
				// 3x3 bomb around the tile. Neighbouring 2T tiles are left alone, and other bombs,
				// the tile itself included, are cleared in place. Any other prop is queued to
				// fire.
				case enumPROPTYPE.PropType_T:
					AudioManager.instance.PlayBombSound();
					
					proptile.m_bPlayDelElemEffect = false;//设置当为Prop_T时 Da les 时不要自动播放效果
					m_tileMapInstance.addBombBlastEffect(proptile);
					
					for(int offsetR = -1; offsetR <= 1; offsetR++)
					{
						int r = row+offsetR;
						// Out-of-board offsets are skipped, so a corner bomb covers only 4 cells
						// and an edge bomb 6.
						if(r < 0 || r > (m_tileMapInstance.MapSize.y-1))
						{
							continue;
						}
						
						for(int offsetC = -1; offsetC <= 1; offsetC++)
						{
							int c = col + offsetC;
							
							if(c < 0 || c > (m_tileMapInstance.MapSize.x-1))
							{
								continue;
							}
							
							int idx = (int)(m_tileMapInstance.MapSize.x*r+c);								
							Tile tile = layer_elem.Tiles[idx];
							
							if(tile != null && tile.m_enumPropType != enumPROPTYPE.PropType_NULL)
							{
								if(tile.m_enumPropType == enumPROPTYPE.PropType_2T) //2T Combine
								{
									continue;
								}
								
								else if(tile.m_enumPropType != enumPROPTYPE.PropType_T)
								{
									lt_deltiles.Add(tile);
									continue;
								}
							}
							useRemovePropInKey(idx, bImmediately);						
						}
					}
					break;
					
				// Vertical line: the whole column except the tile's own row. Other 4V tiles in the
				// column are cleared in place, not chained.
				case enumPROPTYPE.PropType_4V:									
					AudioManager.instance.PlayLineBlastSound();
					
					useEffect(proptile, enumParticleEffectType.EnumPSEffectType_EFFECT4V);
					
					// The line prop is marked stable and for removal. The chain loop below then
					// skips it through m_bIsNeedRemove if another blast in the same chain reaches
					// it.
					proptile.m_bStableFlag = true;
					proptile.m_bIsNeedRemove = true;
					for(int r = 0; r < m_tileMapInstance.MapSize.y; r++)
					{
						if(r == row)
						{
							continue;
						}
						
						int idx = (int)(m_tileMapInstance.MapSize.x*r+col);						
						Tile tile = layer_elem.Tiles[idx];
						
						if(tile != null && tile.m_enumPropType != enumPROPTYPE.PropType_NULL)
						{
							if(tile.m_enumPropType == enumPROPTYPE.PropType_2T) //2T Combine
							{
								continue;
							}
							
							else if(tile.m_enumPropType != enumPROPTYPE.PropType_4V)
							{
								lt_deltiles.Add(tile);
								continue;
							}
						}
						useRemovePropInKey(idx, bImmediately);
					}
					break;
					
				// Horizontal line: the same rules as the vertical case, applied to the tile's row.
				case enumPROPTYPE.PropType_4H:				
					
					AudioManager.instance.PlayLineBlastSound();
					useEffect(proptile, enumParticleEffectType.EnumPSEffectType_EFFECT4H);
					
					proptile.m_bStableFlag = true;
					proptile.m_bIsNeedRemove = true;
					for(int c = 0; c < m_tileMapInstance.MapSize.x; c++)
					{
						if(c == col)
						{
							continue;
						}
						
						int idx = (int)(m_tileMapInstance.MapSize.x*row+c);	
						Tile tile = layer_elem.Tiles[idx];
						
						if(tile != null && tile.m_enumPropType != enumPROPTYPE.PropType_NULL)
						{
							if(tile.m_enumPropType == enumPROPTYPE.PropType_2T) //2T Combine
							{
								continue;
							}
							
							else if(tile.m_enumPropType != enumPROPTYPE.PropType_4H)
							{
								lt_deltiles.Add(tile);
								continue;
							}
						}
						useRemovePropInKey(idx, bImmediately);
					}
					break;
					
				case enumPROPTYPE.PropType_FISH:
					useFish(proptile);
					break;
					
				// Double bomb, again 3x3. Its own cell is the one 2T that falls through to
				// removal, while other 2T tiles are skipped. Every other prop type, plain bombs
				// included, is queued to fire.
				case enumPROPTYPE.PropType_2T:
				
					AudioManager.instance.PlayBombSound();

					proptile.m_bPlayDelElemEffect = false;//设置当为Prop_T时 Da les 时不要自动播放效果
					m_tileMapInstance.addBombBlastEffect(proptile);
					
					proptile.m_bStableFlag = true;
					
					for(int offsetR = -1; offsetR <= 1; offsetR++)
					{
						int r = row+offsetR;
						if(r < 0 || r > (m_tileMapInstance.MapSize.y-1))
						{
							continue;
						}
						
						for(int offsetC = -1; offsetC <= 1; offsetC++)
						{
							int c = col + offsetC;							
							if(c < 0 || c > (m_tileMapInstance.MapSize.x-1))
							{
								continue;
							}
							
							int idx = (int)(m_tileMapInstance.MapSize.x*r+c);								
							Tile tile = layer_elem.Tiles[idx];
							
							if(tile != null && tile.m_enumPropType != enumPROPTYPE.PropType_NULL)
							{
								// For the tile itself both tests fail, so control reaches
								// useRemovePropInKey for its own cell.
								if(tile.m_enumPropType == enumPROPTYPE.PropType_2T && tile != proptile) //2T Combine
								{
									continue;
								}
								
								else if(tile.m_enumPropType != enumPROPTYPE.PropType_2T)
								{
									lt_deltiles.Add(tile);
									continue;
								}
							}
							useRemovePropInKey(idx, bImmediately);

						}
					}
					break;
					
				default:
					break;
			}
			
			// Queued props fire in the order found. A tile already marked for removal by an
			// earlier step is skipped.
			for(int i = 0, iMax = lt_deltiles.Count; i < iMax; i++)
			{
				Tile tile = lt_deltiles[i];
				if(tile.m_bIsNeedRemove)
					continue;
				
				int idx = (int)(m_tileMapInstance.MapSize.x*tile.m_nRow+tile.m_nCol);
				// A prop under net, netTerrain, trans or cookie is not fired. Only its cell is
				// hit, which presumably damages the covering layer first.
				if(layer_net.Tiles[idx] != null || layer_netTerrain.Tiles[idx] != null || layer_trans.Tiles[idx] != null || layer_cookie.Tiles[idx] != null)
				{
					useRemovePropInKey(idx, bImmediately);
					continue;
				}
				
				// A plain bomb is marked for removal before it fires, so later chain steps skip
				// it.
				if(tile.m_enumPropType == enumPROPTYPE.PropType_T) // T0
				{
					markTileNeedRemove(ref tile);
				}		
				
				useProp(tile, bImmediately);
			}
			
			// Bombs keep PropType_T after firing. Every other fired type is cleared to
			// PropType_NULL.
			if(proptile.m_enumPropType != enumPROPTYPE.PropType_T)
			{
				proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
			}
		}
		
		/// <summary>
		/// Returns every tile on the layer whose tag does not contain "nut", in a rotated order. It
		/// walks forward from a random start to the end, then backward from just before the start
		/// to 0. On a 9x9 board idx_max is 80 and the start is 0..39. An unknown layer name yields
		/// an empty list.
		/// </summary>
		public static void getAllTilesByLayerName(string strLayerName, out List<Tile> tiles)
		{
			tiles = new List<Tile>();
			tiles.Clear();
			
			TileLayer layer_tile = getLayerByName(strLayerName);
			
			if(layer_tile == null)
				return;
				
			int idx_max = (int)(m_tileMapInstance.MapSize.x*m_tileMapInstance.MapSize.y-1);
			
			int idx_begin = UnityEngine.Random.Range(0, idx_max/2);
			
			for(int i = idx_begin; i <= idx_max; i++)
			{
				Tile tile = layer_tile.Tiles[i];
				
				if(tile != null && !tile.tag.Contains("nut"))
				{
					tiles.Add(tile);
				}
			}
			
			for(int i = idx_begin-1; i >= 0; i--)
			{
				Tile tile = layer_tile.Tiles[i];
				
				if(tile != null && !tile.tag.Contains("nut"))
				{
					tiles.Add(tile);
				}
			}
		}
		
		/// <summary>
		/// Gives each tile a sort key equal to its distance from the fish plus a random ±25%
		/// jitter. For example, 4 units becomes 3..5. The comparer then orders by descending key,
		/// so the farthest tiles after jitter come first. Ties go to the higher column, then the
		/// higher row.
		/// </summary>
		private static void sortFishTargetList(ref Tile fishProp, ref List<Tile> tiles)
		{
			Vector2 fish_pos = fishProp.transform.position;
			int nCount = tiles.Count;
			for(int i = 0; i < nCount; i++)
			{
				Vector2 tile_pos = tiles[i].transform.position;
				float fDis = Vector2.Distance(fish_pos, tile_pos);
				float fRan = UnityEngine.Random.Range(-0.25f*fDis, 0.25f*fDis);
				fDis = fDis + fRan;
				tiles[i].m_fSortValue = fDis;
			}
			
			tiles.Sort((Tile p1, Tile p2)=>{int retCompare = p2.m_fSortValue.CompareTo(p1.m_fSortValue); if(retCompare == 0) { retCompare = p2.m_nCol.CompareTo(p1.m_nCol);  if(retCompare == 0) retCompare = p2.m_nRow.CompareTo(p1.m_nRow);} return retCompare;});
		}
		
		/// <summary>
		/// Used when the level has nut goals. For each row from the top down to row 1, the leftmost
		/// nut is recorded. Every eligible cell below it in that column is then collected, with
		/// cookie over coc over trans over elem for each cell. One of these is returned at random.
		/// A cell appears once for each recorded nut above it in its column, which raises its odds.
		/// </summary>
		public static bool selectRandomTile_nutRow(out Tile tile)
		{
			TileLayer layer_elem = getLayerByName("elem");
			TileLayer layer_cookie = getLayerByName("cookie");
			TileLayer layer_coc = getLayerByName("coc");
			TileLayer layer_trans = getLayerByName("trans");
			
			
			bool bExistNutGrid = false;
			
			bExistNutGrid = TileMap.GetInstance().isTargetType("nut1");
			bExistNutGrid |= TileMap.GetInstance().isTargetType("nut2");
			
			if(bExistNutGrid)
			{
				//找所有nut的从有往下数第一个nut
				List<Grid> list_nut_row = new List<Grid>();
				
				// The loop stops at r > 0, so a nut in row 0, which has nothing below it, is never
				// recorded.
				for(int r = (int)(m_tileMapInstance.MapSize.y-1); r > 0; r--)//从上往下找
				{
					for(int c = 0; c < m_tileMapInstance.MapSize.x; c++) //从左往右
					{
						int idx = (int)(m_tileMapInstance.MapSize.x*r+c);
						Tile tileNut = layer_elem.Tiles[idx];
						
						if(tileNut == null)
						{
							continue;
						}
						
						if(!tileNut.m_strTag.Contains("nut"))
						{
							continue;
						}
						
						Grid grid = new Grid(r, c);
						list_nut_row.Add(grid);
						// Only the first nut from the left in each row is taken.
						break;
					}
				}
				
				List<Tile> list_elem = new List<Tile>();
				
				//找到所有nut所在sprite的所有满足条件的tile
				for(int i = 0, iMax = list_nut_row.Count; i < iMax; i++)
				{
					int row = list_nut_row[i].nRow;
					int col = list_nut_row[i].nCol;
				
					for(int j = row-1; j >= 0; j--)
					{
						int idx = (int)(m_tileMapInstance.MapSize.x*j+col);
						
						Tile tile_cookie = layer_cookie.Tiles[idx];
						if(tile_cookie != null && isTileFishTargetEnable(tile_cookie) )
						{
							list_elem.Add(tile_cookie);
							continue;
						}
											
						Tile tile_coc = layer_coc.Tiles[idx];
						if(tile_coc != null && isTileFishTargetEnable(tile_coc) )
						{
							list_elem.Add(tile_coc);
							continue;
						}
						
						Tile tile_trans = layer_trans.Tiles[idx];
						if(tile_trans != null && isTileFishTargetEnable(tile_trans) )
						{
							list_elem.Add(tile_trans);
							continue;
						}
						
						Tile tile_elem = layer_elem.Tiles[idx];
						if(tile_elem != null && isTileFishTargetEnable(tile_elem) )
						{
							list_elem.Add(tile_elem);
							continue;
						}
					}
				}
				
				//开始在列表中随机找tile
				int nCount = list_elem.Count;
				
				if(nCount > 0)
				{
					int idx_random = UnityEngine.Random.Range(0, nCount);
					tile = list_elem[idx_random];
					return true;
				}				
			}
			
			tile = null;
			return false;
		}
		
		/// <summary>
		/// Fish targeting entry point. Goal-driven choices come first; if none is found, random
		/// sampling over the layers follows. TileType_NULL with a null tile means nothing on the
		/// board qualifies.
		/// </summary>
		public static enumTILETYPE fishSelectRandomTile(ref Tile fishProp, out Tile tile)
		{
			enumTILETYPE retType = selectRandomTile_TargetFirst(ref fishProp, out tile);
			if(retType == enumTILETYPE.TileType_NULL)
			{
				retType = selectRandomTile(out tile);
			}
					
			return retType;
		}

		/// <summary>
		/// A tile can be targeted only when it is settled and not already claimed. It must not be
		/// marked for removal, must be stable with its prop move finished, must not have been hit
		/// by a colour bomb, must not already be a fish target, and its tag must not contain "nut".
		/// </summary>
		public static bool isTileFishTargetEnable(Tile tile)
		{
			if(tile.m_bIsNeedRemove)
				return false;
			
			if(!tile.m_bStableFlag)
				return false;
			
			if(!tile.m_bMovePropElemComplete)
				return false;
			
			if(tile.m_bUsedProp5Flag)
				return false;
			
			if(tile.isFishTargetGrid())
				return false;
			
			if(tile.m_strTag.Contains("nut"))
				return false;
				
			return true;
		}
		
		/// <summary>
		/// Tries goal layers in this order: nut columns, net, netTerrain, coc, cookie, ice, elem
		/// tiles whose tag is itself a goal, then trans. Each list is sorted so the farthest
		/// jittered tile is tried first, and the first eligible one is returned with its layer
		/// type.
		/// </summary>
		public static enumTILETYPE selectRandomTile_TargetFirst(ref Tile fishProp, out Tile tile)
		{
			List<Tile> listTmp;
			
			int nLevelID = TileMap.GetInstance().m_nLevelID;
			
			bool bTarget = false;
			
			bTarget = TileMap.GetInstance().isTargetType("nut1");
			bTarget |= TileMap.GetInstance().isTargetType("nut2");
			
			if(bTarget)
			{
				bool bRet = selectRandomTile_nutRow(out tile);
				if(bRet)
				{
					return enumTILETYPE.TileType_ELEM;
				}
			}
			
			bTarget = TileMap.GetInstance().isTargetType("net");
			
			int nCount = 0;
			bool bFound = false;
			
			if(bTarget)
			{			
				getAllTilesByLayerName("net", out listTmp);
				
				sortFishTargetList(ref fishProp, ref listTmp);
				
				nCount = listTmp.Count;
				
				for(int i = 0; i < nCount; i++)
				{
					tile = listTmp[i];
					
					if(isTileFishTargetEnable(tile))
					{
						bFound = true;
						return enumTILETYPE.TileType_NET;
					}
				}
			}
			
			bTarget = TileMap.GetInstance().isTargetType("netTerrain");	
			if(bTarget)
			{			
				getAllTilesByLayerName("netTerrain", out listTmp);
				sortFishTargetList(ref fishProp, ref listTmp);
				
				nCount = listTmp.Count;
				
				for(int i = 0; i < nCount; i++)
				{
					tile = listTmp[i];
					
					if(isTileFishTargetEnable(tile))
					{
						bFound = true;
						return enumTILETYPE.TileType_NETTERRAIN;
					}
				}
			}
			
			bTarget = TileMap.GetInstance().isTargetType("coc1");	
			if(bTarget)
			{			
				getAllTilesByLayerName("coc", out listTmp);
				sortFishTargetList(ref fishProp, ref listTmp);
				
				nCount = listTmp.Count;
				
				for(int i = 0; i < nCount; i++)
				{
					tile = listTmp[i];
					
					if(isTileFishTargetEnable(tile))
					{
						bFound = true;
						return enumTILETYPE.TileType_COC;
					}
				}
			}
			
			bTarget = TileMap.GetInstance().isTargetType("cookie1");	
			if(bTarget)
			{			
				getAllTilesByLayerName("cookie", out listTmp);
				sortFishTargetList(ref fishProp, ref listTmp);
				
				nCount = listTmp.Count;
				
				for(int i = 0; i < nCount; i++)
				{
					tile = listTmp[i];
					
					if(isTileFishTargetEnable(tile))
					{
						bFound = true;
						return enumTILETYPE.TileType_COOKIE;
					}
				}
			}
			
			bTarget = TileMap.GetInstance().isTargetType("ice1");	
			if(bTarget)
			{			
				getAllTilesByLayerName("ice", out listTmp);
				sortFishTargetList(ref fishProp, ref listTmp);
				
				nCount = listTmp.Count;
				
				for(int i = 0; i < nCount; i++)
				{					
					tile = listTmp[i];
					
					if(isTileFishTargetEnable(tile))
					{					
						bFound = true;
						return enumTILETYPE.TileType_ICE;
					}
				}
			}
			
			bTarget = LevelTargetInfoLoader.getInstance().hasElemLayerTarget(nLevelID);
			if(bTarget)
			{			
				getAllTilesByLayerName("elem", out listTmp);
				sortFishTargetList(ref fishProp, ref listTmp);
				
				nCount = listTmp.Count;
				
				for(int i = 0; i < nCount; i++)
				{
					tile = listTmp[i];
					
					if(isTileFishTargetEnable(tile))
					{
						// An eligible elem tile is returned only when its tag is a level target.
						// Otherwise the scan carries on to the next tile.
						bool hasTarget = TileMap.GetInstance().isTargetType(tile.tag);
					
						if(hasTarget)
						{
							bFound = true;
							return enumTILETYPE.TileType_ELEM;
						}
						
					}
				}
			}
			
			bTarget = TileMap.GetInstance().isTargetType("trans1");	
			if(bTarget)
			{			
				getAllTilesByLayerName("trans", out listTmp);
				sortFishTargetList(ref fishProp, ref listTmp);
				
				nCount = listTmp.Count;
				
				for(int i = 0; i < nCount; i++)
				{
					tile = listTmp[i];
					
					if(isTileFishTargetEnable(tile))
					{
						bFound = true;
						return enumTILETYPE.TileType_TRANCE;
					}
				}
			}
			
			
			
			tile = null;
			return enumTILETYPE.TileType_NULL;
		}
		
		
		/// <summary>
		/// Fallback with no goal check. For net, netTerrain, coc, trans, cookie, ice and then elem,
		/// it samples random indices until an eligible tile turns up or the attempts run out. Note
		/// that trans comes before cookie here, unlike the goal order.
		/// </summary>
		public static enumTILETYPE selectRandomTile(out Tile tile)
		{
			List<Tile> listTmp;
			getAllTilesByLayerName("net", out listTmp);
			int nCount = listTmp.Count;
			
			bool bFound = true;
			
			int nSecondForTimes = 0;
				
			if(nCount > 0)
			{
				nSecondForTimes = 0;
				
				do
				{				
					// The pick count is checked after drawing, so 10*nCount+1 picks are tested
					// before giving up. With 3 tiles that is 31 picks. The 32nd draw only triggers
					// the exit.
					int idx_random = UnityEngine.Random.Range(0, nCount);			
					tile = listTmp[idx_random];
					
					if(nSecondForTimes > 10*nCount)
					{
						// On giving up, tile still holds the last random pick. It is overwritten
						// by a later layer or set to null at the end.
						bFound = false;
						break;
					}
					
					nSecondForTimes ++;
				}while(!isTileFishTargetEnable(tile) );
			
				if(bFound)
				{
					return enumTILETYPE.TileType_NET;
				}
			}
				
			getAllTilesByLayerName("netTerrain", out listTmp);
			
			nCount = listTmp.Count;
			
			bFound = true;
			
			nSecondForTimes = 0;
		
			if(nCount > 0)
			{
				nSecondForTimes = 0;
				do
				{				
					int idx_random = UnityEngine.Random.Range(0, nCount);			
					tile = listTmp[idx_random];
					
					if(nSecondForTimes > 10*nCount)
					{
						bFound = false;
						break;
					}
					
					nSecondForTimes ++;
				}while(!isTileFishTargetEnable(tile) );
			
				if(bFound)
				{
					return enumTILETYPE.TileType_NETTERRAIN;
				}
			}
			
			bFound = true;
			
			getAllTilesByLayerName("coc", out listTmp);					
			nCount = listTmp.Count;
			if(nCount > 0)
			{
				nSecondForTimes = 0;
				do
				{				
					int idx_random = UnityEngine.Random.Range(0, nCount);			
					tile = listTmp[idx_random];
					
					if(nSecondForTimes > 10*nCount)
					{
						bFound = false;
						break;
					}
					
					nSecondForTimes ++;
				}while(!isTileFishTargetEnable(tile));
				
				if(bFound)
				{
					return enumTILETYPE.TileType_COC;
				}
			
			}
			
			bFound = true;
			
			getAllTilesByLayerName("trans", out listTmp);
			nCount = listTmp.Count;
			if(nCount > 0)
			{
				nSecondForTimes = 0;
				do
				{				
					int idx_random = UnityEngine.Random.Range(0, nCount);			
					tile = listTmp[idx_random];
					
					if(nSecondForTimes > 10*nCount)
					{
						bFound = false;
						break;
					}
					
					nSecondForTimes ++;
				}while(!isTileFishTargetEnable(tile));
				
				if(bFound)
				{
					return enumTILETYPE.TileType_TRANCE;
				}
			}
			
			bFound = true;
			
			
			getAllTilesByLayerName("cookie", out listTmp);					
			nCount = listTmp.Count;
			
			if(nCount > 0)
			{
				nSecondForTimes = 0;
				do
				{				
					int idx_random = UnityEngine.Random.Range(0, nCount);			
					tile = listTmp[idx_random];
					
					if(nSecondForTimes > 10*nCount)
					{
						bFound = false;
						break;
					}
					
					nSecondForTimes ++;
				}while(!isTileFishTargetEnable(tile));
				
				if(bFound)
				{
					return enumTILETYPE.TileType_COOKIE;
				}
			}
			
			bFound = true;
			
			getAllTilesByLayerName("ice", out listTmp);
			nCount = listTmp.Count;
			
			if(nCount > 0)
			{
				nSecondForTimes = 0;
				do
				{				
					int idx_random = UnityEngine.Random.Range(0, nCount);			
					tile = listTmp[idx_random];
					
					if(nSecondForTimes > 10*nCount)
					{
						bFound = false;
						break;
					}
					
					nSecondForTimes ++;
				}while(!isTileFishTargetEnable(tile));
				
				if(bFound)
				{
					return enumTILETYPE.TileType_ICE;
				}
			}
			
			bFound = true;
			
			getAllTilesByLayerName("elem", out listTmp);
			nCount = listTmp.Count;
			
			if(nCount > 0)
			{
				nSecondForTimes = 0;
				do
				{				
					int idx_random = UnityEngine.Random.Range(0, nCount);			
					tile = listTmp[idx_random];
					
					if(nSecondForTimes > 10*nCount)
					{
						bFound = false;
						break;
					}
					
					nSecondForTimes ++;
				}while(!isTileFishTargetEnable(tile));
				
				if(bFound)
				{
					return enumTILETYPE.TileType_ELEM;
				}
			}
			
			tile = null;
			return enumTILETYPE.TileType_NULL;
		}
		
		
		/// <summary>
		/// Merges two fish tiles. A fresh elem tile with desTile's tag is placed at desTile's cell
		/// and a creation effect plays at the swap midpoint. Then both fish and the new tile are
		/// used, so three fish are sent.
		/// </summary>
		public static void twoFishSwap(ref Tile srcTile, ref Tile desTile)
		{
			string strTag = desTile.tag;
			
			Tile newElem = getTileByTag(strTag);
			newElem.m_bGridElemFlag = false;
			
			// The grid position is passed as (col, row), matching x = column, y = row.
			Vector2 vc2Pos = GetGridIndexPosInWorldSpace(new Vector2(desTile.m_nCol, desTile.m_nRow));
			newElem.gameObject.transform.position = new Vector3(vc2Pos.x, vc2Pos.y, 0);

			Vector3 srcTilePosition = srcTile.gameObject.transform.position;
			Vector3 desTilePosition = desTile.gameObject.transform.position;
			Vector3 averagePosition = (srcTilePosition+desTilePosition)/2;
			Vector2 vc2 = new Vector2(averagePosition.x, averagePosition.y);
			
			useEffect(vc2, enumParticleEffectType.EnumPSEffectType_CreateProp);
			
			useFish(srcTile);
			
			useFish(desTile);
			
			useFish(newElem);
		}
		
		
		
		/// <summary>
		/// Slides both tiles to their midpoint over 0.25s while they are unstable. The completion
		/// callback goes on the source tween only and receives both tiles in an object array.
		/// </summary>
		public static void use4HVAndTSwap(ref Tile srcTile, ref Tile desTile)
		{
			
			Vector3 srcTilePosition = srcTile.gameObject.transform.position;
			Vector3 desTilePosition = desTile.gameObject.transform.position;
			
			Vector3 averagePosition = (srcTilePosition+desTilePosition)/2;
			
			srcTile.m_bStableFlag = false;
			desTile.m_bStableFlag = false;
			
			LTDescr des = LeanTween.move(srcTile.gameObject, averagePosition, 0.25f);
			LeanTween.move(desTile.gameObject, averagePosition, 0.25f);
			
			object[] objID = new object[]{srcTile, desTile};
			des.setOnComplete(set4HVAndTSwapComplete).setOnCompleteParam(objID);
		}
		
		/// <summary>
		/// Restores stability on whichever tiles arrived non-null. The blast runs only when both
		/// are present.
		/// </summary>
		public static void set4HVAndTSwapComplete(object obj)
		{
			object[] objects = obj as object[];
			
			Tile default_srcTile = objects[0] as Tile;
			Tile default_desTile = objects[1] as Tile;
			
			if(default_srcTile != null)
			{
				default_srcTile.m_bStableFlag = true;
			}
			
			if(default_desTile != null)
			{
				default_desTile.m_bStableFlag = true;
			}
			
			if(default_srcTile != null && default_desTile != null)
			{
				swap4VandT(ref default_srcTile, ref default_desTile);
			}
		}
		
		public static void swap4HandT(ref Tile srcTile, ref Tile desTile)
		{
			swap4VandT(ref srcTile, ref desTile);
		}
		
		/// <summary>
		/// Line plus bomb: clears three full columns centred on desTile, then three full rows
		/// centred on it outside those columns, so no cell is visited twice. On a 9x9 board at
		/// (4,4) that is 27 + 18 = 45 cells. Props that can still move are fired at once after both
		/// loops, and every other cell is cleared immediately.
		/// </summary>
		public static void swap4VandT(ref Tile srcTile, ref Tile desTile)
		{
			AudioManager.instance.PlayCrossLineBlastSound();
			
			int col = desTile.m_nCol;
			int row = desTile.m_nRow;
			
			Vector2 vc2 = GetGridIndexPosInWorldSpace(new Vector2(col, row));
			
			useEffect(vc2, enumParticleEffectType.EnumPSEffectType_EFFECT4HV_T);
			
			// Both prop types are cleared before the scan. The two swapped tiles are also excluded
			// by identity, so they are cleared in place rather than fired.
			srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
			desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
			
			TileLayer layer_elem = getLayerByName("elem");
			
			List<Tile> deltile = new List<Tile>();
			for(int offsetC = -1; offsetC <= 1; offsetC++)
			{
				int c = desTile.m_nCol + offsetC;
				if(c < 0 || c > (m_tileMapInstance.MapSize.x-1))
				{
					continue;
				}
				
				for(int j = 0; j < m_tileMapInstance.MapSize.y; j++)
				{
					int idx = (int)(m_tileMapInstance.MapSize.x*j+c);
					Tile tile = layer_elem.Tiles[idx];
					
					if(tile != null && tile.isCanMoveProp() && tile != srcTile && tile != desTile) //可以按照下面去处理 2H2V/2TT/2T42H/2T42V
					{
						deltile.Add(tile);
					}	
					else
					{
						useRemovePropInKey(idx, true);
					}
				}
			}
			
			for(int r = -1; r <= 1; r++)
			{
				int j = desTile.m_nRow + r;
				if(j < 0 || j > (m_tileMapInstance.MapSize.y-1))
				{
					continue;
				}
				
				for(int c = 0; c < m_tileMapInstance.MapSize.x; c++)
				{
					// These flags skip columns desTile.m_nCol-1..+1, which the column pass already
					// covered.
					bool bLeft = (c < desTile.m_nCol-1);
					bool bRight = (c > desTile.m_nCol+1);
					
					if(!bLeft && !bRight)
					{
						continue;
					}
					
					int idx = (int)(m_tileMapInstance.MapSize.x*j+c);
					Tile tile = layer_elem.Tiles[idx];
					
					if(tile != null && tile.isCanMoveProp() && tile != srcTile && tile != desTile) //可以按照下面去处理 2H2V/2TT/2T42H/2T42V
					{
						deltile.Add(tile);
					}	
					else
					{
						useRemovePropInKey(idx, true);
					}
				}
			}
			
			for(int i = 0; i < deltile.Count; i++)
			{
				useProp(deltile[i], true);
			}
			
			deltile.Clear();			
		}
		
		/// <summary>
		/// Two line props crossed: clears desTile's full column, then its row without the shared
		/// cell. Props that can still move are queued and fired immediately, and other cells are
		/// cleared in place.
		/// </summary>
		public static void swap4Vand4H(ref Tile srcTile, ref Tile desTile)
		{
			AudioManager.instance.PlayCrossLineBlastSound();
			
			useEffect(desTile, enumParticleEffectType.EnumPSEffectType_EFFECT4HV);
			
			// Nothing else excludes the swapped pair here, so with their types cleared, whether
			// their cells are fired or cleared rests on isCanMoveProp.
			srcTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
			desTile.m_enumPropType = enumPROPTYPE.PropType_NULL;
			
			TileLayer layer_elem = getLayerByName("elem");
			
			List<Tile> deltile = new List<Tile>();
			
			for(int r = 0; r < m_tileMapInstance.MapSize.y; r++)
			{
				int idx = (int)(m_tileMapInstance.MapSize.x*r+desTile.m_nCol);
				Tile tile = layer_elem.Tiles[idx];
				
				if(tile == null || !tile.isCanMoveProp())
				{
					useRemovePropInKey(idx, true);
					continue;
				}
				
				deltile.Add(tile);			
			}
			
			for(int c = 0; c < m_tileMapInstance.MapSize.x; c++)
			{
				if(c == desTile.m_nCol)
				{
					continue;
				}
				int idx = (int)(m_tileMapInstance.MapSize.x*desTile.m_nRow+c);
				Tile tile = layer_elem.Tiles[idx];
				
				if(tile == null || !tile.isCanMoveProp())
				{
					useRemovePropInKey(idx, true);
					continue;
				}
				
				deltile.Add(tile);					
			}
			
			for(int i = 0; i < deltile.Count; i++)
			{
				useProp(deltile[i], true);
			}
			
			deltile.Clear();
		}
		
		/// <summary>
		/// Two vertical lines swapped give the same cross blast as a vertical and a horizontal.
		/// </summary>
		public static void two4VSwap(ref Tile srcTile, ref Tile desTile)
		{
			swap4Vand4H(ref srcTile, ref desTile);
		}
		
		/// <summary>
		/// Two horizontal lines swapped also give the full cross blast.
		/// </summary>
		public static void two4HSwap(ref Tile srcTile, ref Tile desTile)
		{
			swap4Vand4H(ref srcTile, ref desTile);
		}
	}
}
