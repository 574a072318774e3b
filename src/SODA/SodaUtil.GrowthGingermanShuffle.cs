/*
 * Runs board actions on a grid kept in named tile layers, each a flat Tiles array indexed
 * width*row+col: growing netTerrain and coc tiles, spawning, moving and animating gingerman tiles,
 * tweened shuffle and swap motion, creating tiles and layers, and finding a possible move. All of
 * it reads shared state from m_tileMapInstance (MapSize, materials, game status and the handle*
 * growth methods) and from the Tiles arrays. Swaps change the arrays first through
 * swapTileInMemory and then tween the GameObjects, with m_bStableFlag cleared until a completion
 * callback runs. updateGingerman moves only gingermen whose m_bUpdateGingermanFlag is false and
 * sets it to true, and resetGingermanFlag clears it again, so the order of those two calls decides
 * which gingermen can move or escape.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SODA
{
	public partial class SodaUtil
	{
		/// <summary>
		/// Looks at the four neighbours of the elem tile at nKey in the order left, right, bottom,
		/// top and returns the grow effect for the first one that holds a netTerrain tile. The elem
		/// tile at nKey must exist, because its row and column are read from it. Row 0 is treated
		/// as the bottom, so the bottom neighbour is at row-1.
		/// </summary>
		private static enumParticleEffectType getGrowEffectType(int nKey)
		{
			TileLayer netLayer = SodaUtil.getLayerByName("netTerrain");
			TileLayer eleLayer = SodaUtil.getLayerByName("elem");
			Tile curTile = eleLayer.Tiles[nKey];
			int nRow = curTile.m_nRow;
			int nCol = curTile.m_nCol;
			
			// l,r,t,b
			int[] arr = new int[]{-1,-1,-1,-1};
			
			// left
			if(nCol > 0)
			{
				// On a 9-wide map, the tile at row 2, column 3 has its left neighbour at key
				// 9*2+3-1 = 20 and its right neighbour at 22.
				arr[0] = (int)(m_tileMapInstance.MapSize.x*nRow + nCol - 1);
				Tile tmpTile = netLayer.Tiles[arr[0]];
				if(tmpTile != null)
				{
					return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_L;
				}
			}
			
			// right
			if(nCol < (int)m_tileMapInstance.MapSize.x -1 )
			{
				arr[1] = (int)(m_tileMapInstance.MapSize.x*nRow + nCol + 1);
				Tile tmpTile = netLayer.Tiles[arr[1]];
				if(tmpTile != null)
				{
					return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_R;
				}
			}
			
			// bottom
			if(nRow > 0)
			{
				arr[2] = (int)(m_tileMapInstance.MapSize.x*(nRow-1) + nCol );
				Tile tmpTile = netLayer.Tiles[arr[2]];
				if(tmpTile != null)
				{
					return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_B;
				}
			}
			
			// top
			if(nRow < (int)m_tileMapInstance.MapSize.y - 1 )
			{
				arr[3] = (int)(m_tileMapInstance.MapSize.x*(nRow+1) + nCol );
				Tile tmpTile = netLayer.Tiles[arr[3]];
				if(tmpTile != null)
				{
					return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_T;
				}
			}
			
			// If no neighbour holds netTerrain, the left-facing effect is the fallback.
			return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_L;
		}
		
		
		
		

		// 长黏液
		public static void growNetTerrain()
		{
			// The growth target is the elem tile at the key of the first JOINTINFO. The tile's
			// growth itself is left to handleGrowNetTerrain, and this method only adds the counter
			// update and the effect.
			TileLayer layer = SodaUtil.getLayerByName("elem");
			
			List<JOINTINFO> jointInfos = new List<JOINTINFO>();
			SodaUtil.getJointInfos("netTerrain", ref jointInfos);
			
			// Index 0 is read without a count check, so getJointInfos has to put at least one
			// entry in the list.
			int nMaxJointKey = jointInfos[0].nKey;
			int nMaxJointValue = jointInfos[0].nJointValue;
			
			// A joint value of zero or less means there is nowhere to grow: the method returns
			// before any counter, effect or tile change.
			if(nMaxJointValue <= 0)
			{				
				return;
			}
			

			m_tileMapInstance.addCollectTargetNum("netTerrain", 0, 1);
			
			
			Tile maxJointTile = layer.Tiles[nMaxJointKey];
			
			
			enumParticleEffectType peType = getGrowEffectType(nMaxJointKey);
			
			// The effect is attached to the elem tile at the target key, not to a netTerrain tile,
			// and is removed after 0.25 seconds.
			ParticleEffectObj ep = ParticleEffectObj.CreateAndShow(maxJointTile,peType);
			ep.delayRemoveEffect(0.25f);
			
									
			m_tileMapInstance.handleGrowNetTerrain(nMaxJointKey);
			

		}// end function growNetTerrain
		
		
		
		
		
		// 长coc1 或 coc2
		public static void growWhiteCoc()
		{						
			// Grows at most two steps per call. First, coc1-tagged tiles in the coc layer become
			// coc2, scanning each row from column 0 and rows from index 0 upward. If two tiles
			// were upgraded, the method stops there. Otherwise a new coc1 grows at the first
			// JOINTINFO entry, and a second new one grows at the second entry when nothing was
			// upgraded. So the outcomes are 2 upgrades, 1 upgrade plus 1 new coc1, or 0 upgrades
			// plus up to 2 new coc1.
			TileLayer cocLayer = SodaUtil.getLayerByName("coc");
			// 首先有没有coc1的
			int nGrowNum = 0;
			
			for(int j=0;j<m_tileMapInstance.MapSize.y;j++)
			{
				for(int i=0;i<m_tileMapInstance.MapSize.x;i++)
				{
					int key = (int)(m_tileMapInstance.MapSize.x*j + i);
					Tile tmpTile = cocLayer.Tiles[key];
					if(tmpTile == null)
					{
						continue;
					}
					// Matching uses the exact GameObject tag, so a tile tagged coc2 or blackcoc is
					// not upgraded.
					if(tmpTile.gameObject.tag == "coc1")		
					{
						ParticleEffectObj ep = ParticleEffectObj.CreateAndShow(tmpTile,enumParticleEffectType.EnumPSEffectType_GROWWHITECOC2);
						ep.delayRemoveEffect(1.5f);
						
						m_tileMapInstance.handleGrowCOC(key,"coc2");
						nGrowNum ++;
						// The count is checked right after each upgrade, so a third coc1 in the
						// scan order stays coc1 this call.
						if(nGrowNum == 2)
						{
							return;
						}
					}
													
				}
			}
			
			List<JOINTINFO> jointInfos = new List<JOINTINFO>();
			SodaUtil.getJointInfos("coc", ref jointInfos);
			
			int nMaxJointKey = jointInfos[0].nKey;
			int nMaxJointValue = jointInfos[0].nJointValue;
			// This check comes after the upgrade pass, so upgrades already made stand even when no
			// new coc1 can grow.
			if(nMaxJointValue <= 0)
			{		
				return;
			}
			
			growCoc1(nMaxJointKey);
			
			if(nGrowNum == 0)
			{
				// This path reads the second entry, so getJointInfos must supply at least two
				// entries whenever no coc1 was upgraded and the first entry's value is positive.
				nMaxJointKey = jointInfos[1].nKey;
				nMaxJointValue = jointInfos[1].nJointValue;
				if(nMaxJointValue <= 0)
				{
					return;
				}
				
				growCoc1(nMaxJointKey);
			}
		
		}// end function
		
		/// <summary>
		/// Adds one coc1: updates the coc1 collect count, plays the white-coc effect on the elem
		/// tile at the key for 1.5 seconds, and hands the key to handleGrowCOC with the tag coc1.
		/// </summary>
		private static void growCoc1(int nMaxJointKey)
		{
			m_tileMapInstance.addCollectTargetNum("coc1", 0, 1);
			
			TileLayer elemLayer = SodaUtil.getLayerByName("elem");
			Tile maxJointTile = elemLayer.Tiles[nMaxJointKey];
			
			ParticleEffectObj ep = ParticleEffectObj.CreateAndShow(maxJointTile,enumParticleEffectType.EnumPSEffectType_GROWWHITECOC1);
			ep.delayRemoveEffect(1.5f);
			
			m_tileMapInstance.handleGrowCOC(nMaxJointKey,"coc1");
		}
		
		
		// 长黑coc不黏着蛋
		public static void growBlackCoc()
		{						
			// Follows the same pattern as growCoc1 under the blackcoc tag, but calls getJointInfos
			// with its third argument set to true. Only the first entry is used, and a value of
			// zero or less stops the method before any change.
			List<JOINTINFO> jointInfos = new List<JOINTINFO>();
			SodaUtil.getJointInfos("coc", ref jointInfos,true);
			
			int nMaxJointKey = jointInfos[0].nKey;
			int nMaxJointValue = jointInfos[0].nJointValue;
			if(nMaxJointValue <= 0)
			{		
				return;
			}
			
			m_tileMapInstance.addCollectTargetNum("blackcoc", 0, 1);
			
			TileLayer elemLayer = SodaUtil.getLayerByName("elem");
			Tile maxJointTile = elemLayer.Tiles[nMaxJointKey];				
			
			ParticleEffectObj ep = ParticleEffectObj.CreateAndShow(maxJointTile,enumParticleEffectType.EnumPSEffectType_GROWBLACKCOC);
			ep.delayRemoveEffect(1.5f);
			
			m_tileMapInstance.handleGrowCOC(nMaxJointKey,"blackcoc");						

		
		}// end function
		
		
		/// <summary>
		/// Counts elem tiles for which isGingerman is true, over every cell from 0 to
		/// width*height-1.
		/// </summary>
		public static int getCurLevelGingerMans()
		{
			int nGingermanNum = 0;
			
			TileLayer tmpLayer = SodaUtil.getLayerByName("elem");
			
			// On a 9x9 map this is 9*9-1 = 80, and the loop bound is inclusive, so all 81 cells
			// are visited.
			int nMaxIndex = (int)(m_tileMapInstance.MapSize.x * m_tileMapInstance.MapSize.y - 1.0f);
			for(int i=0;i<=nMaxIndex;i++)
			{
				Tile tmpTile = tmpLayer.Tiles[i];
				if(tmpTile == null) continue;
				if(tmpTile.isGingerman())
				{
					nGingermanNum ++;
				}
			}
			return nGingermanNum;
		}
		
		// 产生新的姜饼人
		public static void updateGingerPos()
		{

			// Adds at most one gingerman per call. It returns early while the board already holds
			// at least the level's refresh count, or at least as many as the remaining elemMan
			// target. Otherwise it picks a random gingerPos cell in a column with no gingerman and
			// puts a new gingerman tile there in the elem layer.
			TileLayer posLayer = SodaUtil.getLayerByName("gingerPos");
			TileLayer tmpLayer = SodaUtil.getLayerByName("elem");
			
			int nRefreshGingerNum = Util.getRefreshGingerManValue(m_tileMapInstance.m_nLevelID);
						
			int ngingerNum = SodaUtil.getCurLevelGingerMans();
			
			if(ngingerNum >= (nRefreshGingerNum ))
			{
				return;
			}
			
			int nTargetGingermanNum =  m_tileMapInstance.getRestTargetNum("elemMan");
			if(ngingerNum >= nTargetGingermanNum)
			{
				return;
			}
			
			List<int> keys = new List<int>();
			// 首先找到空的一列
			for(int i=0;i<m_tileMapInstance.MapSize.x;i++)
			{
				for(int j=0;j<m_tileMapInstance.MapSize.y;j++)
				{
					int key = (int)(m_tileMapInstance.MapSize.x*j + i);
					Tile tmpTile = posLayer.Tiles[key];
					if(tmpTile == null) continue;
										
					
					// The flag is true when the column already holds a
					// gingerman. Only spawn cells in columns with no gingerman are kept, so a
					// column never gets a second one from here.
					bool bColumnHasGingerman = false;
					for(int k=0;k<m_tileMapInstance.MapSize.y;k++)
					{
						int key2 = (int)(m_tileMapInstance.MapSize.x*k + i);
						Tile tmpTile2 = tmpLayer.Tiles[key2];
						if(tmpTile2 == null) continue;
					
						if(tmpTile2.isGingerman())
						{
							bColumnHasGingerman = true;
							break;
						}
					
					}
					
					if(bColumnHasGingerman == false)
					{
						keys.Add(key);
					}
					
					
				}
			}
			
			int nCount = keys.Count;
			if(nCount < 1)
			{
				return;
			}
			
			AudioManager.instance.PlayMiceHappySound();
			// The integer Random.Range excludes its maximum, so nIndex lies in 0..nCount-1 and
			// every candidate cell is equally likely.
			int nIndex = Random.Range(0,nCount);
			
			int nPointKey = keys[nIndex];
			// Key 20 on a 9-wide map gives row 20/9 = 2 and column 20%9 = 2.
			int nRow = (int)(nPointKey / m_tileMapInstance.MapSize.x);
			int nCol = (int)(nPointKey % m_tileMapInstance.MapSize.x);
			
			string sGingerTag = SodaUtil.getRandomGingermanTag();
			Tile randomTile = SodaUtil.getTileByTag(sGingerTag);
			string sDirTag = SodaUtil.getDirTagByGrid(nRow,nCol);
			
			// 删除空的那一格里的东西
			Tile emptyTile = tmpLayer.Tiles[nPointKey];
			// Whatever element sat in the chosen cell is destroyed and its slot cleared before the
			// gingerman is written there, so the array holds one tile per cell.
			if(emptyTile != null)
			{
				Object.DestroyObject(emptyTile.gameObject);
				tmpLayer.Tiles[nPointKey] = null;
				
			}
			
			
			
			// The row, column, direction tag and world position are all set from the chosen cell
			// before the tile is stored at that key, so the tile's own fields match its index in
			// the array.
			randomTile.m_nRow = nRow;
			randomTile.m_nCol = nCol;
			randomTile.m_dirTag = sDirTag;
			Vector2 worldPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol,nRow));
			randomTile.gameObject.transform.position = worldPos;
			
			
			tmpLayer.Tiles[nPointKey] = randomTile;
			
			randomTile.gameObject.SetActive(false);
			
			randomTile.playGingermanBreath();
			randomTile.playGingermanJump0();
			
			
		}
		
		public static string getRandomGingermanTag()
		{			
			// Appends man to a random base element tag, so each gingerman tag pairs with one base
			// element tag.
			string sFood = SodaUtil.getRandomBaseElemTag();
			string sGingerManTag = sFood+"man";
			return sGingerManTag;
		}
		/// <summary>
		/// Clears m_bUpdateGingermanFlag on every gingerman in elem. After this call, each
		/// gingerman can move again in updateGingerman, and any gingerman in the last row will be
		/// removed by it.
		/// </summary>
		public static void resetGingermanFlag()
		{
			TileLayer tmpLayer = SodaUtil.getLayerByName("elem");
			
			for(int i=0;i<(int)(m_tileMapInstance.MapSize.x);i++)
			for(int j=0;j<(int)(m_tileMapInstance.MapSize.y);j++)
			{
				int key = (int)(m_tileMapInstance.MapSize.x*j + i);
				Tile tmpTile = tmpLayer.Tiles[key];
				if(tmpTile == null) continue;
				if(tmpTile.isGingerman() == false)
				{
					continue;
				}
				tmpTile.m_bUpdateGingermanFlag = false;
				
			}
			
		}
		
		/// <summary>
		/// The gate passes only when rand is 0..100, which is 101 of 10000 values, about 1% of
		/// calls. When it passes, one random elem tile whose tag contains nut plays its nut
		/// animation.
		/// </summary>
		public static void NutRandomAni()
		{
			int rand = Random.Range(0,10000);
			if(rand > 100)
			{
				return;
			}
			
			TileLayer tmpLayer = SodaUtil.getLayerByName("elem");
			List<Tile> nutLst = new List<Tile>();
			
			int nMaxIndex = (int)(m_tileMapInstance.MapSize.x * m_tileMapInstance.MapSize.y - 1.0f);
			for(int i=0;i<=nMaxIndex;i++)
			{
				Tile tmpTile = tmpLayer.Tiles[i];
				if(tmpTile == null) continue;
				if(tmpTile.tag.Contains("nut"))
				{
					nutLst.Add(tmpTile);
				}
			}
			
			int nNutNum = nutLst.Count;
			if(nNutNum == 0)
			{
				return;
			}
			
			int tmpIndex = Random.Range(0,nNutNum);
			nutLst[tmpIndex].playNutAni();
			
		}
		
		/// <summary>
		/// Uses the same 1% gate as NutRandomAni. The search starts at a random index below
		/// nMaxIndex/6, runs forward to the end and then backward from the start, and blinks the
		/// first gingerman it finds, so at most one gingerman blinks per call.
		/// </summary>
		public static void gingerManRandomBlink()
		{
			int rand = Random.Range(0,10000);
			if(rand > 100)
			{
				return ;
			}
			TileLayer tmpLayer = SodaUtil.getLayerByName("elem");
			
			int nMaxIndex = (int)(m_tileMapInstance.MapSize.x * m_tileMapInstance.MapSize.y - 1.0f);
			// On a 9x9 map nMaxIndex is 80 and 80/6 is 13, so the start is 0..12. Gingermen near
			// the low keys are therefore found first more often.
			int tmpIndex = Random.Range(0,nMaxIndex/6);
			
			for(int i=tmpIndex;i<=nMaxIndex;i++)
			{				
				Tile tmpTile = tmpLayer.Tiles[i];
				if(tmpTile == null) continue;
				if(tmpTile.isGingerman() == true)
				{
					tmpTile.playGingermanBlink();
					return;
				}
				
				
			}

			for(int i=tmpIndex-1;i>=0;i--)
			{
				
				Tile tmpTile = tmpLayer.Tiles[i];
				if(tmpTile == null) continue;
				if(tmpTile.isGingerman() == true)
				{
					tmpTile.playGingermanBlink();
					return;
				}
				
				
			}
			
		}
		
		
		
		

		/// <summary>
		/// Runs one gingerman step. Phase 1 looks at the last row (index MapSize.y-1): the first
		/// gingerman there with a cleared flag is removed, the game status is set to
		/// STATUS_OVER_MICERUNAWAY, and the method returns. Phase 2 moves at most one gingerman one
		/// row toward that last row.
		/// </summary>
		public static void updateGingerman()
		{

			TileLayer eleLayer = SodaUtil.getLayerByName("elem");
			TileLayer netLayer = SodaUtil.getLayerByName("net");
			
			bool bSoundFlag = false;
			// 1. 姜饼人走到底部
			for(int i=0;i<m_tileMapInstance.MapSize.x;i++)
			{
				int j=(int)(m_tileMapInstance.MapSize.y - 1.0f);
				
				int tmpIndex = (int)(m_tileMapInstance.MapSize.x *j+i);
				
				Tile gingerTile = eleLayer.Tiles[tmpIndex];
				if(gingerTile == null) continue;
				if(gingerTile.isGingerman() == false)
				{
					continue;
				}
				
				// A gingerman that already moved this step has its flag set and does not escape
				// until resetGingermanFlag clears the flag.
				if(gingerTile.m_bUpdateGingermanFlag == false)
				{
					if(bSoundFlag == false)
					{
						bSoundFlag = true;
						AudioManager.instance.PlayMiceHappySound();
					}
					Object.DestroyObject(gingerTile.gameObject);
					eleLayer.Tiles[tmpIndex] = null;
					
					m_tileMapInstance.m_enumGameStatus = enumGameStatus.STATUS_OVER_MICERUNAWAY;
					// Returning here means no gingerman moves in the same call as an escape.
					return;
				}			
				
				
			}

		
		
			// 2. 若有空位，就跳进去
			bool bEmptyFlag = false;
			
			for(int i=0;i<m_tileMapInstance.MapSize.x;i++)
			{
			// Rows start at MapSize.y-2 because targets are read from row j+1. This keeps every
			// target key inside the array, and the last row is handled by phase 1.
			for(int j=((int)m_tileMapInstance.MapSize.y - 2);j>=0;j--)
			{
				int tmpIndex = (int)(m_tileMapInstance.MapSize.x*j+i);
				
				Tile gingerTile = eleLayer.Tiles[tmpIndex];
				if(gingerTile == null) continue;
				if(gingerTile.isGingerman() == false)
				{
					continue;
				}
				Tile netTile = netLayer.Tiles[tmpIndex];
				// A gingerman with a tile at the same key in the net layer stays where it is.
				if(netTile != null)
				{
					continue;
				}
				
				if(gingerTile.m_bUpdateGingermanFlag == true) continue;
				
				
				bool bLeft = false ;
				bool bRight = false ;
				
				Tile leftTailTile = null;
				Tile rightTailTile = null;
				int nLeftTileKey = (int)((m_tileMapInstance.MapSize.x)*j + i - 1);
				if(i > 0)
				{
					leftTailTile = eleLayer.Tiles[nLeftTileKey];
				}
				
				int nRightTileKey = (int)((m_tileMapInstance.MapSize.x)*j + i + 1);
				if(i < (int)(m_tileMapInstance.MapSize.x - 1.0f))
				{
					rightTailTile = eleLayer.Tiles[nRightTileKey];
				}
				
				// bLeft and bRight mark a gingerman beside this one in the same row. That blocks
				// the diagonal jump on that side, so two gingermen never jump into the same cell.
				if(leftTailTile != null && leftTailTile.isGingerman())
				{
					bLeft = true;
				}
				
				if(rightTailTile != null && rightTailTile.isGingerman())
				{
					bRight = true;
				}
				
				
				// up
				int tmpkey = (int)((m_tileMapInstance.MapSize.x)*(j+1.0f) + i);
				Tile upTile = eleLayer.Tiles[tmpkey];
				
				Tile leftTile = null;
				Tile rightTile = null;
				
				int leftkey = (int)((m_tileMapInstance.MapSize.x)*(j+1.0f) + i - 1);
				if(i > 0)
				{
					leftTile = eleLayer.Tiles[leftkey];
				}
				
				int rightkey = (int)((m_tileMapInstance.MapSize.x)*(j+1.0f) + i + 1);
				if(i < (int)(m_tileMapInstance.MapSize.x - 1.0f))
				{
					rightTile = eleLayer.Tiles[rightkey];
				}
				// Jump targets are tried in the order straight ahead (same column, row j+1), then
				// the left diagonal, then the right diagonal. A target must be a droppable,
				// non-gingerman tile that is stable, so tiles still tweening are skipped.
				if(upTile != null && upTile.canDrop() &&(!upTile.isGingerman()) && upTile.m_bStableFlag)
				{
					// The flag is set before the jump so this gingerman stays put until the flags
					// are reset. The break, together with the bEmptyFlag check after the row loop,
					// ends the whole scan after one move.
					gingerTile.m_bUpdateGingermanFlag = true;
					gingerManJump(ref gingerTile,ref upTile);
					bEmptyFlag = true;
					break;
				}
				
				
				if(leftTile != null && leftTile.canDrop() &&(!leftTile.isGingerman()) && (!bLeft) &  leftTile.m_bStableFlag)
				{
					gingerTile.m_bUpdateGingermanFlag = true;
					gingerManJump(ref gingerTile,ref leftTile);
					bEmptyFlag = true;
					break;
				}
				
				if(rightTile != null && rightTile.canDrop() && (!rightTile.isGingerman()) && (!bRight) & rightTile.m_bStableFlag )
				{
					gingerTile.m_bUpdateGingermanFlag = true;
					gingerManJump(ref gingerTile,ref rightTile);
					bEmptyFlag = true;
					break;
				}
				
				
				
				
				
			}
			if(bEmptyFlag == true) break;
			}
			
		}
		
		
		public static void gingerManJump(ref Tile gingerManTile,ref Tile targetTile)
		{
			
			float fTime = 0.33f;
			
			
			// Both tiles are marked unstable before the swap. They become stable again when each
			// tween's setStableFlag callback receives its GameObject.
			if(gingerManTile == null || targetTile == null)
			{
				return ;
			}
			
			gingerManTile.m_bStableFlag = false;
			targetTile.m_bStableFlag = false;

			
			Vector3 fromPos = gingerManTile.gameObject.transform.position;
			Vector3 toPos = targetTile.gameObject.transform.position;
			
			// After swapTileInMemory, gingerManTile is tweened to fromPos and targetTile plays the
			// gingerman jump from fromPos to toPos. Each tile therefore travels to the cell that
			// matches its new place in the array.
			swapTileInMemory(ref gingerManTile, ref targetTile);
			
			
			LTDescr InstA = LeanTween.move(gingerManTile.gameObject,fromPos,fTime);
			LTDescr InstB = LeanTween.move(targetTile.gameObject,toPos,fTime);
			
			InstA.setOnComplete(setStableFlag).setOnCompleteParam(gingerManTile.gameObject);
			InstB.setOnComplete(setStableFlag).setOnCompleteParam(targetTile.gameObject);

			targetTile.playGingermanJump(fromPos,toPos,fTime);
			

		}// end function
		
		/// <summary>
		/// Time grows with distance to the power 0.6: 1 unit takes 0.15 seconds and 4 units take
		/// 0.15*4^0.6, about 0.34 seconds, so long moves are relatively quicker.
		/// </summary>
		public static float getShuffleTime1(float fDis)
		{
			float fPowVal = (float)(System.Math.Pow(fDis,0.6));
			float swapTime = 0.15f*fPowVal;
			return swapTime;
		}
		/// <summary>
		/// Time is linear in distance: 4 units take 0.4 seconds.
		/// </summary>
		public static float getShuffleTime2(float fDis)
		{
			float swapTime = 0.1f*fDis;
			return swapTime;
		}
		
		/// <summary>
		/// Starts the first half of a shuffle move for one tile. The tile is raised above the board
		/// and tweened with easeInQuad to a scatter point; on completion, shuffleTileToCenter
		/// receives the tile and two positions. The Tiles array is not changed here.
		/// </summary>
		public static void ShuffleSingleTile(ref Tile tile)
		{
			if(tile == null)
			{
				return ;
			}
			
			tile.m_bStableFlag = false;
						
			SpriteRenderer render = tile.GetComponent<SpriteRenderer>();
			// While moving, the tile draws on the netTerrain layer at order 2000 with the default
			// material, so it shows above the board. resetShuffleTileFlag puts back the elem layer,
			// order 0 and the custom material.
			render.sortingLayerName = "netTerrain";
			render.sortingOrder = 2000;
			render.material = m_tileMapInstance.m_spriteDefaultMaterial;
			
			Vector3 pos0 = tile.gameObject.transform.position;					
			float fDelt = 0.3f;
			float fX = Random.Range(-fDelt,fDelt);
			float fY = Random.Range(-fDelt,fDelt);
			
			// The scatter target is a random point within 0.3 of the world origin, not of the
			// tile, so all shuffled tiles gather near the centre before shuffleTileToCenter moves
			// them on.
			Vector3 pos1 = new Vector3(fX,fY,pos0.z);
			
			float fDis = Vector3.Distance(tile.gameObject.transform.position,pos1);
			
			// The duration uses the distance from the current position to the scatter point, so
			// tiles far from the centre take longer. For example, 4 units take about 0.34 seconds.
			float swapTime = getShuffleTime1(fDis);
			
			LTDescr InstA = LeanTween.move(tile.gameObject,pos1,swapTime).setEase(LeanTweenType.easeInQuad);
			
			TILEPOINT obj1 = new TILEPOINT();
			obj1.pos = pos1;
			
			TILEPOINT obj2 = new TILEPOINT();
			obj2.pos = pos0;
			
			// The completion parameter array holds the tile at index 0, a TILEPOINT with the
			// scatter point at index 1, and a TILEPOINT with the tile's own starting position at
			// index 2.
			object[] objs = new object[]{tile,obj1,obj2};
			
			InstA.setOnComplete(shuffleTileToCenter).setOnCompleteParam(objs);
		}
		
		/// <summary>
		/// Ends a shuffle move. It expects the tween's completion parameter to be a tile's
		/// GameObject, restores the stable flag, and undoes the raised drawing set up by
		/// ShuffleSingleTile and ShuffleSwapTwoTile.
		/// </summary>
		public static void resetShuffleTileFlag(object obj)
		{
			GameObject gameObj = obj as GameObject;
			Tile gTile = gameObj.GetComponent(typeof(Tile)) as Tile;
			
			if(gTile != null)
			{
				gTile.m_bStableFlag = true;
				SpriteRenderer render = gTile.GetComponent<SpriteRenderer>();
				render.sortingLayerName = "elem";
				render.sortingOrder = 0;
				render.material = m_tileMapInstance.m_customSpriteMaterial;
			}
						
		}
		public static void shuffleTileToCenter(object obj)
		{
			// The three-entry parameter array is passed on unchanged to delayShuffle with a
			// 0.4-second delay.
			m_tileMapInstance.delayShuffle(obj,0.4f);
			
		}
		
		/// <summary>
		/// Does the same as ShuffleSingleTile for a pair, but each tile's parameter array carries
		/// the other tile's starting position at index 2, so each tile's second stage gets the
		/// other's place. Neither tile's slot in the Tiles array is changed here.
		/// </summary>
		public static void ShuffleSwapTwoTile(ref Tile tile1,ref Tile tile2)
		{
			if(tile1 == null || tile2 == null)
			{
				return ;
			}
			
			tile1.m_bStableFlag = false;
			tile2.m_bStableFlag = false;
			

			SpriteRenderer render1 = tile1.GetComponent<SpriteRenderer>();
			render1.sortingLayerName = "netTerrain";
			render1.sortingOrder = 2000;
			
			SpriteRenderer render2 = tile2.GetComponent<SpriteRenderer>();
			render2.sortingLayerName = "netTerrain";
			render2.sortingOrder = 2000;
			
			render1.material = m_tileMapInstance.m_spriteDefaultMaterial;
			render2.material = m_tileMapInstance.m_spriteDefaultMaterial;
			
			Vector3 pos1 = tile1.gameObject.transform.position;
			Vector3 pos2 = tile2.gameObject.transform.position;
						
			float fDelt = 0.3f;
			float fTX = Random.Range(-fDelt,fDelt);
			float fTY = Random.Range(-fDelt,fDelt);
			float fOX = Random.Range(-fDelt,fDelt);
			float fOY = Random.Range(-fDelt,fDelt);
			
			
			// Each tile gets its own independent random scatter point near the origin. Both points
			// take tile1's z.
			Vector3 NewPos1 = new Vector3(fTX,fTY,pos1.z);
			Vector3 NewPos2 = new Vector3(fOX,fOY,pos1.z);
			
			float fDis = Vector3.Distance(tile1.gameObject.transform.position,NewPos1);
			float swapTime = getShuffleTime1(fDis);
			LTDescr InstA = LeanTween.move(tile1.gameObject,NewPos1,swapTime).setEase(LeanTweenType.easeInQuad);

			
			fDis = Vector3.Distance(tile2.gameObject.transform.position,NewPos2);
			swapTime = getShuffleTime1(fDis);
			LTDescr InstB = LeanTween.move(tile2.gameObject,NewPos2,swapTime).setEase(LeanTweenType.easeInQuad);


			
			TILEPOINT obj1 = new TILEPOINT();
			obj1.pos = NewPos1;
			
			TILEPOINT obj2 = new TILEPOINT();
			obj2.pos = pos2;
			
			object[] objs = new object[]{tile1,obj1,obj2};
			InstA.setOnComplete(shuffleTileToCenter).setOnCompleteParam(objs);
			
			TILEPOINT obj3 = new TILEPOINT();
			obj3.pos = NewPos2;
			
			TILEPOINT obj4 = new TILEPOINT();
			obj4.pos = pos1;
			
			object[] objs2 = new object[]{tile2,obj3,obj4};
			InstB.setOnComplete(shuffleTileToCenter).setOnCompleteParam(objs2);
			
		}
		
		
		
		
		
		/// <summary>
		/// Swaps two tiles in the array and then tweens them. Because the array changes before the
		/// animation starts, game logic sees the new layout at once while the sprites are still
		/// moving.
		/// </summary>
		private static void swapTwoTile(ref Tile tile1,ref Tile tile2,bool bSwap5Elem)
		{
			if(tile1 == null || tile2 == null)
			{
				return ;
			}
			tile1.m_bStableFlag = false;
			tile2.m_bStableFlag = false;
			
			Vector3 aPos = tile1.gameObject.transform.position;
			Vector3 bPos = tile2.gameObject.transform.position;
			swapTileInMemory(ref tile1, ref tile2);
			
			float fDis = Vector3.Distance(aPos,bPos);
			// The duration is 0.25 times the square root of the distance: neighbours 1 unit apart
			// take 0.25 seconds and tiles 4 units apart take 0.5 seconds.
			float fPowVal = (float)(System.Math.Pow(fDis,0.5));
			float swapTime = 0.25f*fPowVal;
			
			
			LTDescr InstA = LeanTween.move(tile1.gameObject,aPos,swapTime);
			LTDescr InstB = LeanTween.move(tile2.gameObject,bPos,swapTime);


			// A normal swap makes both tiles stable again when their tweens finish. In the
			// PropType_5 case, only one tween gets the callback: tile2's GameObject when tile1
			// (after the swap in memory) is PropType_5, and tile1's otherwise. The other tile
			// keeps m_bStableFlag false.
			if(bSwap5Elem == false)
			{
				InstA.setOnComplete(setStableFlag).setOnCompleteParam(tile1.gameObject);
				InstB.setOnComplete(setStableFlag).setOnCompleteParam(tile2.gameObject);
			}else {//bSwap5Elem = true
				
				if(tile1.m_enumPropType == enumPROPTYPE.PropType_5)
				{
					InstB.setOnComplete(setStableFlag).setOnCompleteParam(tile2.gameObject);
				}else{
					InstA.setOnComplete(setStableFlag).setOnCompleteParam(tile1.gameObject); 
				}
				
			}
			
		}// end function
		
		
		
		public static void swapTwoTile(ref Tile tile1,ref Tile tile2)
		{
			swapTwoTile(ref tile1, ref tile2, false);
		}
		
		public static void swapProp5AndElemTile(ref Tile tile1,ref Tile tile2)
		{
			swapTwoTile(ref tile1, ref tile2, true);
		}
		

		
		public static GameObject getNewTile(Vector3 position, TileData tileData,float alpha,string sortingLayerName)
		{
			return CreateTile(position, tileData,alpha,sortingLayerName);

		}
		
		
		
		
		
		
		
		/// <summary>
		/// Returns null when there is no tile data or sprite. Otherwise it builds a bare GameObject
		/// with a SpriteRenderer. Flip flags become x or y scale of -1, while z keeps the new
		/// object's default scale of 1.
		/// </summary>
		public static GameObject CreateTile(Vector3 position, TileData tileData,float alpha,string sortingLayerName)
		{
			if(tileData == null || tileData.Sprite == null) return null;
			
			GameObject go = new GameObject();
			go.transform.position = position;
			
			Vector3 localScale = go.transform.localScale;
			if(tileData.FlipHorizontally)
			{
				localScale.x = -1f;
			}else {
				localScale.x = 1f;
			}
			
			if(tileData.FlipVertically)
			{
				localScale.y = -1f;
			
			}else {
			
				localScale.y = 1f;
			}
			
			go.transform.localScale = localScale;
			
			
			
			SpriteRenderer renderer = go.AddComponent(typeof(SpriteRenderer)) as SpriteRenderer;
			renderer.sprite = tileData.Sprite;
			
			
			renderer.sortingLayerName = sortingLayerName;
			
			renderer.sortingOrder = tileData.OrderInLayer;
			
			// Only alpha is replaced, and the RGB of the renderer's current colour is kept. For
			// example, alpha 0.5 gives a half-transparent tile.
			Color ftmpCol = renderer.color;
			renderer.color = new Color(ftmpCol.r,ftmpCol.g,ftmpCol.b,alpha);
			
			return go;
		}
		
		/// <summary>
		/// Creates an empty layer whose Tiles array has one slot per cell, for example 81 slots for
		/// a 9x9 map, and places it under the tile map at the map's position.
		/// </summary>
		public static TileLayer CreateLayer(TileMap tileMap)
		{
			GameObject go = new GameObject("Tile Layer");
			TileLayer layer = go.AddComponent(typeof(TileLayer)) as TileLayer;
			layer.Tiles = new Tile[(int)(tileMap.MapSize.x * tileMap.MapSize.y)];
			layer.transform.parent = tileMap.transform;
			
			go.transform.position = tileMap.transform.position;
			
			return layer;
		}
		
		/// <summary>
		/// Looks for a move and returns the pair in tile1 and tile2. It first tries a swap that
		/// makes a three-match, scanning from a random start. When bShuffle is true and no such
		/// swap exists, it next tries a PropType_5 next to a base element, then any movable prop
		/// next to another movable prop. It returns false when nothing is found.
		/// </summary>
		public static bool isMatch3Enable(out Tile tile1, out Tile tile2,bool bShuffle)
		{
			
			tile1 = null;
			tile2 = null;
			bool bHasMatch =false;
			
			TileLayer Layer = SodaUtil.getLayerByName("elem");
			
			int nMaxIndex = (int)(m_tileMapInstance.MapSize.x * m_tileMapInstance.MapSize.y - 1.0f);
			// On a 9x9 map nMaxIndex is 80, so the start is 1..39. The forward pass then covers up
			// to 80 and the backward pass covers down to 0, so every cell is tried once.
			int nStartIndex = Random.Range(1,nMaxIndex/2);
			for(int i=nStartIndex;i<=nMaxIndex;i++)
			{
				
				Tile tile0 = Layer.Tiles[i];
				if(tile0 == null) continue;
				if(tile0.canDrop() == false)
				{
					continue;
				}
				
				
				bHasMatch = match3Enable(ref tile0,out tile1,out tile2);
				if(bHasMatch == true) return true; 
				
				
				
			}
			
			for(int i=nStartIndex-1;i>=0;i--)
			{
				
				Tile tile0 = Layer.Tiles[i];
				if(tile0 == null) continue;
				if(tile0.canDrop() == false)
				{
					continue;
				}
				
				
				bHasMatch = match3Enable(ref tile0,out tile1,out tile2);
				if(bHasMatch == true) return true; 
				
				
				
			}
			
			
			// With bShuffle false, only swaps that make a three-match count as moves.
			if(bShuffle == false) return false;
			
			List<Tile> p5Lst = new List<Tile>();
			List<Tile> propLst = new List<Tile>();
			for(int i=0;i<=nMaxIndex;i++)
			{
				Tile tmpTile = Layer.Tiles[i];
				if(tmpTile == null)
				{
					continue;
				}
				
				if(tmpTile.isCanMoveProp() == false)
				{
					continue;
				}
				
				propLst.Add(tmpTile);
				
				
				if(tmpTile.m_enumPropType == enumPROPTYPE.PropType_5)
				{
					p5Lst.Add(tmpTile);
				}
				
				
			}
			
			
			
			foreach(Tile p5Tile in p5Lst)
			{
				int p5Row = p5Tile.m_nRow;
				int p5Col = p5Tile.m_nCol;
				
				// l,r,t,b
				int[] p5NeigArr = new int[]{-1,-1,-1,-1};
				
				// left
				if(p5Col > 0)
				{
					p5NeigArr[0] = (int)(m_tileMapInstance.MapSize.x*p5Row + p5Col - 1);
				}
				
				// right
				if(p5Col < (int)m_tileMapInstance.MapSize.x -1 )
				{
					p5NeigArr[1] = (int)(m_tileMapInstance.MapSize.x*p5Row + p5Col + 1);
				}
				
				// bottom
				if(p5Row > 0)
				{
					p5NeigArr[2] = (int)(m_tileMapInstance.MapSize.x*(p5Row-1) + p5Col );
				}
				
				// top
				if(p5Row < (int)m_tileMapInstance.MapSize.y - 1 )
				{
					p5NeigArr[3] = (int)(m_tileMapInstance.MapSize.x*(p5Row+1) + p5Col );
				}
				
				for(int j=0;j<4;j++)
				{
					if(p5NeigArr[j] == -1) continue;
					
					// For PropType_5 neighbours, the neighbour is checked only through isBaseElem
					// by key, and the tile at that key is returned as tile2.
					bool baseElem = TileMap.GetInstance().isBaseElem(p5NeigArr[j]);
					if(baseElem == true)
					{
						tile1 = p5Tile;
						tile2 = Layer.Tiles[p5NeigArr[j]];
						return true;
					}
					
				}
				
				
			}
			
			
			
			
			foreach(Tile propTile in propLst)
			{
				int propRow = propTile.m_nRow;
				int propCol = propTile.m_nCol;
				
				// l,r,t,b
				int[] propNeigArr = new int[]{-1,-1,-1,-1};
				
				// left
				if(propCol > 0)
				{
					propNeigArr[0] = (int)(m_tileMapInstance.MapSize.x*propRow + propCol - 1);
				}
				
				// right
				if(propCol < (int)m_tileMapInstance.MapSize.x -1 )
				{
					propNeigArr[1] = (int)(m_tileMapInstance.MapSize.x*propRow + propCol + 1);
				}
				
				// bottom
				if(propRow > 0)
				{
					propNeigArr[2] = (int)(m_tileMapInstance.MapSize.x*(propRow-1) + propCol );
				}
				
				// top
				if(propRow < (int)m_tileMapInstance.MapSize.y - 1 )
				{
					propNeigArr[3] = (int)(m_tileMapInstance.MapSize.x*(propRow+1) + propCol );
				}
				
				for(int j=0;j<4;j++)
				{
					if(propNeigArr[j] == -1) continue;
					
					Tile tmpTile = Layer.Tiles[propNeigArr[j]];
										
					if(tmpTile == null) continue;
					
					bool bCanMoveProp = tmpTile.isCanMoveProp();
					if(bCanMoveProp == true)
					{
						tile1 = propTile;
						tile2 = tmpTile;
						return true;
					}
					
				}
				
			}
			
			
			
			return false;
		}
		
		
		
		

		
		
		/// <summary>
		/// For each droppable neighbour of tile0, the two tiles are swapped in memory, and the
		/// horizontal and vertical chains through tile0 are measured before the swap is undone. A
		/// chain of 3 or more returns the pair. Every swap is reversed before the method returns,
		/// so the board is unchanged afterwards.
		/// </summary>
		public static bool match3Enable(ref Tile tile0,out Tile tile1,out Tile tile2)
		{
			tile1 = null;
			tile2 = null;
			
			if(tile0 == null)
			{
				return false;
			}
			
			if(tile0.canDrop() == false)
			{
				return false;
			}
				
			int nRow = tile0.m_nRow;
			int nCol = tile0.m_nCol;
			
			Tile[] arr = new Tile[4];
			TileLayer Layer = SodaUtil.getLayerByName("elem");
			
			if(nCol > 0)
			{
				int key = (int)(m_tileMapInstance.MapSize.x*nRow + nCol - 1);
				arr[0] = Layer.Tiles[key];
			}
			
			if(nCol < (int)m_tileMapInstance.MapSize.x -1 )
			{
				int key = (int)(m_tileMapInstance.MapSize.x*nRow + nCol + 1);
				arr[1] = Layer.Tiles[key];
			}
			
			if(nRow > 0)
			{
				int key = (int)(m_tileMapInstance.MapSize.x*(nRow-1) + nCol );
				arr[2] = Layer.Tiles[key];
			}
			
			if(nRow < (int)m_tileMapInstance.MapSize.y - 1 )
			{
				int key = (int)(m_tileMapInstance.MapSize.x*(nRow+1) + nCol );
				arr[3] = Layer.Tiles[key];
			}
			
			for(int i=0;i<4;i++)
			{
				Tile tmpTile = arr[i];
				if(tmpTile == null)
				{
					continue;
				}

				if(tmpTile.canDrop() == false)
				{
					continue;
				}
		
				
			
				swapTileInMemory(ref tile0, ref tmpTile);
				List<Tile> chainH = new List<Tile>();
				int numInHor = getHorizontalChain(tile0,chainH);
				
				List<Tile> chainV = new List<Tile>();
				int numInVer = getVerticalChain(tile0,chainV);
				
				// The swap is undone before the result is checked, so tile1 and tile2 are recorded
				// with the board already restored.
				swapTileInMemory(ref tile0, ref tmpTile);
				
				if(numInHor >= 3 || numInVer >= 3)
				{
					tile1 = tile0;
					tile2 = tmpTile;
					
					return  true;
				}
								
				
			}
			

			
			return false;
		}
		
		
		/// <summary>
		/// Returns true when the tile already forms a chain of 3 or more in its row or its column.
		/// </summary>
		public static bool checkSelfMatch(Tile tile)
		{
			if(tile == null) return false;
			
			List<Tile> chainH = new List<Tile>();
			int numInHor = getHorizontalChain(tile,chainH);
			
			List<Tile> chainV = new List<Tile>();
			int numInVer = getVerticalChain(tile,chainV);
			
			bool bHasMatch = (numInHor >= 3) || (numInVer >= 3);
				
			if(bHasMatch == true)
			{
				return true;
			}
			
			return false;
		}
		
	}
}
