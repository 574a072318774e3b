/*
 * Handles the end of a level: leftover moves become striped props, and props still on the board
 * are set off automatically. restMoveToProp picks the tiles and starts a chain that
 * m_tileMapInstance's timer drives through handleMovesToProp, one move every 0.2 seconds. Each
 * step flies an effect from the move counter to a tile. When that tween ends,
 * setRestMoveToPropComplete swaps the tile for a random 4H or 4V prop. All of these share state on
 * m_tileMapInstance: the current move count, the score and the grid-stability flags.
 */
using System.Collections.Generic;

using UnityEngine;

namespace SODA
{
	public partial class SodaUtil
	{
		
		
		/// <summary>
		/// Clears the fish-target flag on the tile at index nkey in each of seven layers, skipping
		/// layers with no tile there; each named layer must exist.
		/// </summary>
		public static void resetFishTargetGrid(int nkey)
		{
			TileLayer layer = getLayerByName("elem");
			TileLayer cocLayer = getLayerByName("coc");
			TileLayer iceLayer = getLayerByName("ice");
			TileLayer netLayer = getLayerByName("net");
			TileLayer netTerrainLayer = getLayerByName("netTerrain");
			TileLayer transLayer = getLayerByName("trans");
			TileLayer cookieLayer = getLayerByName("cookie");
			
			Tile elem = layer.Tiles[ nkey ];
			if( elem != null )
			{
				elem.m_bFishTarget = false;
			}
			
			Tile chocolate = cocLayer.Tiles[ nkey ];
			if( chocolate != null )
			{
				chocolate.m_bFishTarget = false;
			}
			
			Tile ice = iceLayer.Tiles[ nkey ];
			if( ice != null )
			{
				ice.m_bFishTarget = false;
			}
			
			Tile net = netLayer.Tiles[ nkey ];
			if( net != null )
			{
				net.m_bFishTarget = false;
			}
			Tile netTerrain = netTerrainLayer.Tiles[ nkey ];
			if( netTerrain != null)
			{
				netTerrain.m_bFishTarget = false;
			}
			
			Tile trans = transLayer.Tiles[ nkey ];
			if( trans != null )
			{
				trans.m_bFishTarget = false;
			}
			
			Tile cookie = cookieLayer.Tiles[ nkey ];
			if( cookie != null )
			{
				cookie.m_bFishTarget = false;
			}
		}
		
		
		/// <summary>
		/// The effect starts at the move counter and moves to the tile over 0.5 seconds. It is
		/// removed at 0.6 seconds so it outlasts the tween. When the tween completes, the tile's
		/// GameObject is passed to setRestMoveToPropComplete.
		/// </summary>
		public static void playRestMoveToPropEffect(Tile elem)
		{
			if(elem == null)
			{
				Debug.Log("----playRestMoveToPropEffect(Tile elem) -- elem == null");
				return;
			}
			
			Vector3 targetPos = m_tileMapInstance.m_GameSceneUI.getMoveCountPosition();
			Vector3 srcPos = elem.gameObject.transform.position;
			
			Vector2 createPos = (Vector2)targetPos;
			
			ParticleEffectObj effectObj = ParticleEffectObj.CreateAndShow(createPos, enumParticleEffectType.EnumPSEffectType_MOVESTOPROP);
			GameObject go = effectObj.getEffectGO();
			float ftime = 0.5f;
			effectObj.delayRemoveEffect(ftime + 0.1f);
			
			LTDescr ltdescr = LeanTween.move(go, srcPos, ftime);
			ltdescr.setOnComplete(setRestMoveToPropComplete).setOnCompleteParam(elem.gameObject);
		}
		
		
		public static void setRestMoveToPropComplete(object obj)
		{
			GameObject go = obj as GameObject;
			if(go == null)
			{
				return;
			}
			
			Tile srcTile = go.GetComponent(typeof(Tile)) as Tile;
			if(srcTile != null)
			{
				srcTile.m_bStableFlag = true;
				string strType = string.Empty;
				// The integer Range excludes its upper bound, giving 0 to 5 and so tags elem1 to
				// elem6; e.g. nRandom 2 and nRandomDir 73 give "elem3_4H".
				int nRandom = UnityEngine.Random.Range(0, 6);
				strType = string.Format("{0}{1}", "elem", nRandom + 1);
				int nRandomDir = UnityEngine.Random.Range(0, 100);
				string nameTag = string.Empty;
				bool bH = true;
				// Rolls of 51 to 99 give a horizontal prop; rolls of 0 to 50 give a vertical one.
				if(nRandomDir > 50)
				{
					nameTag = strType + "_4H";
				}
				else
				{
					nameTag = strType + "_4V";
					bH = false;
				}
				
				Tile destTile = getTileByTag(nameTag);
				destTile.m_bStableFlag = false;
				destTile.m_enumPropType = enumPROPTYPE.PropType_4H;
				if(!bH)
				{
					destTile.m_enumPropType = enumPROPTYPE.PropType_4V;
				}
				
				// destTile is passed by ref, so the effect and the delayed stable flag below use
				// whatever tile it holds after the swap.
				replaceTileSrcToDes(srcTile, ref destTile);
				AudioManager.instance.PlayRestMoveToPropSound();
				
				ParticleEffectObj effectObj = ParticleEffectObj.CreateAndShow(destTile, enumParticleEffectType.EnumPSEffectType_CreateProp);
				effectObj.delayRemoveEffect(0.5f);
				
				m_tileMapInstance.delaySetElemStableFlag(0.1f, destTile);
			}
		}
		
