using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

namespace SODA
{
	/// <summary>
	/// The board controller on "LevelDataScene". Awake builds the level that RamData.level names
	/// (layers, tiles, drop chains, a fill without a ready match); Start hands the targets and the
	/// moves to the HUD. Each frame a press and drag on a tile swaps it with a neighbour, and the
	/// step update removes marked tiles, drops and refills, and looks for new matches until the
	/// board settles; a settled board then checks whether the level is won or out of moves.
	/// </summary>
	public class TileMap : MonoBehaviour
	{
		/// <summary>
		/// Every layer the rules ask for by name. All of them are made for every level, because
		/// much of SodaUtil and Tile reads them without a null check.
		/// </summary>
		public static readonly string[] LAYER_NAMES = { "meta", "dir", "elem", "elemBear", "coc", "cookie",
			"net", "netTerrain", "trans", "soda", "wheel", "bear", "ice", "nutInfo", "gingerPos" };
		// Layers that only mark cells for the rules; their tiles are not drawn.
		private static readonly string[] MARK_LAYER_NAMES = { "meta", "dir", "nutInfo", "gingerPos" };
		/// <summary>
		/// Seconds with no removal, drop or swap before the board counts as settled.
		/// </summary>
		public const float STABLE_TIME = 0.3f;
		// Seconds a collected goal's effect flies to its icon on the HUD.
		private const float COLLECT_FLY_TIME = 0.6f;
		// The praise after a move whose cascades count (m_nAutoMatchNum) reach each mark.
		private static readonly int[] PRAISE_MARKS = { 4, 7, 10 };
		private static readonly string[] PRAISE_NAMES = { "pop_great", "pop_super", "pop_perfect" };
		// Blockers whose tag ends in their level: a hit takes one level off (cookie3 to cookie2),
		// the last level goes.
		private static readonly string[] LAYERED_TAGS = { "ice", "cookie", "trans", "coc" };
		// The layers whose tiles the rules mark for a hit (the elem layer has its own removal).
		private static readonly string[] HIT_LAYER_NAMES = { "ice", "net", "netTerrain", "trans", "cookie", "coc" };
		private const int SHUFFLE_TRIES = 50;

		public Vector2 MapSize;
		public Vector2 TileSize = new Vector2(1f, 1f);
		public List<TileLayer> TileLayers = new List<TileLayer>();
		public Dictionary<string, TileLayer> m_dictTileLayers = new Dictionary<string, TileLayer>();
		public TileSetManager m_tileSetManager;
		/// <summary>
		/// The drop chains: the dir tiles of each dir tag ordered by fall index, [0] the feed head.
		/// </summary>
		public Dictionary<string, List<Tile>> m_dictTilesDir = new Dictionary<string, List<Tile>>();
		public List<Across> m_acrossVector = new List<Across>();
		public List<BEAR> m_bears = new List<BEAR>();
		public List<WHEEL> m_wheels = new List<WHEEL>();
		public int m_nLevelID;
		public int m_nCurMoves;
		public int m_nAutoMatchNum;
		public int m_nScore;
		public enumGameStatus m_enumGameStatus = enumGameStatus.STATUS_RUNNING;
		public Material m_customSpriteMaterial;
		public Material m_spriteDefaultMaterial;
		public GameObject m_objEffectDir;
		public GameSceneUIScript m_GameSceneUI;

		public bool m_bGridStableFlag = false;
		public float m_fStableTime = 0f;
		public bool m_bUseFishPropTime = false;
		public bool m_bCheckUseProp5 = false;
		public bool m_bTwoProp5Time = false;
		public bool m_bSwapTwoProp6Flag = false;
		public bool m_bRemoveNetTerrainFlag = false;
		public bool m_bDelBlackCocFlag = false;
		public bool m_bDelWhiteCocFlag = false;
		public bool m_bPlayLandedSound = false;
		public bool m_bAutoRowProp = false;
		public bool m_bUseAutoPropFinished = false;
		public bool m_bGuidTime = false;

		private TARGETPARAMS m_targetParams = new TARGETPARAMS();
		private List<TargetInfo> m_listTargetInfos = new List<TargetInfo>();
		private LevelParam m_levelParam;
		private bool m_bMoveInProgress = false;
		private bool m_bOutOfMoves = false;
		private bool m_bLevelEnd = false;
		private Tile m_pressedTile = null;
		private Vector3 m_vPressPos;
		private Tile m_swapBackTile1 = null;
		private Tile m_swapBackTile2 = null;
		// Fired colour bombs that stay on the board until removeProp5 takes them off.
		private HashSet<Tile> m_setProp5Tiles = new HashSet<Tile>();
		// Timers (delays on the engine's frames) not yet run; the board does not settle meanwhile.
		private int m_nPendingTimers = 0;
		private Dictionary<string, int> m_dictCurNuts = new Dictionary<string, int>();
		private int m_nMovesToPropTimers = 0;
		private bool m_bBonusTime = false;
		private bool m_bLevelCompleteShown = false;

		public static TileMap GetInstance()
		{
			return SodaUtil.m_tileMapInstance;
		}

		void Awake()
		{
			SodaUtil.InitTileMapInstance(this);

			m_objEffectDir = new GameObject("effectDir");
			m_objEffectDir.transform.parent = transform;

			m_nLevelID = RamData.level;
			m_levelParam = LevelDropParamLoader.getInstance().getLevelParam(m_nLevelID);
			m_nCurMoves = m_levelParam.nMoves;
			m_bGuidTime = Util.isNeedGuideInfo(m_nLevelID);
			initTargets();

			m_tileSetManager = TileSetManager.Load();
			TextAsset levelText = Resources.Load<TextAsset>(string.Format("levels/level{0}", m_nLevelID));
			LevelData levelData = JsonUtility.FromJson<LevelData>(levelText.text);
			initSpriteMaterials();
			buildLevel(levelData);
			initLevelObjects();
		}

		void Start()
		{
			m_GameSceneUI = FindObjectOfType<GameSceneUIScript>();

			// The pool is made once for the whole run (EffectCache keeps it in statics), so its
			// holder outlives the scene.
			EffectCache.createEffectCache(null);
			if (EffectCache.m_objEffectCacheDir != null)
			{
				DontDestroyOnLoad(EffectCache.m_objEffectCacheDir);
			}

			m_GameSceneUI.initTargetInfo(ref m_listTargetInfos);
			m_GameSceneUI.moveCount = m_nCurMoves;
		}

		void Update()
		{
			m_fStableTime += Time.deltaTime;
			updateInput();
			updateSwapBack();
			updateSpecials();
			updateStep();
			updateIdle();
		}

		#region build
		private void initTargets()
		{
			m_listTargetInfos = LevelTargetInfoLoader.getInstance().getTargetInfos(m_nLevelID);
			foreach (TargetInfo info in m_listTargetInfos)
			{
				setTargetMax(info.key, info.targetCount);
			}
		}

