/*
 * Each board piece carries this component, which holds the piece's grid cell, its logic tag, its
 * prop type and a set of state flags, and answers board questions by reading several layers
 * fetched by name ("elem", "trans", "net", "netTerrain", "cookie", "coc", "ice"). Every layer
 * lookup uses the key MapSize.x * row + col. A fall works in three steps: initDropPath walks the
 * grid from the piece's cell and collects world-space waypoints in m_dropPath; drop turns those
 * waypoints into a timed LeanTween bezier move; setDropPathComplete snaps the piece into place,
 * clears the path and starts a bounce built from chained scale callbacks. Gingerman and wheel
 * pieces hide their own GameObject and hand their visuals to a separate effect object. State
 * shared with the rest of the board goes through the TileMap instance flags m_bGridStableFlag and
 * m_bPlayLandedSound.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

namespace SODA
{
public class Tile : MonoBehaviour
{
    /// <summary>
    /// Logic tag read by initSameKindSubTag, isSameKind, isGridElem and getRewardPropTag. It is
    /// separate from the Unity gameObject.tag, which isGingerman, isWheel and isBottleElem read
    /// instead.
    /// </summary>
    public string m_strTag = "Untagged";
	/// <summary>
	/// initSameKindSubTag fills this field, so call it after m_strTag and m_enumPropType are set.
	/// isSameKind compares this value between two tiles.
	/// </summary>
	public string m_strSamekindSubTag = string.Empty;
	public float m_fSortValue;
	public int m_nRoundx;
	public int m_nRoundy;
	/// <summary>
	/// Grid coordinates of the piece. Layer keys are MapSize.x * m_nRow + m_nCol; for example, on a
	/// board 9 wide, row 2 col 3 gives key 21. drop and initDropPath rewrite both values when the
	/// piece moves to a new cell.
	/// </summary>
	public int m_nRow;
	public int m_nCol;
	public int m_nFallIndex = -1;
	/// <summary>
	/// drop clears this flag when a fall starts, and setDropPathComplete sets it back to true when
	/// the piece lands.
	/// </summary>
	public bool m_bStableFlag = true;
    public string m_dirTag = string.Empty;
    public bool m_bUpdateGingermanFlag = true;
	public bool m_bIsNeedRemove = false;
	public bool m_bHasRemoved = false;
	public bool m_bFishTarget = false;
    /// <summary>
    /// World-space waypoints of the current fall. Index 0 is the starting cell and the last entry
    /// is the destination. initDropPath appends to it, drop reads it, and setDropPathComplete
    /// clears it.
    /// </summary>
    public List<Vector2> m_dropPath = new List<Vector2>();
    public bool m_bGridElemFlag = true;
    /// <summary>
    /// drop resets this index to 1 each time a fall begins.
    /// </summary>
    public int m_nCurDropPathIndex = 0;
    /// <summary>
    /// Start speed and constant acceleration, in world units per second, used by drop to compute
    /// the fall's duration.
    /// </summary>
    private float m_fDropSpeed = 3.2f;
    private float m_fAcc = 5.25f;
	public enumPROPTYPE m_enumPropType = enumPROPTYPE.None;
    public enumPROPTYPE m_enumRewardPropType = enumPROPTYPE.None;
    public bool m_bRemoveAll = false;
    public bool m_bMatch3RemoveFlag = false;

	public bool m_bUseProp5Complete = true;
	public bool m_bMovePropElemComplete = true;
    public bool m_bEnableDelScale = true;
    public bool m_bPlayDelElemEffect = true;

	public bool m_bInitWheelFlag = false;
	/// <summary>
	/// Created once by playWheelDefaultAction. playWheelRotateEffect does nothing while this is
	/// null.
	/// </summary>
	private WheelEffectObj m_wheelEffect = null;
	public bool m_bInitGingermanFlag = false;
	/// <summary>
	/// Created once by playGingermanBreath. The jump and blink methods return silently while this
	/// is null.
	/// </summary>
	private GingermanEffectObj m_gingermanEffect = null;

	public bool m_bUsedProp5Flag = false;
	/// <summary>
	/// Tile that replaces this one when prop 5 is used. When it is null, useProp5ReplaceProp only
	/// animates this tile.
	/// </summary>
	public Tile m_useProp5ReplaceProp = null;

    /// <summary>
    /// Set only after a replacement has actually run, so the swap in useProp5ReplaceProp happens at
    /// most once per tile.
    /// </summary>
    private bool m_bProp5ReplaceFlag = false;
	public bool m_bHasRewardProp = false;
    public bool m_bEnableBounceFlag = true;

	/// <summary>
	/// Marks prop 5 use as complete. If the cell is not covered by net, netTerrain, trans or cookie
	/// (see isCanMove), it plays the scale animation on the replacement tile if there is one,
	/// otherwise on this tile. It then swaps in the replacement. With no replacement the guard flag
	/// stays false, so a later call runs this again.
	/// </summary>
	public void useProp5ReplaceProp()
	{
		if(m_bProp5ReplaceFlag)
			return;
		m_bUseProp5Complete = true;

		if(isCanMove())
		{	
			if(null==m_useProp5ReplaceProp)
			{
				//scaleElem hit
				TileMap.GetInstance().scaleTileAnimation(gameObject);
			}else{
				TileMap.GetInstance().scaleTileAnimation(m_useProp5ReplaceProp.gameObject);
			}
		}

		if(null==m_useProp5ReplaceProp)
			return;
		
		// The replacement is passed by ref, so the helper may change which tile the field points
		// to. The next line uses the field's value after the call.
		SodaUtil.replaceTileSrcToDes(this, ref m_useProp5ReplaceProp);
		m_useProp5ReplaceProp.m_bUseProp5Complete = true;
		m_bProp5ReplaceFlag = true;
	}
	
	/// <summary>
	/// A squash-and-stretch in three chained tweens: scale to 0.9x1.1 over 0.1s, then 1.1x0.9 over
	/// 0.2s, then back to 1 over 0.1s, about 0.4s in all. It does nothing while any tween is
	/// running on this object, so repeated calls or a fall in progress do not stack with it.
	/// </summary>
	public void playNutAni()
    {
        bool bTween = LeanTween.isTweening(gameObject);
        if (true == bTween)
            return;

        Vector3 scaleVal1 = new Vector3(0.9f, 1.1f, 1);
        LTDescr ltdescr;
        ltdescr = LeanTween.scale(gameObject, scaleVal1, 0.1f);
        ltdescr.setOnComplete(nutAniScale1).setOnCompleteParam(gameObject);
    }
    /// <summary>
    /// Completion callback. It continues only if the passed object still carries a Tile, then
    /// tweens this tile's own GameObject.
    /// </summary>
    private void nutAniScale1(System.Object obj)
    {
        GameObject gameObject = obj as GameObject;
        Tile tile = gameObject.GetComponent(typeof(Tile)) as Tile;
        if (null == tile)
            return;

        Vector3 scaleVal2 = new Vector3(1.1f, 0.9f, 1);
        LTDescr ltdescr;
        ltdescr = LeanTween.scale(this.gameObject, scaleVal2, 0.2f);
        ltdescr.setOnComplete(nutAniScale2).setOnCompleteParam(this.gameObject);
    }
    /// <summary>
    /// Last step of the nut animation: restores normal scale.
    /// </summary>
    private void nutAniScale2(System.Object obj)
    {
        GameObject gameObject = obj as GameObject;
        Tile tile = gameObject.GetComponent(typeof(Tile)) as Tile;
        if (null == tile)
            return;
        Vector3 scaleDefault = new Vector3(1, 1, 1);
        LeanTween.scale(this.gameObject, scaleDefault, 0.1f);
    }

    /// <summary>
    /// Plays the jump animation on the effect object without moving it.
    /// </summary>
    public void playGingermanJump0()
    {
        if (null == m_gingermanEffect)
            return;

        m_gingermanEffect.playGingermanEffect(enumGingermanEffectType.EnumGingermanEffectType_Jump);
    }

    /// <summary>
    /// Runs only for objects whose Unity tag marks them as gingerman, and only once per tile. It
    /// hides this GameObject and creates the effect object that stands in for it on screen, after
    /// which the other gingerman methods take effect.
    /// </summary>
    public void playGingermanBreath()
    {
        if (false == isGingerman())
            return;
        if (true == m_bInitGingermanFlag)
            return;

        m_bInitGingermanFlag = true;

        gameObject.SetActive(false);

        m_gingermanEffect = GingermanEffectObj.CreateAndShow(this);
    }

	public void playGingermanBlink()
    {
        if (null == m_gingermanEffect)
            return;

        enumGingermanEffectType blinkType = enumGingermanEffectType.EnumGingermanEffectType_Blink;
        // Random.Range with int bounds excludes the maximum, so nRand is 0 to 99. Values 0 to 49
        // (half the range) choose Blink_1 instead of Blink.
        int nRand = UnityEngine.Random.Range(0, 100);
        if (nRand < 50)
            blinkType = enumGingermanEffectType.EnumGingermanEffectType_Blink_1;

        m_gingermanEffect.playGingermanEffect(blinkType);
    }
    

    /// <summary>
    /// Plays the jump animation and moves the effect object, not this hidden tile's GameObject, to
    /// desPos over ftime seconds.
    /// </summary>
    public void playGingermanJump(Vector3 srcPos, Vector3 desPos, float ftime)
    {
        if (null == m_gingermanEffect)
            return;

		m_gingermanEffect.playGingermanEffect(enumGingermanEffectType.EnumGingermanEffectType_Jump);

        GameObject goGingermanEffect = m_gingermanEffect.getEffectGO();
        LeanTween.move(goGingermanEffect, desPos, ftime);
    }

    /// <summary>
    /// Both substrings may appear anywhere in the Unity tag, in any order.
    /// </summary>
    public bool isGingerman()
    {
        string strTag = this.gameObject.tag;
        if (strTag.Contains("elem") && strTag.Contains("man"))
            return true;
        return false;
    }

    /// <summary>
    /// Returns true when the trans layer holds a tile at this piece's cell. Expects the "trans"
    /// layer to exist.
    /// </summary>
    public bool isCoveredByTrans()
    {
        TileLayer transLayer = SodaUtil.getLayerByName("trans");
        int key = (int)(TileMap.GetInstance().MapSize.x * m_nRow + m_nCol);
        Tile tempTile = transLayer.Tiles[key];
        if(null!=tempTile)
            return true;
        return false;
    }
   
    /// <summary>
    /// Same pattern as playGingermanBreath: only for wheel-tagged objects, only once per tile, and
    /// it hides this GameObject behind the created effect.
    /// </summary>
    public void playWheelDefaultAction()
    {
        if (false == isWheel())
            return;

        if (true == m_bInitWheelFlag)
            return;

        m_bInitWheelFlag = true;

        gameObject.SetActive(false);

        m_wheelEffect = WheelEffectObj.CreateAndShow(this);        
    }

    public void playWheelRotateEffect()
    {
        if (null == m_wheelEffect)
            return;

        m_wheelEffect.playWheelRotateEffect();
    }

    public bool isWheel()
    {
        string strTag = this.gameObject.tag;
        if (strTag.Contains("wheel"))
            return true;
        return false;
    }

    /// <summary>
    /// The rules run in order and later matches overwrite earlier ones. Each search runs on the
    /// full m_strTag, not on the result of the previous rule. For example, "elem_5" is first set to
    /// empty, then the underscore rule gives "elem". "red_man" gives "red" from the underscore,
    /// then "red_" from "man". "redbird" gives "red". A tag with none of these markers keeps itself
    /// as the subtag.
    /// </summary>
    public void initSameKindSubTag()
    {
		bool bSubTagSet = false;
		if( m_strTag == "elem_5")
		{
			m_strSamekindSubTag = string.Empty;
			bSubTagSet = true;
		}
		if(m_strTag.Contains("_T") && m_enumPropType == enumPROPTYPE.PropType_2T)
		{
			m_strSamekindSubTag = string.Empty;
			bSubTagSet = true;
		}
		if( m_strTag.Contains("nut") )
		{
			m_strSamekindSubTag = string.Empty;
			bSubTagSet = true;
		}

        int underscoreIndex = m_strTag.IndexOf('_');
        if (underscoreIndex != -1)
        {
            m_strSamekindSubTag = m_strTag.Substring(0, underscoreIndex);
            bSubTagSet = true;
        }

        int birdIndex = m_strTag.IndexOf("bird");
        if (birdIndex != -1)
        {
            m_strSamekindSubTag = m_strTag.Substring(0, birdIndex);
            bSubTagSet = true;
        }

        int manIndex = m_strTag.IndexOf("man");
        if (manIndex != -1)
        {
            m_strSamekindSubTag = m_strTag.Substring(0, manIndex);
            bSubTagSet = true;
        }

        if (false == bSubTagSet)
        {
            m_strSamekindSubTag = m_strTag;
        }
    }

    /// <summary>
    /// Rejects a pair in this order: the other tile is marked for removal or is mid-move; either
    /// cell is under a trans tile; either tag contains "nut"; either tag is "elem_5"; either tile
    /// has prop 5 or 2T. After that, equal tags match, equal subtags match, and a tag contained in
    /// the other matches. Both tiles need initSameKindSubTag to have run; otherwise their empty
    /// default subtags compare equal.
    /// </summary>
    public bool isSameKind(Tile tile)
    {
        if (tile.m_bIsNeedRemove)
            return false;
        if (tile.m_bMovePropElemComplete == false)
            return false;

        TileLayer transLayer = SodaUtil.getLayerByName("trans");
        int key = (int)(SodaUtil.m_tileMapInstance.MapSize.x * m_nRow + m_nCol);
        Tile tempTile = transLayer.Tiles[key];
        if(null!=tempTile)
        {
            return false;
        }

        int key2 = (int)(SodaUtil.m_tileMapInstance.MapSize.x * tile.m_nRow + tile.m_nCol);
        Tile tempTile2 = transLayer.Tiles[key2];
        if (null != tempTile2)
        {
            return false;
        }

        if ( m_strTag .Contains("nut")|| tile.m_strTag.Contains("nut"))
        {
            return false;
        }
       
        if (m_strTag == "elem_5" || tile.m_strTag == "elem_5")
            return false;

		if (tile.m_enumPropType == enumPROPTYPE.PropType_5 || m_enumPropType == enumPROPTYPE.PropType_5)
			return false;
		if (tile.m_enumPropType == enumPROPTYPE.PropType_2T || m_enumPropType == enumPROPTYPE.PropType_2T)
			return false;

		if (m_strTag == tile.m_strTag)
		{
			if(m_strSamekindSubTag == string.Empty || tile.m_strSamekindSubTag == string.Empty)
			{
				// Only a diagnostic log. Equal tags still return true.
				Debug.Log("---errorBug..--Refactoring code---- del:m_strSamekindSubTag & m_bMovePropElemComplete!! ");
			}
			return true;
		}
        if (m_strSamekindSubTag == tile.m_strSamekindSubTag)
            return true;

        // Substring matching either way. For example, "red" and "red_4V" count as the same kind.
        if (m_strTag.Contains(tile.m_strTag))
            return true;
        if (tile.m_strTag.Contains(m_strTag))
            return true;
        return false;
    }

    /// <summary>
    /// Checks the tiles stored at this cell in seven layers, in the order elem, coc, ice, net,
    /// netTerrain, trans, cookie. Returns true as soon as any of them has m_bFishTarget set. All
    /// seven layers are expected to exist.
    /// </summary>
    public bool isFishTargetGrid()
    {
        TileLayer elemTileLayer = SodaUtil.getLayerByName("elem");

        TileLayer cocTileLayer = SodaUtil.getLayerByName("coc");
        TileLayer iceTileLayer = SodaUtil.getLayerByName("ice");
        TileLayer netTileLayer = SodaUtil.getLayerByName("net");
        TileLayer netTerrainTileLayer = SodaUtil.getLayerByName("netTerrain");
		TileLayer transTileLayer = SodaUtil.getLayerByName("trans");
		TileLayer cookieTileLayer = SodaUtil.getLayerByName("cookie");

        int key = (int)(TileMap.GetInstance().MapSize.x * m_nRow + m_nCol);
     
        Tile elemTile = elemTileLayer.Tiles[key];
        if (null != elemTile)
        {
            if (elemTile.m_bFishTarget)
                return true;
        }

        Tile cocTile = cocTileLayer.Tiles[key];
        if (null != cocTile)
        {
            if (cocTile.m_bFishTarget)
                return true;
        }

        Tile iceTile = iceTileLayer.Tiles[key];
        if (null != iceTile)
        {
            if (iceTile.m_bFishTarget)
                return true;
        }

        Tile netTile = netTileLayer.Tiles[key];
        if (null != netTile)
        {
            if (netTile.m_bFishTarget)
                return true;
        }

        Tile netTerrainTile = netTerrainTileLayer.Tiles[key];
        if (null != netTerrainTile)
        {
            if (netTerrainTile.m_bFishTarget)
                return true;
        }

        Tile transTile = transTileLayer.Tiles[key];
        if (null != transTile)
        {
            if (transTile.m_bFishTarget)
                return true;
        }

        Tile cookieTile = cookieTileLayer.Tiles[key];
        if (null != cookieTile)
        {
			if (cookieTile.m_bFishTarget)
                return true;
        }

        return false;
    }

    /// <summary>
    /// isGridElem reads m_strTag, while isBottleElem below reads the Unity gameObject.tag.
    /// </summary>
    public bool isGridElem()
    {
        return m_strTag.Contains("elem");
    }

    public bool isBottleElem()
    {
        string strTag = this.gameObject.tag;
        return strTag.Contains("_bottle");
    }

    /// <summary>
    /// The piece can move only when no net, netTerrain, trans or cookie tile sits on its cell. Ice
    /// and coc layers are not consulted here.
    /// </summary>
    public bool isCanMove()
    {
        TileLayer netTileLayer = SodaUtil.getLayerByName("net");
        TileLayer netTerrainTileLayer = SodaUtil.getLayerByName("netTerrain");
        TileLayer transTileLayer = SodaUtil.getLayerByName("trans");
        TileLayer cookieTileLayer = SodaUtil.getLayerByName("cookie");

        int key = (int)(TileMap.GetInstance().MapSize.x * m_nRow + m_nCol);
        Tile netTile = netTileLayer.Tiles[key];
        if(null!=netTile)
            return false;
        Tile netTerrainTile = netTerrainTileLayer.Tiles[key];
        if (null != netTerrainTile)
            return false;
        Tile transTile = transTileLayer.Tiles[key];
        if (null != transTile)
            return false;
        Tile cookieTile = cookieTileLayer.Tiles[key];
        if (null != cookieTile)
            return false;
        return true;
    }

    /// <summary>
    /// Only pieces that carry a prop, and whose cell passes isCanMove, qualify.
    /// </summary>
    public bool isCanMoveProp()
    {
        if (enumPROPTYPE.None == m_enumPropType)
            return false;

        return isCanMove();
    }

    /// <summary>
    /// Returns an empty string when no reward prop is set. Otherwise it cuts m_strTag at the first
    /// underscore, then before "man", then before "bird". Here each cut works on the already
    /// shortened string, unlike initSameKindSubTag. Then it appends the prop suffix: "red_4V" with
    /// PropType_T becomes "red" and then "red_T"; "redbird" with PropType_4H becomes "red_4H".
    /// PropType_5 ignores the colour and gives "elem_5". Reward types not listed return the
    /// stripped base.
    /// </summary>
    public string getRewardPropTag()
    {
        if (enumPROPTYPE.None == m_enumRewardPropType)
            return string.Empty;

        string tempTag = m_strTag;
        int underscoreIndex = tempTag.IndexOf('_');
		if (underscoreIndex != -1)
		{
			tempTag = tempTag.Substring(0, underscoreIndex);
		}
		
        int manIndex = tempTag.IndexOf("man");
        if (manIndex != -1)
        {
            tempTag = tempTag.Substring(0, manIndex);
        }
        int birdIndex = tempTag.IndexOf("bird");
        if (birdIndex != -1)
        {
            tempTag = tempTag.Substring(0, birdIndex);
        }
        string tempRet = tempTag;
        switch (m_enumRewardPropType)
        {
            case enumPROPTYPE.PropType_5:
                tempRet = "elem_5";
                break;
            case enumPROPTYPE.PropType_T:
                tempRet += "_T";
                break;
            case enumPROPTYPE.PropType_2T:
                tempRet += "_T";
                break;
            case enumPROPTYPE.PropType_4V:
                tempRet += "_4V";
                break;
            case enumPROPTYPE.PropType_4H:
                tempRet += "_4H";
                break;
            case enumPROPTYPE.PropType_FISH:
                tempRet += "_fish";
                break;
        }

        return tempRet;
    }

    /// <summary>
    /// A piece cannot drop if the elem tile in its cell is itself a fish target, or if any coc,
    /// net, netTerrain, trans or cookie tile sits there. Each of those layers is null-checked, so a
    /// missing layer does not block the drop. The elem layer is expected to exist.
    /// </summary>
    public bool canDrop()
    {
        int key = (int)(SodaUtil.m_tileMapInstance.MapSize.x * m_nRow + m_nCol);
        TileLayer elemTileLayer = SodaUtil.getLayerByName("elem");

        //stop drop if grid catch elem which is fishTarget-grid 
        Tile elemTile = elemTileLayer.Tiles[key];
        if (null != elemTile)
        {
            if (true ==elemTile.m_bFishTarget)
            {
                return false;
            }
        }

        TileLayer cocTileLayer = SodaUtil.getLayerByName("coc");
		if(null != cocTileLayer)
        {
            Tile cocTile = cocTileLayer.Tiles[key];
            if (null != cocTile)
            {
                // A coc tile found under an elem tile is logged as an unexpected combination; the
                // method still returns false.
                Debug.Log("public bool canDrop() --coc&elem-- error!");
                return false;
            }
        }
        TileLayer netTileLayer = SodaUtil.getLayerByName("net");
		if (null != netTileLayer)
        {
            Tile netTile = netTileLayer.Tiles[key];
            if (null != netTile)
            {
                return false;
            }
        }
        TileLayer netTerrainTileLayer = SodaUtil.getLayerByName("netTerrain");
        if (null != netTerrainTileLayer)
        {
            Tile netTerrainTile = netTerrainTileLayer.Tiles[key];
            if (null != netTerrainTile)
            {
                return false;
            }
        }
        TileLayer transTileLayer = SodaUtil.getLayerByName("trans");
		if (null != transTileLayer)
        {
            Tile transTile = transTileLayer.Tiles[key];
            if (null != transTile)
            {
                return false;
            }
        }
        TileLayer cookieTileLayer = SodaUtil.getLayerByName("cookie");
		if (null != cookieTileLayer)
        {
            Tile cookieTile = cookieTileLayer.Tiles[key];
            if (null != cookieTile)
            {
                Debug.Log("public bool canDrop() --cookie&elem-- error!");
                return false;
            }
        }
        return true;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Legacy entry point: builds the path here and moves the elem layer entry itself.
	/// </summary>
	public void drop()
    {
        drop(false);
    }
    
    /// <summary>
    /// Returns without moving if the cell holds net, netTerrain, trans or cookie, or if any layer
    /// at the cell has a fish target; that last check runs through the elem tile at this key, which
    /// is normally this piece. When bNewFunc is true, the caller must already have run initDropPath
    /// with bNewDropFlag true, which fills m_dropPath and moves the layer entry.
    /// </summary>
    public void drop(bool bNewFunc)
    {
        TileLayer netTileLayer = SodaUtil.getLayerByName("net");
        TileLayer netTerrainTileLayer = SodaUtil.getLayerByName("netTerrain");
        TileLayer transTileLayer = SodaUtil.getLayerByName("trans");
        TileLayer cookieTileLayer = SodaUtil.getLayerByName("cookie");
        TileLayer elemTileLayer = SodaUtil.getLayerByName("elem");
        int key = (int)(SodaUtil.m_tileMapInstance.MapSize.x * m_nRow + m_nCol);
        Tile netTile = netTileLayer.Tiles[key];
        Tile netTerrainTile = netTerrainTileLayer.Tiles[key];
        Tile transTile = transTileLayer.Tiles[key];
        Tile cookieTile = cookieTileLayer.Tiles[key];
        Tile elemTile = elemTileLayer.Tiles[key];

        if ((null!=netTile)|| (null!=netTerrainTile) || (null!=transTile) || (null!=cookieTile) || elemTile.isFishTargetGrid())
        {
            return;
        }

        if (false == bNewFunc)
        {
            int tempRow = m_nRow; int tempCol = m_nCol;
            initDropPath(ref tempRow, ref tempCol);
        }
        int dropPathwidth = m_dropPath.Count;
        // A path with fewer than two points means there is nowhere to go.
        if (dropPathwidth <=1)//dropPath width must be >=2
            return;

        // Each segment's length is the larger of |dx| and |dy|, so a diagonal cell step counts the
        // same as a straight one. For example, (0,0)→(0,-2)→(1,-3) gives 2 + 1 = 3. Merged
        // collinear waypoints give the same total as the separate steps would.
        float totalSpace = 0;
      
        for (int u = 0; u <= dropPathwidth - 2; u++)
        {
            float disX = Mathf.Abs(m_dropPath[u + 1].x - m_dropPath[u].x);
            float disY = Mathf.Abs(m_dropPath[u + 1].y - m_dropPath[u].y);
            float maxVal = Mathf.Max(disX, disY);
            totalSpace += maxVal;
        }

        // Clears the board-wide stable flag and this piece's flag. setDropPathComplete only sets
        // the piece's own flag back.
        TileMap.GetInstance().m_bGridStableFlag = false;
        m_bStableFlag = false;

        // From s = v·t + a·t²/2 it follows that t = (-v + sqrt(v² + 2as)) / a. For s = 3, v = 3.2
        // and a = 5.25: sqrt(10.24 + 31.5) ≈ 6.461, so t ≈ 3.261 / 5.25 ≈ 0.62s. When |a| ≤ 0.01,
        // t = s / v, which would be 0.9375s. The easeInQuad curve then shapes the motion over that
        // duration.
        float time = totalSpace / ( m_fDropSpeed);
        if (Mathf.Abs(m_fAcc) > 0.01f)
        {
            float temp = m_fDropSpeed * m_fDropSpeed + 2 * m_fAcc * totalSpace;
            temp = Mathf.Pow(temp, 0.5f);
            time = -m_fDropSpeed + temp;
            time /= m_fAcc;
        }
        m_nCurDropPathIndex = 1;
        // Each segment becomes four control points p0, p0, p1, p1. LTBezierPath reads groups of
        // start, control, control and end, and repeating the endpoints as controls keeps every
        // segment straight. Three waypoints give 8 points. All points use z = -5.
        int count = (dropPathwidth-1)*4;
        Vector3[] pathArray = new Vector3[count];
        for (int i = 0; i < dropPathwidth - 1; i++)
        {
            Vector2 p0 = m_dropPath[i];
            Vector2 p1 = m_dropPath[i + 1];
            pathArray[i * 4] = new Vector3(p0.x, p0.y,-5.0f);
            pathArray[i * 4 + 1] = new Vector3(p0.x, p0.y, -5.0f);
            pathArray[i * 4 + 2] = new Vector3(p1.x, p1.y, -5.0f);
            pathArray[i * 4 + 3] = new Vector3(p1.x, p1.y, -5.0f);
        }
        LTBezierPath bezierPath = new LTBezierPath(pathArray);
        LTDescr lt = LeanTween.move(this.gameObject, bezierPath.pts, time).setEase(LeanTweenType.easeInQuad).setOrientToPath2d(false);
        lt.setOnComplete(setDropPathComplete).setOnCompleteParam(this.gameObject);
        // A brief 0.02s stretch during the fall. The landing code restores normal scale.
        LeanTween.scale(this.gameObject, new Vector3(0.97f, 1.04f, 1), 0.02f);
		// The elem layer is updated as the animation starts: the old slot is cleared and this
		// piece is written into the slot of the last waypoint. Board logic therefore sees the
		// piece at its destination while it is still moving.
		if(!bNewFunc)
		{	
			elemTileLayer.Tiles[key] = null;
			//----mName Fresh
			Vector2 worldpos = m_dropPath[dropPathwidth - 1];
			Vector2 grdindex = SodaUtil.TransformPositionToGridIndex(worldpos);
			int nkey = (int)(SodaUtil.m_tileMapInstance.MapSize.x * grdindex.y + grdindex.x);
			m_nRow = (int)grdindex.y;
			m_nCol = (int)grdindex.x;
			// The name follows the pattern Tile_col_row, so it tracks the new cell.
			this.name = "Tile_" + m_nCol + "_" + m_nRow;
			m_dirTag = SodaUtil.getDirTagByGrid(m_nRow, m_nCol);
			elemTileLayer.Tiles[nkey] = this;
			elemTileLayer.Tiles[nkey].m_bStableFlag = false;
		}
    }

    /// <summary>
    /// Offsets the piece by a direction that depends on the grid's drop direction: TB moves y by
    /// +0.105, BT moves y by -0.05, LR moves x by -0.05, RL moves x by +0.05. Any other direction
    /// gives a zero offset but still runs. The piece goes out and back along a two-segment linear
    /// path (8 control points) over 0.2s. Alongside it, a scale chain runs: 1.04x0.97 over 0.02s,
    /// then setDropScaleComplete1 and setDropScaleComplete2.
    /// </summary>
    public void bounce()
    {
        float width = 0;
        float length = 0;
        enumDropDir edir = SodaUtil.getGridDropDir(m_nRow, m_nCol);
        switch (edir)
        {
            case enumDropDir.DropDir_TB:      
                length = 0.105f;
                break;
            case enumDropDir.DropDir_BT:
                length = -0.05f;
                break;
            case enumDropDir.DropDir_LR:                   
                width = -0.05f;
                break;
            case enumDropDir.DropDir_RL:
                width = 0.05f;
                break;
            default:
                break;
        }

        Vector2 startPos = new Vector2(this.gameObject.transform.position.x , this.gameObject.transform.position.y);
        List<Vector2> bouncePath = new List<Vector2>();

        Vector2 tempPos1 = startPos;
        Vector2 tempPos2 = tempPos1 + new Vector2(width,length);

        bouncePath.Add(tempPos1);
        bouncePath.Add(tempPos2);
        bouncePath.Add(tempPos1);
        int count = 4*(bouncePath.Count-1);
        Vector3[] pathArray = new Vector3[count];
        for (int i = 0; i < bouncePath.Count - 1; i++)
        {
            Vector2 p0 = bouncePath[i];
            Vector2 p1 = bouncePath[i + 1];
            pathArray[i * 4] = new Vector3(p0.x, p0.y, -5.0f);
            pathArray[i * 4 + 1] = new Vector3(p0.x, p0.y, -5.0f);
            pathArray[i * 4 + 2] = new Vector3(p1.x, p1.y, -5.0f);
            pathArray[i * 4 + 3] = new Vector3(p1.x, p1.y, -5.0f);
        }

        LTBezierPath bezierPath = new LTBezierPath(pathArray);
        LeanTween.move(this.gameObject, bezierPath.pts, 0.2f).setEase(LeanTweenType.linear).setOrientToPath2d(false);
        LTDescr ltdescr = LeanTween.scale(this.gameObject, new Vector3(1.04f, 0.97f, 1), 0.02f);
        ltdescr.setOnComplete(setDropScaleComplete1).setOnCompleteParam(this.gameObject);
    }

    /// <summary>
    /// Landing callback. It marks the piece passed in as stable, then works on this instance's
    /// m_dropPath. It snaps the transform to the final waypoint; the cast from Vector2 sets z to 0,
    /// while the tween used z = -5. Then it clears the path for the next fall.
    /// </summary>
    public void setDropPathComplete(System.Object obj)
    {
        GameObject gameObject = obj as GameObject;
        if (null == gameObject)
            return;
        Tile tile = gameObject.GetComponent(typeof(Tile)) as Tile;
        if (null == tile)
            return;
        tile.m_bStableFlag = true;

        // An empty path, such as after a second completion, leaves the transform and scale as they
        // are.
        if (m_dropPath.Count <= 0)
            return;

        Vector2 tempPos = m_dropPath[m_dropPath.Count - 1];
        m_dropPath.Clear();

        Vector2 tempIndex = SodaUtil.TransformPositionToGridIndex(tempPos);
        int newkey = (int)(SodaUtil.m_tileMapInstance.MapSize.x * tempIndex.y + tempIndex.x);

        this.gameObject.transform.position = (Vector3)tempPos;

		if(m_bEnableBounceFlag)
		{
            // The sound plays only while the map flag is false, and playing it sets the flag. Many
            // pieces landing together therefore play it once, until something clears the flag.
            if (false == SodaUtil.m_tileMapInstance.m_bPlayLandedSound)
            {
                SodaUtil.m_tileMapInstance.m_bPlayLandedSound = true;//to avoid playing too many times...
                AudioManager.instance.PlayLandedSound();
            }
            bounce();
		}else{			
			
			LeanTween.scale(this.gameObject, new Vector3(1, 1, 1), 0.02f);
		}
        
    }

    /// <summary>
    /// Second step of the landing bounce: scale to 0.98x1.02 over 0.08s, then
    /// setDropScaleComplete2.
    /// </summary>
    public void setDropScaleComplete1(System.Object obj)
    {
        GameObject gameObject = obj as GameObject;
        Tile tile = gameObject.GetComponent(typeof(Tile)) as Tile;
        if (null != tile)
        {
            LTDescr ltdescr;
            ltdescr = LeanTween.scale(this.gameObject, new Vector3(0.98f, 1.02f, 1), 0.08f);
            ltdescr.setOnComplete(setDropScaleComplete2).setOnCompleteParam(tile.gameObject);
        }
    }

    /// <summary>
    /// Final step of the bounce chain: back to normal scale over 0.09s.
    /// </summary>
    public void setDropScaleComplete2(System.Object obj)
    {
        GameObject gameObject = obj as GameObject;
        Tile tile = gameObject.GetComponent(typeof(Tile)) as Tile;
        if (null != tile)
        {
            LeanTween.scale(this.gameObject, new Vector3(1, 1, 1), 0.09f);
        }
    }

    /// <summary>
    /// A gentler two-step chain: 0.99x1.01 over 0.06s, then setDropScaleComplete4 returns to normal
    /// scale over 0.06s.
    /// </summary>
    public void setDropScaleComplete3(System.Object obj)
    {
        GameObject gameObject = obj as GameObject;
        Tile tile = gameObject.GetComponent(typeof(Tile)) as Tile;
        if (null != tile)
        {
            LTDescr ltdescr;
            ltdescr = LeanTween.scale(this.gameObject, new Vector3(0.99f, 1.01f, 1), 0.06f);
            ltdescr.setOnComplete(setDropScaleComplete4).setOnCompleteParam(tile.gameObject);
        }
    }

    public void setDropScaleComplete4(System.Object obj)
    {
        GameObject gameObject = obj as GameObject;
        Tile tile = gameObject.GetComponent(typeof(Tile)) as Tile;
        if (null != tile)
        {
            LeanTween.scale(this.gameObject, new Vector3(1, 1, 1), 0.06f);
        }
    }

    /// <summary>
    /// Expects obj to be an object[] holding {Tile, TILEPOINT}. It tweens the tile toward
    /// tilepoint.pos over 0.1s, repeated twice with ping-pong looping, and then hands the
    /// GameObject to SodaUtil.setStableFlag.
    /// </summary>
    public void setDropMoveComplete1(System.Object obj)
    {
        object[] tempArray = obj as object[];
        Tile tile = tempArray[0] as Tile;
        TILEPOINT tilepoint = tempArray[1] as TILEPOINT;
        if (null != tile)
        {
            LTDescr ltdescr;
            ltdescr = LeanTween.move(tile.gameObject, new Vector2(tilepoint.pos.x, tilepoint.pos.y), 0.1f).setRepeat(2).setLoopPingPong();
            ltdescr.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(tile.gameObject);
        }
    }

    /// <summary>
    /// Builds the path only; the elem layer is left for drop to update.
    /// </summary>
    public void initDropPath(ref int tempRow, ref int tempCol)
    {
        initDropPath(ref tempRow, ref tempCol, false);
    }

	/// <summary>
	/// Walks cell by cell from (tempRow, tempCol). Each pass first tries the next cell in the
	/// grid's drop direction. If that is blocked, it tries two diagonal candidates. An accepted
	/// step appends a world waypoint and loops again; a failed step stops the walk. tempRow and
	/// tempCol come back as the final cell. m_dropPath is not cleared here, so a fresh fall relies
	/// on it being empty, as setDropPathComplete leaves it.
	/// </summary>
	public bool initDropPath(ref int tempRow, ref int tempCol,bool bNewDropFlag)
    {
        TileLayer elemTileLayer = SodaUtil.getLayerByName("elem");
        if (null == elemTileLayer)
        {
			return false;
        }
		bool bret = false;
		bool bContinueFlag = true;
		while (bContinueFlag) 		
        {
			bContinueFlag = false;
            int key = SodaUtil.getNextDirKey(tempRow, tempCol);
            // A negative key from getNextDirKey means there is no next cell, so the walk ends.
            if (key < 0)
                break;

            enumDropDir dropDir = SodaUtil.getGridDropDir(tempRow, tempCol);
            bool bBreak = true;
            Tile elemTile = elemTileLayer.Tiles[key];
            // Turns the key back into coordinates; on a board 9 wide, key 21 gives row 2, col 3.
            int nRow = key / (int)(SodaUtil.m_tileMapInstance.MapSize.x);
            int nCol = key % (int)(SodaUtil.m_tileMapInstance.MapSize.x);

            // A straight step needs the next cell to be empty in the elem layer and droppable.
            if (null == elemTile && SodaUtil.isCanDropGrid(nRow, nCol))
            {
                tempRow = nRow;
                tempCol = nCol;
                bBreak = false;
            }else{
                // With the straight step blocked and no drop direction, there is no diagonal to
                // try.
                if (dropDir == enumDropDir.DropDir_None)
                    break;

                int nTestKey = -1;
                int nTestKey2 = -1;
                // For TB the candidates are (row-1, col-1) and (row-1, col+1); for BT they are in
                // row+1. For LR the candidates are (row∓1, col+1), and for RL they are in col-1. A
                // candidate outside the board edge is disabled with -1; on a board 9 wide, col 8
                // has no col+1 candidate.
                switch (dropDir)
                {
                    case enumDropDir.DropDir_TB:
                        nTestKey = (int)(SodaUtil.m_tileMapInstance.MapSize.x * (tempRow - 1) + tempCol - 1);
                        nTestKey2 = (int)(SodaUtil.m_tileMapInstance.MapSize.x * (tempRow - 1) + tempCol + 1);
                        if (tempCol < 1)
                            nTestKey = -1;
                        if (tempCol > (SodaUtil.m_tileMapInstance.MapSize.x - 2))
                            nTestKey2 = -1;
                        break;
                    case enumDropDir.DropDir_BT:
                        nTestKey = (int)(SodaUtil.m_tileMapInstance.MapSize.x * (tempRow + 1) + tempCol - 1);
                        nTestKey2 = (int)(SodaUtil.m_tileMapInstance.MapSize.x * (tempRow + 1) + tempCol + 1);
                        if (tempCol < 1)
                            nTestKey = -1;
                        if (tempCol > (SodaUtil.m_tileMapInstance.MapSize.x - 2))
                            nTestKey2 = -1;
                        break;
                    case enumDropDir.DropDir_LR:
                        nTestKey = (int)(SodaUtil.m_tileMapInstance.MapSize.x * (tempRow - 1) + tempCol + 1);
                        nTestKey2 = (int)(SodaUtil.m_tileMapInstance.MapSize.x * (tempRow + 1) + tempCol + 1);
                        if (tempRow < 1)
                            nTestKey = -1;
                        if (tempRow > (SodaUtil.m_tileMapInstance.MapSize.y - 2))
                            nTestKey2 = -1;
                        break;
                    case enumDropDir.DropDir_RL:
                        nTestKey = (int)(SodaUtil.m_tileMapInstance.MapSize.x * (tempRow - 1) + tempCol - 1);
                        nTestKey2 = (int)(SodaUtil.m_tileMapInstance.MapSize.x * (tempRow + 1) + tempCol - 1);
                        if (tempRow < 1)
                            nTestKey = -1;
                        if (tempRow > (SodaUtil.m_tileMapInstance.MapSize.y - 2))
                            nTestKey2 = -1;
                        break;
                    default:
                        break;
                }

                // The first candidate is tried before the second. If the first meets every grid
                // condition but its crossing is occupied, the else-if is not reached, so the
                // second candidate is not tried on that pass.
                switch (dropDir)
                {
                    case enumDropDir.DropDir_TB:
                        if (nTestKey >= 0 && null == elemTileLayer.Tiles[nTestKey] && SodaUtil.isCanDropGrid(tempRow - 1, tempCol - 1) 
                            && (!SodaUtil.isMeta2Grid(tempRow-1, tempCol-1)) 
                            && SodaUtil.isNoDrop(tempRow-1, tempCol-1)
                            && SodaUtil.isDeathCorner_Dir(tempRow-1, tempCol-1)
							)
                        {
							// A diagonal move is taken only if checkAcrossOccupied reports the
							// crossing from the start cell to the end cell as free.
							Across across = new Across();
							across.startGrid.nRow = tempRow;across.startGrid.nCol = tempCol;
							across.endGrid.nRow = tempRow - 1; across.endGrid.nCol = tempCol - 1;
                            if (false == SodaUtil.checkAcrossOccupied(across))
                            {
                            tempRow = tempRow - 1;
                            tempCol = tempCol - 1;
                            bBreak = false;
                       	}
                        }
                        else if (nTestKey2 >= 0 && null == elemTileLayer.Tiles[nTestKey2] && SodaUtil.isCanDropGrid(tempRow - 1, tempCol + 1) 
                            && (!SodaUtil.isMeta2Grid(tempRow - 1, tempCol + 1))
                            && SodaUtil.isNoDrop(tempRow - 1, tempCol + 1)
                            && SodaUtil.isDeathCorner_Dir(tempRow-1, tempCol+1)
                             )
                        {
							Across across = new Across();
							across.startGrid.nRow = tempRow;across.startGrid.nCol = tempCol;
							across.endGrid.nRow = tempRow - 1; across.endGrid.nCol = tempCol + 1;
                            if (false == SodaUtil.checkAcrossOccupied(across))
                            {
                            tempRow = tempRow - 1;
                            tempCol = tempCol + 1;
                            bBreak = false;
                            }

                        }else{

                        }
                        break;
                    case enumDropDir.DropDir_BT:
                        if (nTestKey >= 0 && null == elemTileLayer.Tiles[nTestKey] && SodaUtil.isCanDropGrid(tempRow + 1, tempCol - 1)
                            && (!SodaUtil.isMeta2Grid(tempRow + 1, tempCol - 1))
                            && SodaUtil.isNoDrop(tempRow + 1, tempCol - 1)
                            && SodaUtil.isDeathCorner_Dir(tempRow+1, tempCol-1)
                            )
                        {
							Across across = new Across();
							across.startGrid.nRow = tempRow;across.startGrid.nCol = tempCol;
							across.endGrid.nRow = tempRow + 1; across.endGrid.nCol = tempCol - 1;
							if (false == SodaUtil.checkAcrossOccupied(across))
							{
							tempRow = tempRow + 1;
							tempCol = tempCol - 1;
							bBreak = false;
							}
                        }
                        else if (nTestKey2 >= 0 && null == elemTileLayer.Tiles[nTestKey2] && SodaUtil.isCanDropGrid(tempRow + 1, tempCol + 1)
                            && (!SodaUtil.isMeta2Grid(tempRow + 1, tempCol + 1))
                            && SodaUtil.isNoDrop(tempRow + 1, tempCol + 1)
                             && SodaUtil.isDeathCorner_Dir(tempRow+1, tempCol+1)
                             )
                        {
							Across across = new Across();
							across.startGrid.nRow = tempRow;across.startGrid.nCol = tempCol;
							across.endGrid.nRow = tempRow + 1; across.endGrid.nCol = tempCol + 1;
							if (false == SodaUtil.checkAcrossOccupied(across))
							{
                            tempRow = tempRow + 1;
                            tempCol = tempCol + 1;
                            bBreak = false;
							}
                        }
                        else
                        {

                        }
                        break;
                    case enumDropDir.DropDir_LR:
                        if (nTestKey >= 0 && null == elemTileLayer.Tiles[nTestKey] && SodaUtil.isCanDropGrid(tempRow - 1, tempCol + 1)
                            && (!SodaUtil.isMeta2Grid(tempRow - 1, tempCol + 1))
                            && SodaUtil.isNoDrop(tempRow - 1, tempCol + 1)
                            && SodaUtil.isDeathCorner_Dir(tempRow -1, tempCol+1)
                             )
                        {
							Across across = new Across();
							across.startGrid.nRow = tempRow;across.startGrid.nCol = tempCol;
							across.endGrid.nRow = tempRow - 1; across.endGrid.nCol = tempCol + 1;
							if (false == SodaUtil.checkAcrossOccupied(across))
							{								
							tempRow = tempRow - 1;
							tempCol = tempCol + 1;
							bBreak = false;
							}
                        }
                        else if (nTestKey2 >= 0 && null == elemTileLayer.Tiles[nTestKey2] && SodaUtil.isCanDropGrid(tempRow + 1, tempCol + 1)
                            && (!SodaUtil.isMeta2Grid(tempRow + 1, tempCol + 1))
                            && SodaUtil.isNoDrop(tempRow + 1, tempCol + 1)
                             && SodaUtil.isDeathCorner_Dir(tempRow+1, tempCol+1)
                             )
                        {
							Across across = new Across();
							across.startGrid.nRow = tempRow;across.startGrid.nCol = tempCol;
							across.endGrid.nRow = tempRow + 1; across.endGrid.nCol = tempCol + 1;
							if (false == SodaUtil.checkAcrossOccupied(across))
							{	
							tempRow = tempRow + 1;
							tempCol = tempCol + 1;
							bBreak = false;
							}
                        }
                        else
                        {

                        }
                        break;
                    case enumDropDir.DropDir_RL:
                        if (nTestKey >= 0 && null == elemTileLayer.Tiles[nTestKey] && SodaUtil.isCanDropGrid(tempRow - 1, tempCol - 1)
                            && (!SodaUtil.isMeta2Grid(tempRow - 1, tempCol - 1))
                            && SodaUtil.isNoDrop(tempRow - 1, tempCol - 1)
                             && SodaUtil.isDeathCorner_Dir(tempRow-1, tempCol-1)
                            )
                        {
							Across across = new Across();
							across.startGrid.nRow = tempRow;across.startGrid.nCol = tempCol;
							across.endGrid.nRow = tempRow - 1; across.endGrid.nCol = tempCol - 1;
							if (false == SodaUtil.checkAcrossOccupied(across))
							{	
							tempRow = tempRow - 1;
							tempCol = tempCol - 1;
							bBreak = false;
							}
                        }
                        else if (nTestKey2 >= 0 && null == elemTileLayer.Tiles[nTestKey2] && SodaUtil.isCanDropGrid(tempRow + 1, tempCol - 1)
                            && (!SodaUtil.isMeta2Grid(tempRow + 1, tempCol - 1))
                            && SodaUtil.isNoDrop(tempRow + 1, tempCol - 1)
                             && SodaUtil.isDeathCorner_Dir(tempRow+1, tempCol-1)
                             )
                        {							
							Across across = new Across();
							across.startGrid.nRow = tempRow;across.startGrid.nCol = tempCol;
							across.endGrid.nRow = tempRow + 1; across.endGrid.nCol = tempCol - 1;
							if (false == SodaUtil.checkAcrossOccupied(across))
							{	
                            		
                            tempRow = tempRow + 1;
                            tempCol = tempCol - 1;
                            bBreak = false;
							}
                        }
                        else
                        {

                        }
                        break;
                    default:
                        break;
                }
            }

            // No straight or diagonal step was possible, so the path ends at the current cell.
            if (bBreak)
                break;

            // GetGridIndexPosInWorldSpace takes (col, row) as (x, y).
            Vector2 tempPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(tempCol, tempRow));
            if (m_dropPath.Count > 1)
            {
                // Only for TB, a step that keeps the same dx/dy slope replaces the last waypoint
                // instead of adding one, so straight runs become a single segment. For example,
                // (0,0),(0,-1) followed by (0,-2) becomes (0,0),(0,-2). Other directions always
                // append.
                if (dropDir == enumDropDir.DropDir_TB)
                {
                    Vector2 lastPos = m_dropPath[m_dropPath.Count - 1];
                    Vector2 lastPos2 = m_dropPath[m_dropPath.Count - 2];
                    if ((tempPos.x - lastPos.x) / (tempPos.y - lastPos.y) == (lastPos.x - lastPos2.x) / (lastPos.y - lastPos2.y))
                    {
                        m_dropPath[m_dropPath.Count-1] = tempPos;
                    }else
                    {
                        m_dropPath.Add(tempPos);
                    }
                }
                else
                {
                    m_dropPath.Add(tempPos);
                }
            }
            else
            {
                // The first accepted step seeds the path with the piece's own cell from m_nCol and
                // m_nRow, followed by the new cell.
                Vector2 initPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(m_nCol, m_nRow));
                m_dropPath.Add(initPos);		//init
                m_dropPath.Add(tempPos);		//new
            }
            bContinueFlag = true;
			bret= true;
		}
        int dropPathwidth = m_dropPath.Count;
		// In new-drop mode, after at least one step, this moves the piece's elem layer entry to
		// the destination right away, with the same bookkeeping as drop(false). drop(true) then
		// only has to animate.
		if(bNewDropFlag && bret)
		{
			int key = (int)(SodaUtil.m_tileMapInstance.MapSize.x * m_nRow + m_nCol);
			elemTileLayer.Tiles[key] = null;
			
			//----mName Fresh
			Vector2 worldpos = m_dropPath[dropPathwidth - 1];
			Vector2 grdindex = SodaUtil.TransformPositionToGridIndex(worldpos);
			int nkey = (int)(SodaUtil.m_tileMapInstance.MapSize.x * grdindex.y + grdindex.x);
			m_nRow = (int)grdindex.y;
			m_nCol = (int)grdindex.x;
			this.name = "Tile_" + m_nCol + "_" + m_nRow;
			m_dirTag = SodaUtil.getDirTagByGrid(m_nRow, m_nCol);
			elemTileLayer.Tiles[nkey] = this;
			elemTileLayer.Tiles[nkey].m_bStableFlag = false;
		}
		// Returns true when at least one step was added to the path.
		return bret;
    }

}
}