		/// <summary>
		/// Returns false when no moves are left or no tile can be picked; otherwise it starts the
		/// timed chain at index 0 and returns true.
		/// </summary>
		public static bool restMoveToProp()
		{
			if(m_tileMapInstance.m_nCurMoves <= 0)
			{
				return false;
			}
			List<Tile> allBasicTiles = new List<Tile>();
			m_tileMapInstance.getAllBasicTiles(ref allBasicTiles);
			
			List<int> randomIndexs = new List<int>();
			int nMax = allBasicTiles.Count;
			// nEnable caps the picks so the loop can end: with 5 moves but only 3 tiles that are
			// not fish targets, it stops at 3.
			int nEnable = allBasicTiles.FindAll(t => !t.isFishTargetGrid()).Count;
			UnityEngine.Random.seed = Util.GetSecondNow();
			// Picks distinct indices of tiles that are not fish targets until there is one per
			// remaining move, or until every such tile is picked.
			while(true)
			{
				int idx = UnityEngine.Random.Range(0, nMax);
				bool bContain = randomIndexs.Contains(idx);
				if( !bContain )
				{
					if( !allBasicTiles[idx].isFishTargetGrid() )
					{
						randomIndexs.Add(idx);
					}
				}
				if(randomIndexs.Count == m_tileMapInstance.m_nCurMoves || randomIndexs.Count == nEnable)
				{
					break;
				}
			}
			if(randomIndexs.Count == 0)
			{
				return false;
			}
			
			m_tileMapInstance.handleMovesToPropTimer(0.2f, allBasicTiles, randomIndexs, 0);
			return true;
		}
		
		/// <summary>
		/// Each call turns one picked tile into a prop, spends one move, adds 80 points and updates
		/// the shown move count. It schedules the next index 0.2 seconds later until moves run out
		/// or every picked index has been used. The tile stays unstable until its tween completes.
		/// </summary>
		public static void handleMovesToProp(List<Tile> allBasicTiles, List<int> randomIndexs, int nIndex)
		{
			Tile srcTile = allBasicTiles[randomIndexs[nIndex]];
			srcTile.m_bStableFlag = false;
			
			playRestMoveToPropEffect(srcTile);
			m_tileMapInstance.addScore(80);
			nIndex ++;
			m_tileMapInstance.m_nCurMoves --;

			m_tileMapInstance.m_GameSceneUI.moveCount = m_tileMapInstance.m_nCurMoves;
			if(m_tileMapInstance.m_nCurMoves <= 0 || nIndex >= randomIndexs.Count)
			{
				return;
			}
			m_tileMapInstance.handleMovesToPropTimer(0.2f, allBasicTiles, randomIndexs, nIndex);
		}
		
		/// <summary>
		/// Scans every cell of the elem layer, e.g. indices 0 to 80 on a 9 by 9 map. It fires each
		/// prop that can be moved and is not pending removal, and resets the grid stability timer
		/// each time. It returns false in every case.
		/// </summary>
		public static bool useAutoProp()
		{
			TileLayer layer = getLayerByName("elem");
			int nLastIndex = (int)(m_tileMapInstance.MapSize.x * m_tileMapInstance.MapSize.y - 1);
			for(int i=0; i<=nLastIndex; i++)
			{
				Tile elem = layer.Tiles[ i ];
				if( elem == null )
				{
					continue;
				}
				
				if( !elem.isCanMoveProp() )
				{
					continue;
				}
				
				if(elem.m_bIsNeedRemove)
				{
					continue;
				}
				
				useProp(elem);
				m_tileMapInstance.m_bGridStableFlag = false;
				m_tileMapInstance.m_fStableTime = 0.0f;
			}//end for
			
			if(m_tileMapInstance.m_bAutoRowProp)
			{
				m_tileMapInstance.m_bAutoRowProp = false;
				m_tileMapInstance.m_bUseAutoPropFinished = true;
			}
			return false;
		}
		
		/// <summary>
		/// The default is 12 and the six basic elements give 8. A target type overrides both with
		/// 200, or 120 when the tag contains "bear".
		/// </summary>
		public static int getScore(string strTag)
		{
			int nScore = 12;
			if(strTag == "elem1" || strTag == "elem2" || strTag == "elem3"
			   || strTag == "elem4" || strTag == "elem5" || strTag == "elem6")
			{//普通元素块:+8
				nScore = 8;
			}
			bool bTargetElem = TileMap.GetInstance().isTargetType(strTag);
			if(bTargetElem)
			{
				nScore = 200;
				if(strTag.Contains("bear"))
				{
					nScore = 120;
				}
			}
			return nScore;
		}
	}
}