		private void setTargetMax(string strKey, int nMax)
		{
			switch (strKey)
			{
				case "net": m_targetParams.nMaxNet = nMax; break;
				case "netTerrain": m_targetParams.nMaxNetTerrain = nMax; break;
				case "bear": m_targetParams.nMaxBear = nMax; break;
				case "elemBear": m_targetParams.nMaxElemBear = nMax; break;
				case "blackcoc": m_targetParams.nMaxCocBlack = nMax; break;
				case "coc": m_targetParams.nMaxCocWhite = nMax; break;
				case "ice": m_targetParams.nMaxIce = nMax; break;
				case "cookie": m_targetParams.nMaxCookie = nMax; break;
				case "nut1": m_targetParams.nMaxNut1 = nMax; break;
				case "nut2": m_targetParams.nMaxNut2 = nMax; break;
				case "elemBird": m_targetParams.nMaxElemBird = nMax; break;
				case "elemMan": m_targetParams.nMaxElemMan = nMax; break;
				default: Debug.LogWarning("unknown target key: " + strKey); break;
			}
		}

		/// <summary>
		/// Makes every layer, places the level's tiles (the dir layer first, so the other tiles
		/// learn their drop chain), orders the drop chains and fills the empty playable cells.
		/// </summary>
		private void buildLevel(LevelData levelData)
		{
			MapSize = new Vector2(levelData.nMapSizex, levelData.nMapSizey);
			for (int i = 0; i < LAYER_NAMES.Length; i++)
			{
				TileLayer layer = SodaUtil.CreateLayer(this);
				layer.gameObject.name = LAYER_NAMES[i];
				layer.SortingLayer = LAYER_NAMES[i];
				layer.Alpha = 255;
				layer.PhysicsLayer = 0;
				TileLayers.Add(layer);
				m_dictTileLayers[LAYER_NAMES[i]] = layer;
			}

			foreach (LayerData layerData in levelData.listLayerData)
			{
				if (layerData.strLayerName == "dir")
				{
					placeLayerTiles(layerData);
				}
			}
			foreach (List<Tile> chain in m_dictTilesDir.Values)
			{
				chain.Sort((p1, p2) => p1.m_nFallIndex.CompareTo(p2.m_nFallIndex));
			}
			foreach (LayerData layerData in levelData.listLayerData)
			{
				if (layerData.strLayerName != "dir")
				{
					placeLayerTiles(layerData);
				}
			}

			for (int nRow = 0; nRow < MapSize.y; nRow++)
			{
				for (int nCol = 0; nCol < MapSize.x; nCol++)
				{
					if (SodaUtil.isNeedFillGrid(nRow, nCol))
					{
						fillGrid(nRow, nCol);
					}
				}
			}
			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				if (elemLayer.Tiles[i] != null)
				{
					elemLayer.Tiles[i].m_dirTag = SodaUtil.getDirTagByGrid(elemLayer.Tiles[i].m_nRow, elemLayer.Tiles[i].m_nCol);
				}
			}

			foreach (string strName in MARK_LAYER_NAMES)
			{
				m_dictTileLayers[strName].gameObject.SetActive(false);
			}
		}

		private void placeLayerTiles(LayerData layerData)
		{
			TileLayer layer;
			if (!m_dictTileLayers.TryGetValue(layerData.strLayerName, out layer))
			{
				Debug.LogWarning("unknown layer: " + layerData.strLayerName);
				return;
			}
			foreach (TileParam param in layerData.listTileParam)
			{
				Tile tile = placeLayerTile(layer, (int)(MapSize.x * param.nRow + param.nCol), param.strTag);
				if (tile == null)
				{
					continue;
				}
				tile.m_nFallIndex = param.nFallIndex;
				tile.m_enumPropType = getPropTypeByTag(param.strTag);

				if (layerData.strLayerName == "dir")
				{
					tile.m_dirTag = param.strTag;
					if (!m_dictTilesDir.ContainsKey(param.strTag))
					{
						m_dictTilesDir[param.strTag] = new List<Tile>();
					}
					m_dictTilesDir[param.strTag].Add(tile);
				}
			}
		}

		/// <summary>
		/// Puts a new tile of the tag on a layer's cell, in place of the one there; none for a tag
		/// that no tile set holds.
		/// </summary>
		private Tile placeLayerTile(TileLayer layer, int nKey, string strTag)
		{
			int nRow = nKey / (int)MapSize.x;
			int nCol = nKey % (int)MapSize.x;
			Tile tile = SodaUtil.getTileByTag(strTag);
			if (tile == null)
			{
				Debug.LogWarning("no tile data for tag: " + strTag);
				return null;
			}
			tile.transform.parent = layer.transform;
			tile.m_nRow = nRow;
			tile.m_nCol = nCol;
			tile.gameObject.name = "Tile_" + nCol + "_" + nRow;
			tile.transform.position = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
			tile.GetComponent<SpriteRenderer>().material = m_customSpriteMaterial;
			Tile oldTile = layer.Tiles[nKey];
			if (oldTile != null)
			{
				oldTile.m_bHasRemoved = true;
				Destroy(oldTile.gameObject);
			}
			layer.Tiles[nKey] = tile;
			return tile;
		}

		/// <summary>
		/// A random base element for the cell, drawn again while it would stand in a line of three
		/// or a square with the tiles already placed.
		/// </summary>
		private void fillGrid(int nRow, int nCol)
		{
			TileLayer elemLayer = m_dictTileLayers["elem"];
			int nKey = (int)(MapSize.x * nRow + nCol);
			for (int i = 0; i < 20; i++)
			{
				SodaUtil.randomElemFillGrid(nRow, nCol);
				Tile tile = elemLayer.Tiles[nKey];
				List<Tile> square = new List<Tile>();
				if (!SodaUtil.checkSelfMatch(tile) && !SodaUtil.getSquareChain(ref tile, ref square))
				{
					return;
				}
				elemLayer.Tiles[nKey] = null;
				DestroyImmediate(tile.gameObject);
			}
			SodaUtil.randomElemFillGrid(nRow, nCol);
		}

		/// <summary>
		/// The special piece a placed tag stands for, by the tag suffixes the rules use.
		/// </summary>
		public static enumPROPTYPE getPropTypeByTag(string strTag)
		{
			if (strTag == "elem_5")
				return enumPROPTYPE.PropType_5;
			if (strTag.EndsWith("_4H"))
				return enumPROPTYPE.PropType_4H;
			if (strTag.EndsWith("_4V"))
				return enumPROPTYPE.PropType_4V;
			if (strTag.EndsWith("_T"))
				return enumPROPTYPE.PropType_T;
			if (strTag.EndsWith("_fish"))
				return enumPROPTYPE.PropType_FISH;
			return enumPROPTYPE.PropType_NULL;
		}
		#endregion

