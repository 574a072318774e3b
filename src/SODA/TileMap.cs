using UnityEngine;
using System.Collections.Generic;

namespace SODA
{
	/// <summary>
	/// The board controller on "LevelDataScene". Members only, so the board code compiles; the
	/// board issue writes its behaviour.
	/// </summary>
	public class TileMap : MonoBehaviour
	{
		public Vector2 MapSize;
		public Vector2 TileSize = new Vector2(1f, 1f);
		public Dictionary<string, TileLayer> m_dictTileLayers = new Dictionary<string, TileLayer>();
		public List<TileLayer> TileLayers = new List<TileLayer>();
		public TileSetManager m_tileSetManager = new TileSetManager();
		public Dictionary<string, List<Tile>> m_dictTilesDir = new Dictionary<string, List<Tile>>();
		public List<Across> m_acrossVector = new List<Across>();
		public List<BEAR> m_bears = new List<BEAR>();
		public List<WHEEL> m_wheels = new List<WHEEL>();
		public int m_nLevelID;
		public int m_nCurMoves;
		public int m_nAutoMatchNum;
		public enumGameStatus m_enumGameStatus = enumGameStatus.STATUS_RUNNING;
		public Material m_customSpriteMaterial;
		public Material m_spriteDefaultMaterial;
		public GameObject m_objEffectDir;
		public GameSceneUIScript m_GameSceneUI;

		public bool m_bGridStableFlag;
		public float m_fStableTime;
		public bool m_bUseFishPropTime;
		public bool m_bCheckUseProp5;
		public bool m_bTwoProp5Time;
		public bool m_bSwapTwoProp6Flag;
		public bool m_bRemoveNetTerrainFlag;
		public bool m_bDelBlackCocFlag;
		public bool m_bDelWhiteCocFlag;
		public bool m_bPlayLandedSound;
		public bool m_bAutoRowProp;
		public bool m_bUseAutoPropFinished;
		public bool m_bGuidTime;

		public static TileMap GetInstance()
		{
			return SodaUtil.m_tileMapInstance;
		}

		void Awake()
		{
			SodaUtil.InitTileMapInstance(this);
		}

		public int getCurLevelNuts(string strTag) { return 0; }
		public void addCurLevelNuts(string strTag) { }
		public int getRestTargetNum(string strTag) { return 0; }
		public bool isTargetType(string strTag) { return false; }
		public void rewardPropElems(ref List<Tile> chain, bool bFlag) { }
		public void removeTile(GameObject go) { }
		public void scaleTileAnimation(GameObject go) { }
		public void delayResetScale(object obj) { }
		public void removeProp5(object obj) { }
		public void delayRemoveProp5Target(Tile tile, float fTime) { }
		public void delaySetElemStableFlag(float fTime, Tile tile) { }
		public void addBombBlastEffect(Tile tile) { }
		public void handleProp55Timer(float fTime, int nRadius, int nCol, int nRow) { }
		public void addCollectTargetNum(string strKey, int nAddCur, int nAddMax) { }
		public void setCurCollectTargetNum(string strKey, int nCur, int nMax) { }
		public void handleGrowNetTerrain(int nKey) { }
		public void handleGrowCOC(int nKey, string strTag) { }
		public void delayShuffle(object obj, float fTime) { }
		public bool isBaseElem(int nKey) { return false; }
		public void getAllBasicTiles(ref List<Tile> listTiles) { }
		public void handleMovesToPropTimer(float fTime, List<Tile> listTiles, List<int> listIndexs, int nIndex) { }
		public void addScore(int nScore) { }
		public void add5MovesPlayOn() { }
	}
}
