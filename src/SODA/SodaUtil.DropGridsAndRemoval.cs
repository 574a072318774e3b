/*
 * Decides how elements fall through a tile map and which tiles get flagged for removal, using
 * static helpers that read layers by name from the shared m_tileMapInstance. Every cell is
 * addressed by the key row * MapSize.x + col, and each fall path is an ordered list of cells in
 * m_dictTilesDir under the cell's dir tag; soda cells walk that list the other way. getDirIndex,
 * getPreDirKey and getNextDirKey move along a list, getGridDropDir turns one step into a
 * direction, and the blank, drop and death-corner checks build on those. UpdateWheelElem rotates
 * four-cell wheels with chained tweens, CheckBearFlag marks uncovered bears, and
 * markTileNeedRemove spreads a removal to ice, net covers and neighbouring obstacles.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SODA
{
	public partial class SodaUtil {

		//grid is empty
		public static bool isBlankGrid(int row, int col)
		{
			// Returns true when the cell cannot take a falling element: a "meta" cell, a "meta2"
			// cell whose feeding neighbour holds a blocking layer tile, or a cell holding a coc,
			// elemBear or cookie tile. An ordinary empty or element cell with none of these
			// returns false. Example: width 9, row 2, col 3 gives key 21.
			int key = (int)m_tileMapInstance.MapSize.x * row + col;
			//traverse meta layer
			TileLayer tlMeta = getLayerByName("meta");
			TileLayer tlCoc = getLayerByName("coc");
			TileLayer tlCookie = getLayerByName("cookie");
			TileLayer tlNet = getLayerByName("net");
			TileLayer tlNetTerrain = getLayerByName("netTerrain");
			TileLayer tlTrans = getLayerByName("trans");
			TileLayer tlBear = getLayerByName("elemBear");
			
			if(tlMeta != null) {
				Tile tileMeta = tlMeta.Tiles[key];
				if(tileMeta != null) {
					//大Meta
					if(tileMeta.m_strTag == "meta") {
						return true;
					}
					
					if(tileMeta.m_strTag == "meta2") {
						// The direction picks the neighbour to inspect: TB uses row + 1, BT row -
						// 1, LR col - 1, RL col + 1, each on the opposite side from the cell's
						// next cell on its path; DropDir_NULL leaves -1, so the bounds test below
						// fails.
						enumDropDir enumDropDir = getGridDropDir(row, col);
						
						int nCanDropRow = -1;
						int nCanDropCol = -1;
						switch(enumDropDir) {
						case enumDropDir.DropDir_TB: {
							
							nCanDropRow = row + 1;
							nCanDropCol = col;
						}
							break;
						case enumDropDir.DropDir_BT: {
							nCanDropRow = row - 1;
							nCanDropCol = col;
						}
							break;
						case enumDropDir.DropDir_LR: {
							nCanDropRow = row;
							nCanDropCol = col - 1;
						}
							break;
						case enumDropDir.DropDir_RL: {
							nCanDropRow = row;
							nCanDropCol = col + 1;
						}
							break;
						default:
							break;
						}
						
						// A neighbour off the map is skipped, so a border meta2 cell can only
						// count as blank through the same-cell checks below.
						if(nCanDropRow >= 0 && nCanDropRow < m_tileMapInstance.MapSize.y &&
						   nCanDropCol >= 0 && nCanDropCol < m_tileMapInstance.MapSize.x) {
							
							int nCanDropKey = (int)m_tileMapInstance.MapSize.x * nCanDropRow + nCanDropCol;
							if(tlCoc.Tiles[nCanDropKey] != null) {
								return true;
							}
							
							if(tlCookie.Tiles[nCanDropKey] != null) {
								return true;
							}
							
							if(tlNet.Tiles[nCanDropKey] != null) {
								return true;
							}
							
							if(tlNetTerrain.Tiles[nCanDropKey] != null) {
								return true;
							}
							
							if(tlTrans.Tiles[nCanDropKey] != null) {
								return true;
							}
							
							if(tlBear.Tiles[nCanDropKey] != null) {
								return true;
							}
						}
					}
				}
			}
			
			// These same-cell checks run for every cell, including meta2 cells whose neighbour was
			// clear.
			if(tlCoc != null) {
				Tile tileCoc = tlCoc.Tiles[key];
				if(tileCoc != null) {
					return true;
				}
			}

			if(tlBear != null) {
				Tile tileBear = tlBear.Tiles[key];
				if(tileBear != null) {
					return true;
				}
			}
			
			if(tlCookie != null) {
				Tile tileCookie = tlCookie.Tiles[key];
				if(tileCookie != null) {
					return true;
				}
			}
			
			return false;
		}
		
		//grid is element for match 3
		public static bool isCanDropGrid(int row, int col) {
			// A cell is droppable when it is not blank and either holds an elem tile whose
			// canDrop() allows it, or holds no elem tile and no coc, cookie or trans tile, so an
			// empty playable cell counts as droppable.
			bool bRet = isBlankGrid(row, col);
			if(bRet) {
				return false;
			}
			
			TileLayer tlElem = getLayerByName("elem");
			if(tlElem == null) {
				return false;
			}
			
			int key = (int)m_tileMapInstance.MapSize.x * row + col;
			Tile tile = tlElem.Tiles[key];
			if(tile != null) {
				// An element tile decides on its own; the obstacle layers below are only consulted
				// for cells without one.
				return tile.canDrop();
			}
			
			TileLayer tlCoc = getLayerByName("coc");
			if(tlCoc != null) {
				Tile tileCoc = tlCoc.Tiles[key];
				if(tileCoc != null) {
					return false;
				}
			}
			
			TileLayer tlCookie = getLayerByName("cookie");
			if(tlCookie != null) {
				Tile tileCookie = tlCookie.Tiles[key];
				if(tileCookie != null) {
					return false;
				}
			}
			
			// trans is the one obstacle here that isBlankGrid does not test on the cell itself.
			TileLayer tlTrans = getLayerByName("trans");
			if(tlTrans != null) {
				Tile tileTrans = tlTrans.Tiles[key];
				if(tileTrans != null) {
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns true when walking back along the fall path meets a non-droppable cell before any
		/// element that can drop, so nothing can refill this cell. Normal cells walk toward index
		/// 0, soda cells toward the end of the list. Example: path [A, B, C] and cell C: if B holds
		/// a droppable element the result is false; if B is blocked it is true; if B is empty the
		/// walk moves on to A.
		/// </summary>
		public static bool isNoDrop(int nRow, int nCol) {
			TileLayer tlElem = getLayerByName("elem");
			
			//meta type(dir)
			string dirTag = getDirTagByGrid(nRow, nCol);
			
			//find pre grid direction in the dir layer, only one pre
			int dirIndex = getDirIndex(nRow, nCol);
			
			List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[dirTag];
			// A soda tile on this cell reverses the walk through the list.
			bool bIsSodaFlag = false;
			TileLayer tlSoda = getLayerByName("soda");
			if(tlSoda != null) {
				int key = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
				Tile tileSoda = tlSoda.Tiles[key];
				if(tileSoda != null) {
					bIsSodaFlag = true;
				}
			}
			
			if(!bIsSodaFlag) {
				for(int i = dirIndex - 1; i >= 0; i--) {
					Tile t = tiles[i];
					int preRow = t.m_nRow;
					int preCol = t.m_nCol;
					
					int nPreKey = (int)(m_tileMapInstance.MapSize.x * preRow + preCol);
					
					Tile tilePre = tlElem.Tiles[nPreKey];
					if(tilePre != null && tilePre.canDrop()) {
						return false;
					}
					
					// Reaching the list head while it is droppable means the cell is not stuck;
					// the head is looked up by its row and this cell's column.
					if(i == 0 && isCanDropGrid(preRow, nCol)) {
						return false;
					}
					
					// An empty but blocked upstream cell cuts the path; an empty droppable one
					// lets the walk continue further back.
					if(!isCanDropGrid(preRow, preCol)) {
						return true;
					}
				}
			}
			else {
				for(int i = dirIndex + 1; i < tiles.Count; i++) {
					Tile t = tiles[i];
					int nextRow = t.m_nRow;
					int nextCol = t.m_nCol;
					
					int nNextKey = (int)(m_tileMapInstance.MapSize.x * nextRow + nextCol);
					
					Tile tileNext = tlElem.Tiles[nNextKey];
					if(tileNext != null && tileNext.canDrop()) {
						return false;
					}
					
					if(i == 0 && isCanDropGrid(nextRow, nCol)) {
						return false;
					}
					
					if(!isCanDropGrid(nextRow, nextCol)) {
						return true;
					}
				}
			}
			
			
			// Walking off the end of the list without a decision counts as refillable.
			return false;
		}

		//utility func, if the pre meta represent is death corner
		public static bool isDeathCorner_Dir(int nRow, int nCol) {

			// Every negative code from getPreDirKey (-1 off any path, -2 path end, -3 and -4 soda
			// boundaries) is treated as a dead end. Otherwise the key splits back into row and
			// column: with width 9, key 20 gives row 2, col 2.
			int preDirKey = getPreDirKey(nRow, nCol);

			if(preDirKey < 0) {
				return true;
			}
			
			int nPreRow = preDirKey / (int)m_tileMapInstance.MapSize.x;
			int nPreCol = preDirKey % (int)m_tileMapInstance.MapSize.x;

			return isDeathCorner(nPreRow, nPreCol);
		}

		//utility func, if the grid is death corner
		public static bool isDeathCorner(int nRow, int nCol) {

			//limit the grid index
			if(nCol < 0 ||
			    nCol >= m_tileMapInstance.MapSize.x ||
			    nRow < 0 ||
			    nRow >= m_tileMapInstance.MapSize.y) {
				// Off-map cells count as dead, which ends the recursion at the border.
				return true;
			}

			//match 3 layer
			TileLayer tlElem = getLayerByName("elem");

			//meta type(dir)
			string dirTag = getDirTagByGrid(nRow, nCol);

			//find this grid index in the dir layer
			int dirIndex = getDirIndex(nRow, nCol);

			// A droppable cell at the head of its path is never a death corner and a blocked cell
			// always is; any other droppable cell is one only when all three cells on its feeding
			// side are.
			if(dirIndex == 0 && isCanDropGrid(nRow, nCol)) {
				//meta's index == 0 , if meta is can drop, not death corner
				return false;			
			}

			//can not drop, death corner
			if(!isCanDropGrid(nRow, nCol)) {
				return true;
			}

			//can drop, recurrence the pre meta type
			enumDropDir enumDropDir = getGridDropDir(nRow, nCol);
			
			
			// Each case recurses into the straight neighbour and both diagonals one step toward
			// the side opposite the cell's next cell, so one live straight or diagonal feeder
			// keeps the cell alive. Example: TB at (4, 4) checks (5, 4), (5, 5) and (5, 3), and &&
			// stops at the first live one.
			switch(enumDropDir) {
			case enumDropDir.DropDir_TB: {
				
				return isDeathCorner(nRow + 1, nCol) && isDeathCorner(nRow + 1, nCol + 1) && isDeathCorner(nRow + 1, nCol - 1);
			}
			case enumDropDir.DropDir_BT: {
				return isDeathCorner(nRow - 1, nCol) && isDeathCorner(nRow - 1, nCol + 1) && isDeathCorner(nRow - 1, nCol - 1);
			}
			case enumDropDir.DropDir_LR: {
				return isDeathCorner(nRow, nCol - 1) && isDeathCorner(nRow - 1, nCol - 1) && isDeathCorner(nRow + 1, nCol - 1);
			}
			case enumDropDir.DropDir_RL: {
				return isDeathCorner(nRow, nCol + 1) && isDeathCorner(nRow - 1, nCol + 1) && isDeathCorner(nRow + 1, nCol + 1);
			}
			default:
				break;
			}
			
			// DropDir_NULL, for a cell whose direction cannot be found, is treated as dead.
			return true;
		}

		//check the accross occupied other accross
		public static bool checkAcrossOccupied(Across b) {
		
			// Scans the registered crossings in order: meeting an entry equal to b first returns
			// false, as b is already registered; an earlier entry with the same end grid but
			// another start grid means that end is taken, so true.
			for(int j = 0; j < m_tileMapInstance.m_acrossVector.Count; j++ ) {
				Across a = m_tileMapInstance.m_acrossVector[j];
				if(a == b) {
					return false;
				}
				
				//目的地同样但是起点不同,则目的地被占
				if(a.endGrid == b.endGrid &&
				   a.startGrid != b.startGrid) {
					return true;
				}
			}
			
			// Reaching the end registers b, so a call both tests and records the crossing; a
			// second call for the same b then returns false.
			m_tileMapInstance.m_acrossVector.Add(b);
			return false;
		}

		//meta dir layer element index
		public static int getDirIndex(int nRow, int nCol) {
			// Linear search of the cell's path list for its own row and column; -1 when the tag
			// has no list or the cell is not in it.
			string dirTag = getDirTagByGrid(nRow, nCol);
			
			if(m_tileMapInstance.m_dictTilesDir.ContainsKey(dirTag)) {
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[dirTag];
				for(int i = 0; i < tiles.Count; i++) {
					int r = tiles[i].m_nRow;
					int c = tiles[i].m_nCol;
					if(r == nRow && c == nCol) {
						return i;
					}
				}	
			}	
			
			return -1;
		}

		//meta pre meta index
		public static int getPreDirKey(int nRow, int nCol) {
			
			//meta type(dir)
			string dirTag = getDirTagByGrid(nRow, nCol);
			
			//find this grid index in the dir layer
			int dirIndex = getDirIndex(nRow, nCol);
			
			// A cell off every path has no predecessor.
			if(dirIndex == -1) {
				return -1;
			}

			bool bIsSodaFlag = false;
			TileLayer tlSoda = getLayerByName("soda");
			if(tlSoda != null) {
				int key = (int)(nRow * m_tileMapInstance.MapSize.x + nCol);
				Tile tileSoda = tlSoda.Tiles[key];
				if(tileSoda != null) {
					bIsSodaFlag = true;
				}
			}

			// The predecessor of a normal cell is the entry at dirIndex - 1, and of a soda cell
			// the entry at dirIndex + 1. Negative codes mark stops: -2 at the path's end, -3 when
			// a soda cell's neighbour is not soda, -4 when a normal cell's predecessor is soda.
			List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[dirTag];
			Tile tile = null;

			if(bIsSodaFlag) {
				// For soda the end is the last index, since the walk runs up through the list.
				if(dirIndex == tiles.Count - 1) {
					return -2;			
				}
				tile = tiles[dirIndex + 1];

				int key = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol);
				Tile tileSoda = tlSoda.Tiles[key];
				if(tileSoda == null) {
					return -3;
				}
			}
			else {
				//if last meta, return -2
				if(dirIndex == 0) {
					return -2;			
				}
				
				//get pre element
				tile = tiles[dirIndex - 1];
				
				// tlSoda may be null in this branch, unlike the soda branch where the flag proves
				// it exists.
				if(tlSoda != null) {
					int key = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol);
					Tile tileSoda = tlSoda.Tiles[key];
					if(tileSoda != null) {
						return -4;
					}
				}
			}
			
			// meta2 cells are stepped over: the search restarts from the meta2 cell and returns
			// whatever lies beyond it, negative codes included.
			bool bMeta2 = isMeta2Grid(tile.m_nRow, tile.m_nCol);
			if(bMeta2) {
				return getPreDirKey(tile.m_nRow, tile.m_nCol);
			}

			//if pre meta, return index is y * x length
			int ret = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol);
			return ret;
		}
		
		//meta next meta index
		public static int getNextDirKey(int nRow, int nCol) {
			
			//meta type(dir)
			string dirTag = getDirTagByGrid(nRow, nCol);
			
			//find this grid index in the dir layer
			int dirIndex = getDirIndex(nRow, nCol);
			
			if(dirIndex == -1) {
				return -1;
			}
			
			bool bIsSodaFlag = false;
			TileLayer tlSoda = getLayerByName("soda");
			if(tlSoda != null) {
				int key = (int)(nRow * m_tileMapInstance.MapSize.x + nCol);
				Tile tileSoda = tlSoda.Tiles[key];
				if(tileSoda != null) {
					bIsSodaFlag = true;
				}
			}
			
			// Mirror of getPreDirKey: normal cells step to dirIndex + 1 and soda cells to dirIndex
			// - 1, with the same -1, -2, -3 and -4 codes and the same meta2 skipping.
			List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[dirTag];
			Tile tile = null;
			
			if(bIsSodaFlag) {
				//if last meta, return -2
				if(dirIndex == 0) {
					return -2;			
				}
				
				//get pre element
				tile = tiles[dirIndex - 1];

				int key = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol);
				Tile tileSoda = tlSoda.Tiles[key];
				if(tileSoda == null) {
					return -3;
				}
			}
			else {
				if(dirIndex == tiles.Count - 1) {
					return -2;			
				}

				tile = tiles[dirIndex + 1];

				if(tlSoda != null) {
					int key = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol);
					Tile tileSoda = tlSoda.Tiles[key];
					if(tileSoda != null) {
						return -4;
					}
				}
			}

			bool bMeta2 = isMeta2Grid(tile.m_nRow, tile.m_nCol);
			if(bMeta2) {
				return getNextDirKey(tile.m_nRow, tile.m_nCol);
			}
			
			//if pre meta, return index is y * x length
			int ret = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol);
			return ret;
		}
		
		/// <summary>
		/// Gets the grid drop dir.
		/// </summary>
		/// <returns>The grid drop dir.</returns>
		/// <param name="nRow">N row.</param>
		/// <param name="nCol">N col.</param>
		public static enumDropDir getGridDropDir(int nRow, int nCol) {
			int nextDirKey = getNextDirKey(nRow, nCol);
			
			// -1, -3 and -4 give no direction; only -2, the path end, is recovered below.
			if(nextDirKey < 0 && nextDirKey != -2) {
				return enumDropDir.DropDir_NULL;
			}
			
			// -2 marks the end of the list. The direction is borrowed from the entry before it:
			// the lower index, or for a soda cell at index 0 the higher one. A one-cell list has
			// no direction.
			if(nextDirKey == -2) {
				
				string dirTag = getDirTagByGrid(nRow,nCol);
				int nIndex = getDirIndex(nRow,nCol);
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[dirTag];
				if(tiles.Count == 1) {
					return enumDropDir.DropDir_NULL;
				}
				Tile preTile = tiles[nIndex == 0 ? 1 : nIndex - 1];
				return getGridDropDir(preTile.m_nRow, preTile.m_nCol);
			}
			
			
			// Example: width 9, key 31 is row 3, col 4. From (4, 4) the next cell shares the
			// column and has a lower row, so TB; from (3, 5) the next column is lower, so RL.
			int nRowNext = nextDirKey / (int)m_tileMapInstance.MapSize.x;
			int nColNext = nextDirKey % (int)m_tileMapInstance.MapSize.x;
			
			// Only the column decides between vertical and horizontal, so a diagonal step is
			// reported as RL or LR.
			if(nCol == nColNext) {
				
				if(nRowNext < nRow) {
					
					return enumDropDir.DropDir_TB;
				}
				else {
					
					return enumDropDir.DropDir_BT;
				}
			}
			else if(nColNext < nCol) {
				
				return enumDropDir.DropDir_RL;
			}
			else {
				
				return enumDropDir.DropDir_LR;
			}
		}
		
		/// <summary>
		/// Gets the dir tag by grid.
		/// </summary>
		/// <returns>The dir tag by grid.</returns>
		/// <param name="nRow">N row.</param>
		/// <param name="nCol">N col.</param>
		public static string getDirTagByGrid(int nRow, int nCol) {
			// Returns string.Empty when there is no dir layer or no dir tile at the cell.
			TileLayer tl = getLayerByName("dir");
			if(tl == null) {
				return string.Empty;
			}
			
			int key = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
			Tile tile = tl.Tiles[key];
			if(tile == null) {
				
				return string.Empty;
			}
			
			string ret = tile.m_dirTag;
			
			return ret;
		}
		
		
		/// <summary>
		/// Updates the wheel element.
		/// </summary>
		public static void UpdateWheelElem() {

			// Rotates each wheel's four elements one step: slot indices 0 to 3 are top-left,
			// bottom-left, top-right and bottom-right, and contents move TL to BL to BR to TR to
			// TL. The layer is updated at once; the visible move is a tween chain finished by
			// setMoveElem. The rotate sound plays at most once per call, for the first wheel.
			bool bSoundFlag = false;
			
			TileLayer tlWheel = getLayerByName("wheel");
			if(tlWheel == null) {
				return;
			}
			
			TileLayer tlElem = getLayerByName("elem");
			
			//movement
			foreach(WHEEL wheel in m_tileMapInstance.m_wheels) {

				if(!bSoundFlag) {
					AudioManager.instance.PlayRotateWheelSound();
					bSoundFlag = true;
				}

				//anticlockwise
				Grid gd0 = wheel.useGrids[0];
				Grid gd1 = wheel.useGrids[1];
				Grid gd2 = wheel.useGrids[2];
				Grid gd3 = wheel.useGrids[3];
				
				// useGrids[2] is the top-right and [3] the bottom-right slot, so keyBR and keyTR
				// read them crosswise.
				int keyTL = (int)(m_tileMapInstance.MapSize.x * gd0.nRow + gd0.nCol);
				int keyBL = (int)(m_tileMapInstance.MapSize.x * gd1.nRow + gd1.nCol);
				int keyBR = (int)(m_tileMapInstance.MapSize.x * gd3.nRow + gd3.nCol);
				int keyTR = (int)(m_tileMapInstance.MapSize.x * gd2.nRow + gd2.nCol);
				
				Tile tileTL = tlElem.Tiles[keyTL];
				Tile tileBL = tlElem.Tiles[keyBL];
				Tile tileBR = tlElem.Tiles[keyBR];
				Tile tileTR = tlElem.Tiles[keyTR];
				
				// The wheel tile is stored at the top-left cell's key.
				Tile wheelTile = tlWheel.Tiles[keyTL];
				wheelTile.playWheelRotateEffect();
				
				Vector3 posTL = GetGridIndexPosInWorldSpace(new Vector2(gd0.nCol, gd0.nRow));
				Vector3 posBL = GetGridIndexPosInWorldSpace(new Vector2(gd1.nCol, gd1.nRow));
				Vector3 posBR = GetGridIndexPosInWorldSpace(new Vector2(gd3.nCol, gd3.nRow));
				Vector3 posTR = GetGridIndexPosInWorldSpace(new Vector2(gd2.nCol, gd2.nRow));
				
				// Dir tags belong to the slot, not the element, so each slot's tag is saved here
				// and handed to whichever tile arrives; each element is also marked unstable.
				string dirTagTL = string.Empty;
				if(tileTL != null) {
					dirTagTL = tileTL.m_dirTag;
					tileTL.m_bStableFlag = false;
				}
				
				string dirTagBL = string.Empty;
				if(tileBL != null) {
					dirTagBL = tileBL.m_dirTag;
					tileBL.m_bStableFlag = false;
				}
				
				string dirTagBR = string.Empty;
				if(tileBR != null) {
					dirTagBR = tileBR.m_dirTag;
					tileBR.m_bStableFlag = false;
				}
				
				string dirTagTR = string.Empty;
				if(tileTR != null) {
					dirTagTR = tileTR.m_dirTag;
					tileTR.m_bStableFlag = false;
				}
				
				//move right-bottom tile to right-top
				TILEPOINT tileBD1 = new TILEPOINT();
				TILEPOINT tileBD0 = new TILEPOINT();
				TILEPOINT tileBD2 = new TILEPOINT();
				TILEPOINT tileBD3 = new TILEPOINT();
				
				// BD points are the four slot centres, where the elements finally rest.
				tileBD1.pos = new Vector3(posTL.x, posTL.y, posTL.z);
				tileBD0.pos = new Vector3(posBL.x, posBL.y, posBL.z);
				tileBD2.pos = new Vector3(posBR.x, posBR.y, posBR.z);
				tileBD3.pos = new Vector3(posTR.x, posTR.y, posTR.z);
				
				float fEdgeLen = 0.15f;
				
				TILEPOINT tileDD1 = new TILEPOINT();
				TILEPOINT tileDD0 = new TILEPOINT();
				TILEPOINT tileDD2 = new TILEPOINT();
				TILEPOINT tileDD3 = new TILEPOINT();
				
				// DD points push a slot's corner outward by fEdgeLen and are where each arc
				// starts: tileDD1 sits off the top-right, where the element bound for top-left
				// begins.
				tileDD1.pos = new Vector3(posTR.x + fEdgeLen, posTR.y + fEdgeLen, posTR.z);
				tileDD0.pos = new Vector3(posTL.x - fEdgeLen, posTL.y + fEdgeLen, posTL.z);
				tileDD2.pos = new Vector3(posBL.x - fEdgeLen, posBL.y - fEdgeLen, posBL.z);
				tileDD3.pos = new Vector3(posBR.x + fEdgeLen, posBR.y - fEdgeLen, posBR.z);
				
				TILEPOINT tttileBD1 = new TILEPOINT();
				TILEPOINT tttileBD0 = new TILEPOINT();
				TILEPOINT tttileBD2 = new TILEPOINT();
				TILEPOINT tttileBD3 = new TILEPOINT();
				
				// These points are the outward corners of the destination slots, where each arc
				// ends: tttileBD1 beside top-left, and so on.
				tttileBD1.pos = new Vector3(posTL.x - fEdgeLen, posTL.y + fEdgeLen, posTL.z);
				tttileBD0.pos = new Vector3(posBL.x - fEdgeLen, posBL.y - fEdgeLen, posBL.z);
				tttileBD2.pos = new Vector3(posBR.x + fEdgeLen, posBR.y - fEdgeLen, posBR.z);
				tttileBD3.pos = new Vector3(posTR.x + fEdgeLen, posTR.y + fEdgeLen, posTR.z);
				
				Tile tileOldBL = tileBL;
				Tile tileOldBR = tileBR;
				Tile tileOldTR = tileTR;
				
				// Rotates the references: old TL goes to BL, BL to BR, BR to TR and TR to TL; an
				// empty slot rotates too, leaving a gap.
				tileBL = tileTL;
				tileBR = tileOldBL;
				tileTR = tileOldBR;
				
				tileTL = tileOldTR;
				
				if(tileTL != null) {
					tileTL.m_nRow = gd0.nRow;
					tileTL.m_nCol = gd0.nCol;
					tileTL.gameObject.name = "Tile_" + gd0.nCol + "_" + gd0.nRow;
					tileTL.m_dirTag = dirTagTL;
					// Each tile starts from the slot it came from, so the new top-left element is
					// placed at posTR before animating.
					tileTL.gameObject.transform.position = new Vector3(posTR.x, posTR.y, posTR.z);
				}
				
				if(tileBL != null) {
					tileBL.m_nRow = gd1.nRow;
					tileBL.m_nCol = gd1.nCol;
					tileBL.gameObject.name = "Tile_" + gd1.nCol + "_" + gd1.nRow;
					tileBL.m_dirTag = dirTagBL;
					tileBL.gameObject.transform.position = new Vector3(posTL.x, posTL.y, posTL.z);
				}
				
				if(tileBR != null) {
					tileBR.m_nRow = gd3.nRow;
					tileBR.m_nCol = gd3.nCol;
					tileBR.gameObject.name = "Tile_" + gd3.nCol + "_" + gd3.nRow;
					tileBR.m_dirTag = dirTagBR;
					tileBR.gameObject.transform.position = new Vector3(posBL.x, posBL.y, posBL.z);
				}
				
				if(tileTR != null) {
					tileTR.m_nRow = gd2.nRow;
					tileTR.m_nCol = gd2.nCol;
					tileTR.gameObject.name = "Tile_" + gd2.nCol + "_" + gd2.nRow;
					tileTR.m_dirTag = dirTagTR;
					tileTR.gameObject.transform.position = new Vector3(posBR.x, posBR.y, posBR.z);
				}
				
				// Writes the rotated tiles back so the elem layer matches the new positions before
				// any animation ends.
				tlElem.Tiles[keyTL] = tileTL;
				tlElem.Tiles[keyBL] = tileBL;
				tlElem.Tiles[keyBR] = tileBR;
				tlElem.Tiles[keyTR] = tileTR;
				
				//move wheel tile to edge, and then move to final position
				float fTime = 0.15f;
				float fScale = 1.08f;
				
				if(tileTL != null) {
					// First leg: slide to the source slot's outer corner while scaling to 1.08
					// over 0.15 s; the scale tween's completion starts the arc in setMoveElem with
					// tile, final slot, arc end and arc start.
					LeanTween.move(tileTL.gameObject, tileDD1.pos, fTime);
					
					object[] obj = new object[4] {tileTL, tileBD1, tttileBD1, tileDD1};
					LTDescr a = LeanTween.scale(tileTL.gameObject, new Vector3(fScale, fScale, 1.0f), fTime);
					a.setOnComplete(SodaUtil.setMoveElem);
					a.setOnCompleteParam(obj);
				}
				
				if(tileBL != null) {
					LeanTween.move(tileBL.gameObject, tileDD0.pos, fTime);
					object[] obj = new object[4] {tileBL, tileBD0, tttileBD0, tileDD0};
					LTDescr a = LeanTween.scale(tileBL.gameObject, new Vector3(fScale, fScale, 1.0f), fTime);
					a.setOnComplete(SodaUtil.setMoveElem);
					a.setOnCompleteParam(obj);
				}
				
				if(tileBR != null) {
					LeanTween.move(tileBR.gameObject, tileDD2.pos, fTime);
					object[] obj = new object[4] {tileBR, tileBD2, tttileBD2, tileDD2};
					LTDescr a = LeanTween.scale(tileBR.gameObject, new Vector3(fScale, fScale, 1.0f), fTime);
					a.setOnComplete(SodaUtil.setMoveElem);
					a.setOnCompleteParam(obj);
				}
				
				if(tileTR != null) {
					LeanTween.move(tileTR.gameObject, tileDD3.pos, fTime);
					object[] obj = new object[4] {tileTR, tileBD3, tttileBD3, tileDD3};
					LTDescr a = LeanTween.scale(tileTR.gameObject, new Vector3(fScale, fScale, 1.0f), fTime);
					a.setOnComplete(SodaUtil.setMoveElem);
					a.setOnCompleteParam(obj);
				}
			}
		}
		
		public static void setMoveElem(object obj) {
			// The local names do not match the roles: tileBD1 is the final slot, tileBD2 the arc
			// end and tileDD1 the arc start.
			object[] objArr = obj as object[];
			Tile tile = objArr[0] as Tile;
			TILEPOINT tileBD1 = objArr[1] as TILEPOINT;
			TILEPOINT tileBD2 = objArr[2] as TILEPOINT;
			TILEPOINT tileDD1 = objArr[3] as TILEPOINT;
			
			object[] objNew = new object[2] {tile, tileBD1};
			if(tile != null) {
				// The control point starts at the arc's midpoint and is pushed 0.25 outward so the
				// path bows away from the wheel. An x gap under 0.5 means a vertical move, bowing
				// left or right by which side of the final slot the start lies; otherwise it bows
				// up or down. Example: top-right to top-left starts 0.15 above the slot's y, so
				// the point moves up 0.25.
				Vector3 centrePoint = (tileDD1.pos + tileBD2.pos)/2;
				float dis = 0.25f;
				
				if(Math.Abs(tileDD1.pos.x - tileBD2.pos.x) < 0.5f) {
					if(tileDD1.pos.x < tileBD1.pos.x) {
						centrePoint = centrePoint + new Vector3(-dis, 0, 0);
					}
					else {
						centrePoint = centrePoint + new Vector3(dis, 0, 0);
					}
				}
				else {
					if(tileDD1.pos.y < tileBD1.pos.y) {
						centrePoint = centrePoint + new Vector3(0, -dis, 0);
					}
					else {
						centrePoint = centrePoint + new Vector3(0, dis, 0);
					}
				}
				
				// Both middle control points are equal, giving one bend; the 0.45 s move then
				// passes the tile and its final slot point to delayResetScale.
				LTBezierPath ltPath = new LTBezierPath(new Vector3[] {tileDD1.pos,
					centrePoint, centrePoint, tileBD2.pos });
				
				LTDescr a = LeanTween.move(tile.gameObject, ltPath.pts, 0.45f).
					setOrientToPath2d(false);
				
				a.setOnComplete(m_tileMapInstance.delayResetScale);
				a.setOnCompleteParam(objNew);
			}
		}
		
		/// <summary>
		/// Marks each bear not yet found as found once none of its cells holds ice, coc or cookie.
		/// The "bear" layer only decides whether to run at all; the bears come from m_bears.
		/// </summary>
		public static void CheckBearFlag() {
			TileLayer tlBear = getLayerByName("bear");
			if(tlBear == null) {
				return;
			}
			
			TileLayer tlIce = getLayerByName("ice");
			TileLayer tlCoc = getLayerByName("coc");
			TileLayer tlCookie = getLayerByName("cookie");
			
			int nCount = m_tileMapInstance.m_bears.Count;
			bool bSoundFlag = false;
			for(int i = 0; i < nCount; i++) {
				BEAR b = m_tileMapInstance.m_bears[i];
				if(b.bFindFlag) {
					continue;
				}
				
				// bCovered is set true when any cell of the bear still has an ice, coc or cookie
				// tile. The bear is found only when it stays false.
				bool bCovered = false;
				foreach(Grid gd in b.useGrids) {
					
					int key = (int)(m_tileMapInstance.MapSize.x * gd.nRow + gd.nCol);
					
					Tile tileIce = null;
					Tile tileCoc = null;
					Tile tileCookie = null;
					
					if(tlIce != null) {
						tileIce = tlIce.Tiles[key];
					}
					
					if(tlCoc != null) {
						tileCoc = tlCoc.Tiles[key];
					}
					
					if(tlCookie != null) {
						tileCookie = tlCookie.Tiles[key];
					}
					
					if(tileIce != null || tileCoc != null || tileCookie != null) {
						bCovered = true;
						break;
					}
				}
				
				if(!bCovered) {
					//顺序不要反了
					m_tileMapInstance.m_fStableTime = 0.0f;
					b.bFindFlag = true;
					// Stores b back into the list, which keeps the flag when BEAR is a value type.
					m_tileMapInstance.m_bears[i] = b;
					
					// The sound plays once per call even when several bears are found.
					if(!bSoundFlag) {
						bSoundFlag = true;
						AudioManager.instance.PlayRabbit1Sound();
					}
				}
			}
		}

		//single explode
		public static void markTileNeedRemove(ref Tile tile, enumTILETYPE enumTileType) {
			// This overload only sets the flag; the type argument does not change the outcome.
			if(tile.m_bIsNeedRemove) {
				return;
			}

			tile.m_bIsNeedRemove = true;
		}

        /// <summary>
        /// Flags a tile for removal with side effects: ice beneath it, and for match-3 removals the
        /// coc, trans and cookie tiles next to it. A net or netTerrain cover can absorb the hit,
        /// for the tile itself or for each neighbouring obstacle.
        /// </summary>
        public static void markTileNeedRemove(ref Tile tile) {
            if (tile == null)
                return;
            //already explode
            if (tile.m_bIsNeedRemove) {
                // Repeat calls clear m_bMatch3RemoveFlag and change nothing else.
                tile.m_bMatch3RemoveFlag = false;
                return;
            }

            string tag = tile.m_strTag;

            //nut child is element, but not
            if (tag.Contains("nut")) {
                // Tiles whose tag contains "nut" are never flagged here.
                return;
            }

            int row = tile.m_nRow;
            int col = tile.m_nCol;
            int key = (int)(m_tileMapInstance.MapSize.x * row + col);
            // handleNetTile flags the cover as a side effect; when it absorbs the hit the tile
            // stays unless it carries a reward prop, and its match-3 flag is cleared.
            bool bRet = SodaUtil.handleNetTile(key);
            //net tile
            if (bRet && tile.m_enumRewardPropType == enumPROPTYPE.None) {
                tile.m_bMatch3RemoveFlag = false;
                return;
            }

            tile.m_bIsNeedRemove = true;

            // Only elem tiles go on to affect ice and neighbours.
            if (tag.Contains("elem") == false) {
                return;
            }

			//ice
			TileLayer tlIce = getLayerByName("ice");
			if(tlIce != null) {
				Tile tileIce = tlIce.Tiles[key];
				if(tileIce != null) {
					tileIce.m_bIsNeedRemove = true;
				}
			}

			// Tiles with m_bRemoveAll do not damage neighbours.
			if(tile.m_bRemoveAll) {
				tile.m_bMatch3RemoveFlag = false;
				return;
			}
			
			if(!tile.m_bMatch3RemoveFlag) {
				return;
			}

			// From here a match-3 removal damages neighbours, and the grid is marked unstable.
			m_tileMapInstance.m_bGridStableFlag = false;
			
			//coc
			TileLayer tlCoc = getLayerByName("coc");
			if(tlCoc != null) {
				// Keys of the left, right, row-below and row-above neighbours; -1 marks a side off
				// the map. Example: width 9, row 2, col 0 leaves arr[0] at -1 and gives 19, 9 and
				// 27, the last only if row 3 exists.
				int[] arr = new int[4] {-1, -1, -1, -1};
				
				if(col > 0) {
					arr[0] = (int)(m_tileMapInstance.MapSize.x * row + col - 1);
				}
				
				if(col < m_tileMapInstance.MapSize.x - 1) {
					arr[1] = (int)(m_tileMapInstance.MapSize.x * row + col + 1);
				}
				
				if(row > 0) {
					arr[2] = (int)(m_tileMapInstance.MapSize.x * (row - 1) + col);
				}
				
				if(row < m_tileMapInstance.MapSize.y - 1) {
					arr[3] = (int)(m_tileMapInstance.MapSize.x * (row + 1) + col);
				}
				
				for(int i = 0; i < 4; i++) {
					if(arr[i] == -1) {
						continue;
					}
					
					Tile tileCoc = tlCoc.Tiles[arr[i]];
					if(tileCoc != null) {
						
						// Each neighbouring obstacle gets its own net check, so a covered obstacle
						// only loses its cover this time.
						bRet = SodaUtil.handleNetTile(arr[i]);
						if(!bRet) {
							//显示被打破的时候发会有问题
							tileCoc.m_bIsNeedRemove = true;
						}
					}
				}
			}
			
			//trans
			TileLayer tlTrans = getLayerByName("trans");
			// Same four-neighbour pass as for coc, applied to trans tiles.
			if(tlTrans != null) {
				int[] arr = new int[4] {-1, -1, -1, -1};
				
				if(col > 0) {
					arr[0] = (int)(m_tileMapInstance.MapSize.x * row + col - 1);
				}
				
				if(col < m_tileMapInstance.MapSize.x - 1) {
					arr[1] = (int)(m_tileMapInstance.MapSize.x * row + col + 1);
				}
				
				if(row > 0) {
					arr[2] = (int)(m_tileMapInstance.MapSize.x * (row - 1) + col);
				}
				
				if(row < m_tileMapInstance.MapSize.y - 1) {
					arr[3] = (int)(m_tileMapInstance.MapSize.x * (row + 1) + col);
				}
				
				for(int i = 0; i < 4; i++) {
					if(arr[i] == -1) {
						continue;
					}
					
					Tile tileTrans = tlTrans.Tiles[arr[i]];
					if(tileTrans != null) {
						
						bRet = SodaUtil.handleNetTile(arr[i]);
						if(!bRet) {
							tileTrans.m_bIsNeedRemove = true;
						}
					}
				}
			}

			//cookie
			TileLayer tlCookie = getLayerByName("cookie");
			// Same four-neighbour pass again, applied to cookie tiles.
			if(tlCookie != null) {
				int[] arr = new int[4] {-1, -1, -1, -1};
				
				if(col > 0) {
					arr[0] = (int)(m_tileMapInstance.MapSize.x * row + col - 1);
				}
				
				if(col < m_tileMapInstance.MapSize.x - 1) {
					arr[1] = (int)(m_tileMapInstance.MapSize.x * row + col + 1);
				}
				
				if(row > 0) {
					arr[2] = (int)(m_tileMapInstance.MapSize.x * (row - 1) + col);
				}
				
				if(row < m_tileMapInstance.MapSize.y - 1) {
					arr[3] = (int)(m_tileMapInstance.MapSize.x * (row + 1) + col);
				}
				
				for(int i = 0; i < 4; i++) {
					if(arr[i] == -1) {
						continue;
					}
					
					Tile tileCookie = tlCookie.Tiles[arr[i]];
					if(tileCookie != null) {
						
						bRet = SodaUtil.handleNetTile(arr[i]);
						if(!bRet) {
							tileCookie.m_bIsNeedRemove = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true when a net or netTerrain cover at nKey absorbs the hit. A cover is flagged
		/// the first time; an already flagged cover is ignored, so each absorbs one hit. A cover
		/// with m_bRemoveAll is flagged but does not absorb, and the netTerrain layer is then
		/// checked too.
		/// </summary>
		private static bool handleNetTile(int nKey) { 
			TileLayer tlNet = getLayerByName("net");
			if(tlNet != null) {
				var tileNet = tlNet.Tiles[nKey];
				if(tileNet != null && !tileNet.m_bIsNeedRemove) {
					tileNet.m_bIsNeedRemove = true;
							
					if(!tileNet.m_bRemoveAll) {
						//explode down grid
						//remove the center grid, not destory the table cloth
						return true;
					}
				}
			}
			
			TileLayer tlNetTerrain = getLayerByName("netTerrain");
			if(tlNetTerrain != null) {
				var tileNetTerrain = tlNetTerrain.Tiles[nKey];
				if(tileNetTerrain != null && !tileNetTerrain.m_bIsNeedRemove) {
					tileNetTerrain.m_bIsNeedRemove = true;
					
					if(!tileNetTerrain.m_bRemoveAll) {
						//explode down grid
						//remove the center grid, not destory the table cloth
						return true;
					}
				}
			}
			// No unflagged absorbing cover, so the caller removes what lies beneath.
			return false;
		}
	}
}