		#region input
		/// <summary>
		/// A press on a tile picks it; dragging half a cell away swaps it with the neighbour on
		/// that side. Presses on UI (the HUD, a panel, the loading cover) do not reach the board.
		/// </summary>
		private void updateInput()
		{
			if (Input.GetMouseButtonDown(0))
			{
				m_pressedTile = null;
				if (!isInputEnabled() || isPointerOnUI(Input.mousePosition))
				{
					return;
				}
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				if (!SodaUtil.IsInTileMap(worldPos))
				{
					return;
				}
				Vector2 grid = SodaUtil.ClampGridIndex(SodaUtil.TransformPositionToGridIndex(worldPos));
				int nKey = (int)(MapSize.x * grid.y + grid.x);
				if (m_GameSceneUI.getCurGameItemKey() != string.Empty)
				{
					useGameItemInKey(nKey);
					return;
				}
				m_pressedTile = m_dictTileLayers["elem"].Tiles[nKey];
				m_vPressPos = worldPos;
				return;
			}

			if (m_pressedTile == null || !Input.GetMouseButton(0))
			{
				m_pressedTile = null;
				return;
			}

			Vector3 curPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			float fDx = curPos.x - m_vPressPos.x;
			float fDy = curPos.y - m_vPressPos.y;
			if (Mathf.Abs(fDx) < 0.5f * TileSize.x && Mathf.Abs(fDy) < 0.5f * TileSize.y)
			{
				return;
			}
			int nRow = m_pressedTile.m_nRow;
			int nCol = m_pressedTile.m_nCol;
			if (Mathf.Abs(fDx) >= Mathf.Abs(fDy))
			{
				nCol += fDx > 0 ? 1 : -1;
			}
			else
			{
				nRow += fDy > 0 ? 1 : -1;
			}
			Tile tile = m_pressedTile;
			m_pressedTile = null;
			if (nRow < 0 || nRow >= MapSize.y || nCol < 0 || nCol >= MapSize.x || !isInputEnabled())
			{
				return;
			}
			Tile other = m_dictTileLayers["elem"].Tiles[(int)(MapSize.x * nRow + nCol)];
			swapTiles(tile, other);
		}

		private bool isInputEnabled()
		{
			return m_bGridStableFlag && !m_bGuidTime && !m_bLevelEnd && !m_bOutOfMoves && m_nCurMoves > 0
				&& m_enumGameStatus == enumGameStatus.STATUS_RUNNING;
		}

		private bool isPointerOnUI(Vector3 screenPos)
		{
			if (EventSystem.current == null)
			{
				return false;
			}
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			eventData.position = screenPos;
			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, results);
			return results.Count > 0;
		}

		/// <summary>
		/// Swaps two neighbouring tiles. A swap of special pieces runs their rule; a swap that makes a
		/// line of three or a square costs a move and the step update clears it; any other swap is
		/// undone once it has landed and costs nothing.
		/// </summary>
		private void swapTiles(Tile tile1, Tile tile2)
		{
			if (tile1 == null || tile2 == null)
				return;
			if (!tile1.isCanMove() || !tile2.isCanMove())
				return;
			if (tile1.m_bIsNeedRemove || tile2.m_bIsNeedRemove)
				return;

			m_bGridStableFlag = false;
			m_fStableTime = 0f;
			if (swapSpecialTiles(ref tile1, ref tile2))
			{
				countMove();
				return;
			}
			SodaUtil.swapTwoTile(ref tile1, ref tile2);
			if (SodaUtil.checkSelfMatch(tile1) || SodaUtil.checkSelfMatch(tile2) || isInSquare(tile1) || isInSquare(tile2))
			{
				countMove();
			}
			else
			{
				m_swapBackTile1 = tile1;
				m_swapBackTile2 = tile2;
			}
		}

		private void countMove()
		{
			m_nCurMoves--;
			m_GameSceneUI.moveCount = m_nCurMoves;
			m_bMoveInProgress = true;
			m_nAutoMatchNum = 0;
			m_bRemoveNetTerrainFlag = false;
			m_bDelBlackCocFlag = false;
			m_bDelWhiteCocFlag = false;
		}

		private void updateSwapBack()
		{
			if (m_swapBackTile1 == null)
				return;
			if (!m_swapBackTile1.m_bStableFlag || !m_swapBackTile2.m_bStableFlag)
				return;
			Tile tile1 = m_swapBackTile1;
			Tile tile2 = m_swapBackTile2;
			m_swapBackTile1 = null;
			m_swapBackTile2 = null;
			m_fStableTime = 0f;
			SodaUtil.swapTwoTile(ref tile1, ref tile2);
		}
		#endregion

		#region step update
		/// <summary>
		/// One step: marked tiles are removed; once nothing moves, the board drops and refills;
		/// once the drops have landed, new matches are marked. Any of this restarts the stable
		/// time, and the board settles when the stable time has passed with nothing to do.
		/// </summary>
		private void updateStep()
		{
			bool bBusy = removeMarkedTiles();
			bBusy |= updateBlockers();
			if (m_swapBackTile1 == null && !isTilesMoving())
			{
				SodaUtil.dropOldElement_newFunc();
				SodaUtil.dropNewElement();
				SodaUtil.sodaNewElement();
				if (!isTilesMoving())
				{
					SodaUtil.CheckAutoMatch();
				}
			}
			if (bBusy || m_swapBackTile1 != null || isTilesMoving() || hasMarkedTiles() || isSpecialsBusy())
			{
				m_fStableTime = 0f;
				m_bGridStableFlag = false;
				return;
			}
			if (m_bGridStableFlag || m_fStableTime < STABLE_TIME || m_bUseFishPropTime)
			{
				return;
			}
			m_bGridStableFlag = true;
			onGridStable();
		}

		/// <summary>
		/// Removes the elem tiles marked for removal. Returns whether any was removed.
		/// </summary>
		private bool removeMarkedTiles()
		{
			bool bRemoved = false;
			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile tile = elemLayer.Tiles[i];
				if (tile == null || !tile.m_bIsNeedRemove || tile.m_dropPath.Count > 0)
				{
					continue;
				}
				if (useMarkedProp(tile))
				{
					continue;
				}
				removeTile(tile.gameObject);
				bRemoved = true;
			}
			if (bRemoved)
			{
				m_bPlayLandedSound = false;
			}
			return bRemoved;
		}

		private bool isTilesMoving()
		{
			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile tile = elemLayer.Tiles[i];
				if (tile != null && (!tile.m_bStableFlag || tile.m_dropPath.Count > 0))
				{
					return true;
				}
			}
			return false;
		}

		private bool hasMarkedTiles()
		{
			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile tile = elemLayer.Tiles[i];
				if (tile != null && tile.m_bIsNeedRemove)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The board has settled: after a move the end-of-move rules run, then the level's end is
		/// checked: every target met wins, no move left opens the out-of-moves panel.
		/// </summary>
		private void onGridStable()
		{
			if (m_bLevelEnd)
			{
				updateLevelEnd();
				return;
			}
			if (m_bMoveInProgress)
			{
				m_bMoveInProgress = false;
				onMoveSettled();
				if (m_bLevelEnd)
					return;
				if (isTilesMoving())
				{
					// Wheels and gingermen are moving: the rest waits for the board to settle.
					m_bGridStableFlag = false;
					return;
				}
			}
			if (isAllTargetsDone())
			{
				m_bLevelEnd = true;
				onLevelWon();
				return;
			}
			if (reshuffleIfStuck())
			{
				return;
			}
			if (m_nCurMoves <= 0 && !m_bOutOfMoves)
			{
				m_bOutOfMoves = true;
				m_GameSceneUI.ShowOutMove(ref m_listTargetInfos, false);
			}
		}

		/// <summary>
		/// The rules that follow each settled move, in order: the wheels turn; chocolate and
		/// slime grow unless one of their kind was hit during the move; gingermen move (one that
		/// escapes loses the level) and new ones appear. Bears are checked in every step.
		/// </summary>
		private void onMoveSettled()
		{
			string strPraise = null;
			for (int i = 0; i < PRAISE_MARKS.Length && m_nAutoMatchNum >= PRAISE_MARKS[i]; i++)
			{
				strPraise = PRAISE_NAMES[i];
			}
			if (strPraise != null)
			{
				showPop(strPraise);
			}
			SodaUtil.UpdateWheelElem();
			if (!m_bRemoveNetTerrainFlag)
			{
				SodaUtil.growNetTerrain();
			}
			if (!m_bDelWhiteCocFlag)
			{
				SodaUtil.growWhiteCoc();
			}
			if (!m_bDelBlackCocFlag)
			{
				SodaUtil.growBlackCoc();
			}
			SodaUtil.resetGingermanFlag();
			SodaUtil.updateGingerman();
			if (m_enumGameStatus == enumGameStatus.STATUS_OVER_MICERUNAWAY)
			{
				m_bLevelEnd = true;
				m_GameSceneUI.ShowOutMove(ref m_listTargetInfos, true);
				return;
			}
			SodaUtil.updateGingerPos();
		}

		/// <summary>
		/// Every target is met: the moves left turn into line pieces one by one (80 points
		/// each), then the end of the level fires every special piece (updateLevelEnd) and only
		/// then the level-complete panel opens.
		/// </summary>
		private void onLevelWon()
		{
			m_bBonusTime = true;
			showPop("pop_cookiecrush");
			List<Tile> tiles = new List<Tile>();
			getAllBasicTiles(ref tiles);
			if (m_nCurMoves > 0 && tiles.Count > 0 && SodaUtil.restMoveToProp())
			{
				return;
			}
			updateLevelEnd();
		}

		private void showLevelComplete()
		{
			int nStars = 0;
			for (int i = 1; i <= 3; i++)
			{
				float fPercent = LevelDropParamLoader.getInstance().getCurLevelStarsPercent(m_nLevelID, i);
				if (m_nScore >= fPercent * m_levelParam.nFullScore)
				{
					nStars = i;
				}
			}
			m_GameSceneUI.ShowLevelComplete(nStars, m_nScore);
		}

		private bool isAllTargetsDone()
		{
			foreach (TargetInfo info in m_listTargetInfos)
			{
				if (info.collectCount < info.targetCount)
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region removal, score and targets
		/// <summary>
		/// Takes a tile of any layer off the board at once: its layer slot is cleared, its score
		/// added, its goal counted, and it shrinks away. A nut leaves the count of nuts on the
		/// board; a bottle piece raises the soda one row.
		/// </summary>
		public void removeTile(GameObject go)
		{
			Tile tile = go.GetComponent<Tile>();
			if (tile == null || tile.m_bHasRemoved)
				return;
			tile.m_bHasRemoved = true;
			int nKey = (int)(MapSize.x * tile.m_nRow + tile.m_nCol);
			foreach (TileLayer layer in TileLayers)
			{
				if (nKey >= 0 && nKey < layer.Tiles.Length && layer.Tiles[nKey] == tile)
				{
					layer.Tiles[nKey] = null;
				}
			}
			if (tile.m_strTag.Contains("nut"))
			{
				removeCurLevelNut(tile.m_strTag);
			}
			if (tile.isBottleElem())
			{
				SodaUtil.useSodaBottle(tile);
			}

			addScore(SodaUtil.getScore(go.tag));
			collectTarget(go.tag);
			if (isTargetType(go.tag))
			{
				showCollectEffect(getTargetKey(go.tag), go.transform.position);
			}

			if (tile.m_bPlayDelElemEffect)
			{
				ParticleEffectObj effect = ParticleEffectObj.CreateAndShow(tile, enumParticleEffectType.EnumPSEffectType_DelElem);
				if (effect != null)
				{
					effect.delayRemoveEffect(1f);
				}
			}
			if (tile.m_bEnableDelScale)
			{
				LeanTween.scale(go, new Vector3(0.1f, 0.1f, 1f), 0.15f);
				Destroy(go, 0.15f);
			}
			else
			{
				Destroy(go);
			}
		}

		/// <summary>
		/// A collected goal's effect: an elemBear is saved; a goal with a target_collect_* effect
		/// flies from the cell to its icon on the HUD, where hit_ui_target plays when it arrives.
		/// </summary>
		private void showCollectEffect(string strKey, Vector3 pos)
		{
			if (strKey == "elemBear")
			{
				ParticleEffectObj.Show("save_elembear", pos).delayRemoveEffect(1f);
				return;
			}
			string strName = "target_collect_" + (strKey == "coc" ? "whitecoc" : strKey == "netTerrain" ? "bubblegum" : strKey);
			if (!EffectCache.isWorldTypePSEffect(strName))
			{
				return;
			}
			ParticleEffectObj effect = ParticleEffectObj.Show(strName, pos);
			effect.delayRemoveEffect(COLLECT_FLY_TIME);
			LeanTween.move(effect.getEffectGO(), m_GameSceneUI.GetTargetUIWorldPos(strKey), COLLECT_FLY_TIME).setOnComplete(() =>
			{
				ParticleEffectObj.Show("hit_ui_target", m_GameSceneUI.getTargetGO(strKey).transform.position).delayRemoveEffect(1f);
			});
		}

		/// <summary>
		/// A praise or notice pops up over the middle of the board.
		/// </summary>
		private void showPop(string strName)
		{
			Vector2 centre = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2((MapSize.x - 1) / 2f, (MapSize.y - 1) / 2f));
			ParticleEffectObj.Show(strName, centre).delayRemoveEffect(1f);
		}

		public void scaleTileAnimation(GameObject go)
		{
			LeanTween.scale(go, new Vector3(1.15f, 1.15f, 1f), 0.1f).setRepeat(2).setLoopPingPong();
		}

		public void addScore(int nScore)
		{
			m_nScore += nScore;
			m_GameSceneUI.SetProgress((float)m_nScore / m_levelParam.nFullScore);
		}

		public void add5MovesPlayOn()
		{
			m_nCurMoves += 5;
			m_GameSceneUI.moveCount = m_nCurMoves;
			m_bOutOfMoves = false;
			if (m_enumGameStatus == enumGameStatus.STATUS_OVER_MICERUNAWAY)
			{
				// The runaway has left the board; the level goes on.
				m_enumGameStatus = enumGameStatus.STATUS_RUNNING;
				m_bLevelEnd = false;
			}
		}

		/// <summary>
		/// The target key (TargetInfo.key, TARGETPARAMS) a tile tag counts toward, or null.
		/// </summary>
		public static string getTargetKey(string strTag)
		{
			if (strTag == null)
				return null;
			if (strTag.Contains("nut1"))
				return "nut1";
			if (strTag.Contains("nut2"))
				return "nut2";
			if (strTag.Contains("netTerrain"))
				return "netTerrain";
			if (strTag.Contains("net"))
				return "net";
			if (strTag.Contains("blackcoc"))
				return "blackcoc";
			if (strTag.Contains("coc"))
				return "coc";
			if (strTag.Contains("cookie"))
				return "cookie";
			if (strTag.Contains("ice"))
				return "ice";
			if (strTag.Contains("elemBear"))
				return "elemBear";
			if (strTag.Contains("bear"))
				return "bear";
			if (strTag.Contains("bird"))
				return "elemBird";
			if (strTag.Contains("elem") && strTag.Contains("man"))
				return "elemMan";
			return null;
		}

		/// <summary>
		/// Counts one collected piece of the tag's goal through TARGETPARAMS, which refreshes the
		/// target list and the HUD.
		/// </summary>
		private void collectTarget(string strTag)
		{
			addTargetNum(getTargetKey(strTag), 1);
		}

		/// <summary>
		/// A positive offset counts collected pieces; a negative one raises the goal (only the
		/// goals that can grow: netTerrain, coc, blackcoc).
		/// </summary>
		private void addTargetNum(string strKey, int nOffset)
		{
			switch (strKey)
			{
				case "netTerrain": m_targetParams.addNetTerrain(nOffset); return;
				case "coc": m_targetParams.addCocWhite(nOffset); return;
				case "blackcoc": m_targetParams.addCocBlack(nOffset); return;
			}
			for (int i = 0; i < nOffset; i++)
			{
				switch (strKey)
				{
					case "net": m_targetParams.addNet(); break;
					case "bear": m_targetParams.addBear(); break;
					case "elemBear": m_targetParams.addElemBear(); break;
					case "ice": m_targetParams.addIce(); break;
					case "cookie": m_targetParams.addCookie(); break;
					case "nut1": m_targetParams.addNut1(); break;
					case "nut2": m_targetParams.addNut2(); break;
					case "elemBird": m_targetParams.addElemBird(); break;
					case "elemMan": m_targetParams.addElemMan(); break;
				}
			}
		}

		/// <summary>
		/// Called with (tag, 0, 1) when an obstacle grows: its goal rises by one.
		/// </summary>
		public void addCollectTargetNum(string strTag, int nAddCur, int nAddMax)
		{
			string strKey = getTargetKey(strTag);
			if (nAddCur > 0)
			{
				addTargetNum(strKey, nAddCur);
			}
			if (nAddMax > 0)
			{
				addTargetNum(strKey, -nAddMax);
			}
		}

		public void setCurCollectTargetNum(string strKey, int nCur, int nMax)
		{
			foreach (TargetInfo info in m_listTargetInfos)
			{
				if (info.key == strKey)
				{
					info.collectCount = nCur;
					info.targetCount = nMax;
				}
			}
		}

		public int getRestTargetNum(string strKey)
		{
			foreach (TargetInfo info in m_listTargetInfos)
			{
				if (info.key == strKey)
				{
					return System.Math.Max(0, info.targetCount - info.collectCount);
				}
			}
			return 0;
		}

		public bool isTargetType(string strTag)
		{
			string strKey = getTargetKey(strTag);
			foreach (TargetInfo info in m_listTargetInfos)
			{
				if (info.key == strKey)
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region special pieces
		/// <summary>
		/// A rewarded chain: chain[0] becomes the special piece its reward type names (placed in its
		/// cell, which takes the hit like a cleared piece), the rest is cleared.
		/// </summary>
		public void rewardPropElems(ref List<Tile> chain, bool bFlag)
		{
			for (int i = 1; i < chain.Count; i++)
			{
				Tile tile = chain[i];
				tile.m_bMatch3RemoveFlag = true;
				if (tile.m_dropPath.Count > 0)
				{
					continue;
				}
				SodaUtil.markTileNeedRemove(ref tile);
			}

			Tile rewardTile = chain[0];
			Tile propTile = SodaUtil.getTileByTag(rewardTile.getRewardPropTag());
			rewardTile.m_bMatch3RemoveFlag = true;
			SodaUtil.markTileNeedRemove(ref rewardTile);
			if (propTile == null)
			{
				return;
			}
			addScore(SodaUtil.getScore(rewardTile.tag));
			collectTarget(rewardTile.tag);
			propTile.m_enumPropType = rewardTile.m_enumRewardPropType;
			propTile.m_bHasRewardProp = true;
			SodaUtil.replaceTileSrcToDes(rewardTile, ref propTile);
			if (bFlag)
			{
				SodaUtil.useEffect(propTile, enumParticleEffectType.EnumPSEffectType_CreateProp);
			}
		}

		/// <summary>
		/// Tween callback with the spent colour bomb's GameObject: takes it off the board.
		/// </summary>
		public void removeProp5(object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null)
				return;
			Tile tile = go.GetComponent<Tile>();
			m_setProp5Tiles.Remove(tile);
			removeTile(go);
		}

		/// <summary>
		/// When the bolt has struck, the target is hit (its cover first, as any hit).
		/// </summary>
		public void delayRemoveProp5Target(Tile tile, float fDelay)
		{
			runAfter(fDelay, () =>
			{
				if (tile == null)
					return;
				SodaUtil.setUseProp5Complete(new object[] { tile, null });
				SodaUtil.useRemovePropInKey((int)(MapSize.x * tile.m_nRow + tile.m_nCol), false);
			});
		}

		public void delaySetElemStableFlag(float fDelay, Tile tile)
		{
			runAfter(fDelay, () =>
			{
				if (tile != null)
					tile.m_bStableFlag = true;
			});
		}

		public void addBombBlastEffect(Tile tile)
		{
			ParticleEffectObj.CreateAndShow(tile, enumParticleEffectType.EnumPSEffectType_BOMBT1).delayRemoveEffect(1f);
		}

		public void handleProp55Timer(float fDelay, int nRadius, int nCol, int nRow)
		{
			runAfter(fDelay, () =>
			{
				SodaUtil.handleCircleRemoveElem(nRadius, nCol, nRow);
			});
		}

		/// <summary>
		/// Runs the action after the delay, on the engine's frames; dies with the board.
		/// </summary>
		private void runAfter(float fDelay, System.Action action)
		{
			m_nPendingTimers++;
			StartCoroutine(runAfterRoutine(fDelay, action));
		}

		private IEnumerator runAfterRoutine(float fDelay, System.Action action)
		{
			yield return new WaitForSeconds(fDelay);
			m_nPendingTimers--;
			action();
		}

		/// <summary>
		/// Whether a special piece's work is still under way (a colour bomb sweep, the two colour
		/// bombs' rings, a timer).
		/// </summary>
		private bool isSpecialsBusy()
		{
			return m_bCheckUseProp5 || m_bTwoProp5Time || m_nPendingTimers > 0;
		}

		/// <summary>
		/// Each frame: a colour bomb sweep swaps in each replacement piece once its bolt has struck,
		/// and when every struck piece is done, fires the pieces it made; a settled board ends the
		/// two-6 refill mode.
		/// </summary>
		private void updateSpecials()
		{
			if (m_bGridStableFlag)
			{
				m_bSwapTwoProp6Flag = false;
			}
			if (!m_bCheckUseProp5)
			{
				return;
			}
			bool bComplete = true;
			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile tile = elemLayer.Tiles[i];
				if (tile == null)
					continue;
				if (tile.m_useProp5ReplaceProp != null)
				{
					Tile srcTile = tile;
					Tile replaceTile = tile.m_useProp5ReplaceProp;
					tile.m_useProp5ReplaceProp = null;
					runAfter(SodaUtil.m_fProp5Time, () =>
					{
						if (srcTile == null || srcTile.m_bIsNeedRemove)
						{
							// The piece went another way meanwhile: its replacement is not used.
							Destroy(replaceTile.gameObject);
							return;
						}
						SodaUtil.setUseProp5ReplacePropComplete(new object[] { srcTile, replaceTile, null });
					});
				}
				if (!tile.m_bUseProp5Complete)
				{
					bComplete = false;
				}
			}
			if (!bComplete || m_nPendingTimers > 0)
			{
				return;
			}
			m_bCheckUseProp5 = false;
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile tile = elemLayer.Tiles[i];
				if (tile != null && tile.m_bUsedProp5Flag && tile.m_enumPropType != enumPROPTYPE.PropType_NULL)
				{
					SodaUtil.markTileNeedRemove(ref tile);
				}
			}
		}

		/// <summary>
		/// Does the tile stand in a square of four (which makes a bee)?
		/// </summary>
		private bool isInSquare(Tile tile)
		{
			List<Tile> square = new List<Tile>();
			return SodaUtil.getSquareChain(ref tile, ref square);
		}

		/// <summary>
		/// The swaps of special pieces with their own rules: two specials run their combination, a
		/// colour bomb with a plain piece strikes every piece of that colour. False leaves the swap
		/// to the plain rule.
		/// </summary>
		private bool swapSpecialTiles(ref Tile tile1, ref Tile tile2)
		{
			bool bProp1 = tile1.m_enumPropType != enumPROPTYPE.PropType_NULL;
			bool bProp2 = tile2.m_enumPropType != enumPROPTYPE.PropType_NULL;
			if (bProp1 && bProp2)
			{
				SodaUtil.swapOperatePropAndProp(ref tile1, ref tile2);
				return true;
			}
			Tile elemTile = bProp1 ? tile2 : tile1;
			Tile propTile = bProp1 ? tile1 : tile2;
			if (propTile.m_enumPropType == enumPROPTYPE.PropType_5 && elemTile.m_strSamekindSubTag != string.Empty)
			{
				SodaUtil.swapProp5AndElemTile(ref tile1, ref tile2);
				SodaUtil.swapOperatePropAndElem(ref tile1, ref tile2);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A marked special piece fires through SodaUtil.useProp and stays this frame; true keeps
		/// it on the board. A fired colour bomb stays until removeProp5; a fired T bomb keeps its
		/// type but not its stable flag, and goes like a plain piece.
		/// </summary>
		private bool useMarkedProp(Tile tile)
		{
			if (m_setProp5Tiles.Contains(tile))
				return true;
			if (tile.m_enumPropType == enumPROPTYPE.PropType_NULL || !tile.m_bStableFlag)
				return false;
			if (tile.m_enumPropType == enumPROPTYPE.PropType_5)
			{
				m_setProp5Tiles.Add(tile);
			}
			SodaUtil.useProp(tile);
			return true;
		}

		/// <summary>
		/// A booster chosen on the HUD applied to the pressed cell: its effect, the hit (as a
		/// booster hits), then the HUD spends one.
		/// </summary>
		private void useGameItemInKey(int nKey)
		{
			string strKey = m_GameSceneUI.getCurGameItemKey();
			Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nKey % (int)MapSize.x, nKey / (int)MapSize.x));
			BoosterEffectObj effect = SodaUtil.useGameItemSelEffect(pos, strKey);
			Destroy(effect.gameObject, 1f);
			m_bGridStableFlag = false;
			m_fStableTime = 0f;
			SodaUtil.useRemovePropInKey(nKey, true);
			m_GameSceneUI.useGameItem();
		}
		#endregion

		#region blockers, creatures, shuffle and bonus
		private void initSpriteMaterials()
		{
			m_customSpriteMaterial = new Material(Shader.Find("Sprites/Custom"));
			m_spriteDefaultMaterial = new Material(Shader.Find("Sprites/Default"));
		}

		/// <summary>
		/// What the level places besides plain tiles: each wheel tile (the top-left cell of its
		/// 2x2) becomes a WHEEL, each group of touching bear cells a BEAR; wheels and gingermen
		/// put on their effect objects, and placed nuts count as nuts on the board.
		/// </summary>
		private void initLevelObjects()
		{
			TileLayer wheelLayer = m_dictTileLayers["wheel"];
			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile wheelTile = wheelLayer.Tiles[i];
				if (wheelTile != null)
				{
					WHEEL wheel = new WHEEL();
					wheel.useGrids.Add(new Grid(wheelTile.m_nRow, wheelTile.m_nCol));
					wheel.useGrids.Add(new Grid(wheelTile.m_nRow - 1, wheelTile.m_nCol));
					wheel.useGrids.Add(new Grid(wheelTile.m_nRow, wheelTile.m_nCol + 1));
					wheel.useGrids.Add(new Grid(wheelTile.m_nRow - 1, wheelTile.m_nCol + 1));
					m_wheels.Add(wheel);
					wheelTile.playWheelDefaultAction();
				}
				Tile tile = elemLayer.Tiles[i];
				if (tile == null)
				{
					continue;
				}
				if (tile.m_strTag.Contains("nut"))
				{
					addCurLevelNuts(tile.m_strTag);
				}
				tile.playGingermanBreath();
			}
			initBears();
		}

		private void initBears()
		{
			TileLayer bearLayer = m_dictTileLayers["bear"];
			int nWidth = (int)MapSize.x;
			bool[] bSeen = new bool[bearLayer.Tiles.Length];
			for (int i = 0; i < bearLayer.Tiles.Length; i++)
			{
				if (bearLayer.Tiles[i] == null || bSeen[i])
				{
					continue;
				}
				BEAR bear = new BEAR(false);
				int nMinRow = int.MaxValue, nMinCol = int.MaxValue, nMaxRow = -1, nMaxCol = -1;
				Stack<int> keys = new Stack<int>();
				keys.Push(i);
				bSeen[i] = true;
				while (keys.Count > 0)
				{
					int nKey = keys.Pop();
					int nRow = nKey / nWidth;
					int nCol = nKey % nWidth;
					bear.useGrids.Add(new Grid(nRow, nCol));
					nMinRow = System.Math.Min(nMinRow, nRow);
					nMaxRow = System.Math.Max(nMaxRow, nRow);
					nMinCol = System.Math.Min(nMinCol, nCol);
					nMaxCol = System.Math.Max(nMaxCol, nCol);
					int[] sideKeys = { nCol > 0 ? nKey - 1 : -1, nCol < nWidth - 1 ? nKey + 1 : -1, nKey - nWidth, nKey + nWidth };
					foreach (int nSide in sideKeys)
					{
						if (nSide >= 0 && nSide < bSeen.Length && !bSeen[nSide] && bearLayer.Tiles[nSide] != null)
						{
							bSeen[nSide] = true;
							keys.Push(nSide);
						}
					}
				}
				bear.grid = new Grid(nMinRow, nMinCol);
				bear.width = nMaxCol - nMinCol + 1;
				bear.height = nMaxRow - nMinRow + 1;
				bear.bHorizontalFlag = bear.width > bear.height;
				bear.fCenterCol = (nMinCol + nMaxCol) / 2f;
				bear.fCenterRow = (nMinRow + nMaxRow) / 2f;
				m_bears.Add(bear);
			}
		}

		/// <summary>
		/// The step's work on the other layers: marked blockers take their hit, nuts that reached
		/// the end of their drop chain are collected, bears whose cells are clear are found.
		/// Returns whether anything changed.
		/// </summary>
		private bool updateBlockers()
		{
			bool bBusy = false;
			foreach (string strName in HIT_LAYER_NAMES)
			{
				TileLayer layer = m_dictTileLayers[strName];
				for (int i = 0; i < layer.Tiles.Length; i++)
				{
					Tile tile = layer.Tiles[i];
					if (tile != null && tile.m_bIsNeedRemove)
					{
						hitLayerTile(layer, tile);
						bBusy = true;
					}
				}
			}

			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile tile = elemLayer.Tiles[i];
				if (tile != null && tile.m_strTag.Contains("nut") && tile.m_bStableFlag && tile.m_dropPath.Count == 0
					&& SodaUtil.getNextDirKey(tile.m_nRow, tile.m_nCol) < 0)
				{
					removeTile(tile.gameObject);
					bBusy = true;
				}
			}

			SodaUtil.CheckBearFlag();
			TileLayer bearLayer = m_dictTileLayers["bear"];
			foreach (BEAR bear in m_bears)
			{
				Grid grid = bear.useGrids[0];
				if (!bear.bFindFlag || bearLayer.Tiles[(int)(MapSize.x * grid.nRow + grid.nCol)] == null)
				{
					continue;
				}
				foreach (Grid bearGrid in bear.useGrids)
				{
					Tile tile = bearLayer.Tiles[(int)(MapSize.x * bearGrid.nRow + bearGrid.nCol)];
					bearLayer.Tiles[(int)(MapSize.x * bearGrid.nRow + bearGrid.nCol)] = null;
					LeanTween.scale(tile.gameObject, new Vector3(0.1f, 0.1f, 1f), 0.3f);
					Destroy(tile.gameObject, 0.3f);
				}
				Vector2 centre = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(bear.fCenterCol, bear.fCenterRow));
				ParticleEffectObj.Show("saverabbit" + System.Math.Min(bear.width, bear.height) + System.Math.Max(bear.width, bear.height), centre).delayRemoveEffect(1f);
				addScore(SodaUtil.getScore("bear"));
				addTargetNum("bear", 1);
				bBusy = true;
			}
			return bBusy;
		}

		/// <summary>
		/// One hit on a marked blocker: a layered one (ice, cookie, trans, coc) loses a level,
		/// the last level and the one-hit blockers (net, netTerrain, blackcoc) go and count. A hit
		/// chocolate or slime stops its growth after this move.
		/// </summary>
		private void hitLayerTile(TileLayer layer, Tile tile)
		{
			string strTag = tile.gameObject.tag;
			if (strTag == "blackcoc")
			{
				m_bDelBlackCocFlag = true;
			}
			else if (strTag.StartsWith("coc"))
			{
				m_bDelWhiteCocFlag = true;
			}
			else if (strTag == "netTerrain")
			{
				m_bRemoveNetTerrainFlag = true;
			}
			playBreakSound(strTag);

			string strLowerTag = getLowerLevelTag(strTag);
			if (strLowerTag == null)
			{
				removeTile(tile.gameObject);
				return;
			}
			// Its break effect by tag (removeTile shows it for a blocker that goes).
			ParticleEffectObj.CreateAndShow(tile, enumParticleEffectType.EnumPSEffectType_DelElem).delayRemoveEffect(1f);
			addScore(SodaUtil.getScore(strTag));
			placeLayerTile(layer, (int)(MapSize.x * tile.m_nRow + tile.m_nCol), strLowerTag);
		}

		/// <summary>
		/// The tag one level down (cookie3 gives cookie2), or null for a last level or a one-hit
		/// blocker.
		/// </summary>
		public static string getLowerLevelTag(string strTag)
		{
			foreach (string strBase in LAYERED_TAGS)
			{
				int nLevel;
				if (strTag.StartsWith(strBase) && int.TryParse(strTag.Substring(strBase.Length), out nLevel) && nLevel > 1)
				{
					return strBase + (nLevel - 1);
				}
			}
			return null;
		}

		private void playBreakSound(string strTag)
		{
			if (strTag.StartsWith("net"))
				AudioManager.instance.PlayNetBreakSound();
			else if (strTag.StartsWith("trans"))
				AudioManager.instance.PlayBeeGlueSound();
			else if (strTag.StartsWith("cookie"))
				AudioManager.instance.PlayBoxBreakSound();
			else if (strTag.Contains("coc"))
				AudioManager.instance.PlayChocolateBreakSound();
			else if (strTag.StartsWith("ice"))
				AudioManager.instance.PlayIceBreakSound(1);
		}

		/// <summary>
		/// Nuts of the tag on the board now: the spawn rule compares it with the level's limit
		/// and with the goal still to collect.
		/// </summary>
		public int getCurLevelNuts(string strTag)
		{
			int nCount;
			m_dictCurNuts.TryGetValue(strTag, out nCount);
			return nCount;
		}

		public void addCurLevelNuts(string strTag)
		{
			m_dictCurNuts[strTag] = getCurLevelNuts(strTag) + 1;
		}

		private void removeCurLevelNut(string strTag)
		{
			m_dictCurNuts[strTag] = System.Math.Max(0, getCurLevelNuts(strTag) - 1);
		}

		/// <summary>
		/// A wheel piece has reached its new corner: object[2]{Tile, TILEPOINT corner}.
		/// </summary>
		public void delayResetScale(object obj)
		{
			object[] objs = obj as object[];
			Tile tile = objs[0] as Tile;
			TILEPOINT corner = objs[1] as TILEPOINT;
			if (tile == null)
			{
				return;
			}
			tile.transform.localScale = new Vector3(1f, 1f, 1f);
			tile.transform.position = corner.pos;
			tile.m_bStableFlag = true;
		}

		/// <summary>
		/// Slime covers the cell's element, which stays under it.
		/// </summary>
		public void handleGrowNetTerrain(int nKey)
		{
			placeLayerTile(m_dictTileLayers["netTerrain"], nKey, "netTerrain");
		}

		/// <summary>
		/// coc2 thickens the coc1 on the cell; coc1 and blackcoc take the cell of its element.
		/// </summary>
		public void handleGrowCOC(int nKey, string strTag)
		{
			if (strTag != "coc2")
			{
				TileLayer elemLayer = m_dictTileLayers["elem"];
				Tile tile = elemLayer.Tiles[nKey];
				if (tile != null)
				{
					elemLayer.Tiles[nKey] = null;
					tile.m_bHasRemoved = true;
					if (tile.m_strTag.Contains("nut"))
					{
						removeCurLevelNut(tile.m_strTag);
					}
					Destroy(tile.gameObject);
				}
			}
			placeLayerTile(m_dictTileLayers["coc"], nKey, strTag);
		}

		/// <summary>
		/// The second half of a shuffle flight, object[]{Tile, TILEPOINT scatter, TILEPOINT
		/// final}: after the delay the tile flies to its final place.
		/// </summary>
		public void delayShuffle(object obj, float fDelay)
		{
			StartCoroutine(shuffleToFinal(obj as object[], fDelay));
		}

		private IEnumerator shuffleToFinal(object[] objs, float fDelay)
		{
			yield return new WaitForSeconds(fDelay);
			Tile tile = objs[0] as Tile;
			TILEPOINT final = objs[2] as TILEPOINT;
			if (tile == null)
			{
				yield break;
			}
			float fTime = SodaUtil.getShuffleTime1(Vector3.Distance(tile.transform.position, final.pos));
			LeanTween.move(tile.gameObject, final.pos, fTime).setOnComplete(SodaUtil.resetShuffleTileFlag).setOnCompleteParam(tile.gameObject);
		}

		/// <summary>
		/// A plain element (one of the six base tags, no special piece) that can move.
		/// </summary>
		public bool isBaseElem(int nKey)
		{
			Tile tile = m_dictTileLayers["elem"].Tiles[nKey];
			if (tile == null || tile.m_bIsNeedRemove || tile.m_enumPropType != enumPROPTYPE.PropType_NULL || !tile.isCanMove())
			{
				return false;
			}
			List<TileData> baseList = m_tileSetManager.TileSets[0].TileList;
			for (int i = 0; i < 6 && i < baseList.Count; i++)
			{
				if (baseList[i].Tag == tile.m_strTag)
				{
					return true;
				}
			}
			return false;
		}

		public void getAllBasicTiles(ref List<Tile> tiles)
		{
			tiles.Clear();
			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				if (isBaseElem(i))
				{
					tiles.Add(elemLayer.Tiles[i]);
				}
			}
		}

		/// <summary>
		/// A settled board with no move reshuffles its plain elements. Returns whether it did.
		/// </summary>
		private bool reshuffleIfStuck()
		{
			Tile tile1, tile2;
			if (m_enumGameStatus != enumGameStatus.STATUS_RUNNING || SodaUtil.isMatch3Enable(out tile1, out tile2, true))
			{
				return false;
			}
			return shuffleBoard();
		}

		/// <summary>
		/// Pairs the plain elements at random and swaps each pair, until the board has a move and
		/// no ready line or square; then the pairs fly to their new places (ShuffleSwapTwoTile,
		/// the odd one out ShuffleSingleTile). Returns false when no such arrangement was found.
		/// </summary>
		private bool shuffleBoard()
		{
			List<Tile> tiles = new List<Tile>();
			getAllBasicTiles(ref tiles);
			if (tiles.Count < 2)
			{
				return false;
			}
			for (int nTry = 0; nTry < SHUFFLE_TRIES; nTry++)
			{
				for (int i = tiles.Count - 1; i > 0; i--)
				{
					int j = Random.Range(0, i + 1);
					Tile tmp = tiles[i];
					tiles[i] = tiles[j];
					tiles[j] = tmp;
				}
				for (int i = 0; i + 1 < tiles.Count; i += 2)
				{
					Tile tile1 = tiles[i];
					Tile tile2 = tiles[i + 1];
					SodaUtil.swapTileInMemory(ref tile1, ref tile2);
				}
				Tile hint1, hint2;
				if (isQuietBoard() && SodaUtil.isMatch3Enable(out hint1, out hint2, false))
				{
					for (int i = 0; i + 1 < tiles.Count; i += 2)
					{
						Tile tile1 = tiles[i];
						Tile tile2 = tiles[i + 1];
						SodaUtil.ShuffleSwapTwoTile(ref tile1, ref tile2);
					}
					if (tiles.Count % 2 == 1)
					{
						Tile tile = tiles[tiles.Count - 1];
						SodaUtil.ShuffleSingleTile(ref tile);
					}
					m_bGridStableFlag = false;
					m_fStableTime = 0f;
					showPop("pop_nomatches");
					return true;
				}
				for (int i = 0; i + 1 < tiles.Count; i += 2)
				{
					Tile tile1 = tiles[i];
					Tile tile2 = tiles[i + 1];
					SodaUtil.swapTileInMemory(ref tile1, ref tile2);
				}
			}
			return false;
		}

		private bool isQuietBoard()
		{
			TileLayer elemLayer = m_dictTileLayers["elem"];
			List<Tile> square = new List<Tile>();
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile tile = elemLayer.Tiles[i];
				if (tile != null && (SodaUtil.checkSelfMatch(tile) || SodaUtil.getSquareChain(ref tile, ref square)))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The leftover-move chain's timer: after the delay the next move becomes a line piece.
		/// </summary>
		public void handleMovesToPropTimer(float fDelay, List<Tile> allBasicTiles, List<int> randomIndexs, int nIndex)
		{
			m_nMovesToPropTimers++;
			StartCoroutine(movesToPropTimer(fDelay, allBasicTiles, randomIndexs, nIndex));
		}

		private IEnumerator movesToPropTimer(float fDelay, List<Tile> allBasicTiles, List<int> randomIndexs, int nIndex)
		{
			yield return new WaitForSeconds(fDelay);
			SodaUtil.handleMovesToProp(allBasicTiles, randomIndexs, nIndex);
			m_nMovesToPropTimers--;
			if (m_nMovesToPropTimers == 0)
			{
				// The chain is over: the next settle fires the pieces.
				m_bGridStableFlag = false;
				m_fStableTime = 0f;
			}
		}

		/// <summary>
		/// Each settle after a won level: once the leftover moves are converted, every special
		/// piece that can fire is fired (useAutoProp), again after each settle while any is left;
		/// then the level-complete panel opens.
		/// </summary>
		private void updateLevelEnd()
		{
			if (!m_bBonusTime || m_bLevelCompleteShown || m_nMovesToPropTimers > 0)
			{
				return;
			}
			if (!m_bUseAutoPropFinished || hasPropToFire())
			{
				m_bAutoRowProp = true;
				SodaUtil.useAutoProp();
				if (!m_bGridStableFlag)
				{
					return;
				}
			}
			m_bLevelCompleteShown = true;
			showLevelComplete();
		}

		private bool hasPropToFire()
		{
			TileLayer elemLayer = m_dictTileLayers["elem"];
			for (int i = 0; i < elemLayer.Tiles.Length; i++)
			{
				Tile tile = elemLayer.Tiles[i];
				if (tile != null && tile.isCanMoveProp() && !tile.m_bIsNeedRemove)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A settled board's idle animations: a nut wobbles, a gingerman blinks, now and then.
		/// </summary>
		private void updateIdle()
		{
			if (m_bGridStableFlag && !m_bLevelEnd)
			{
				SodaUtil.NutRandomAni();
				SodaUtil.gingerManRandomBlink();
			}
		}
		#endregion
	}
}
