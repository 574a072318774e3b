/*
 * Tutorial panel for guided levels. CreateAndShow instantiates it under a parent, and InitAndShow
 * sets the guide text and activates the child under guideEffects named for the current level.
 * Update re-activates that child every 5.2 seconds. Pressing start destroys the panel and clears
 * TileMap.m_bGuidTime on the LevelDataScene object.
 */
using UnityEngine;
using UnityEngine.UI;
using SODA;
using System.Collections.Generic;

public class GuidInfoPanelScript : MonoBehaviour {


    private Animator mAnimator;
    private GameObject m_goLevelScene;
    private GameObject m_effectGameObj;
    public Text m_strGuidInfoText;


    int mIsShowHash = Animator.StringToHash("isShow");

    Vector3 m_vector3ElemPos0=new Vector3();



    public float m_fCountDown=5.2f;

    /// <summary>
    /// Counts down by frame time, starting from the field's value. When the timer drops below zero
    /// it resets to 5.2 and calls InitGuidInfo, which also rewrites the text.
    /// </summary>
    void Update()
    {
        m_fCountDown -= Time.deltaTime;
        if (m_fCountDown < 0)
        {
            m_fCountDown = 5.2f;
            InitGuidInfo();
        }

    }

    /// <summary>
    /// Maps levels 1 to 4 to a guide object name and sets the label as a side effect. Any other
    /// level gets an empty name and empty text.
    /// </summary>
    public string getGuidEffectObjName(int nLevelID)
    {
        string strInfo=string.Empty;
        string strName=string.Empty;
        switch (nLevelID)
        {
            case 2: //level2
                strName="guide_bee_use";
                strInfo="The magic bee will find a target or break a blocker for you.";
                break;
            case 3: //level3
                strName = "guide_bee";
                strInfo = "Match a square to get a magic bee!";
                break;
            case 4: //level4
                strName = "guide_beeswitch";
                strInfo = "Switch two bees and you get a bonus one!";
                break;
            case 1: //level1
                strName = "guide_rabbit";
                strInfo = "The rabbits are hidden below the ice cubes, can you find them?";
                break;
        }
        m_strGuidInfoText.text = strInfo;
        return strName;
    }


    /// <summary>
    /// Instantiates the prefab from Resources and initialises it immediately, before its first
    /// Update.
    /// </summary>
    public static void CreateAndShow(Transform parent)
    {
        GameObject guidInfoPanel = Instantiate<GameObject>(Resources.Load<GameObject>("prefabs/Panel/GuidInfoPanel"));
        guidInfoPanel.transform.SetParent(parent, false);
        GuidInfoPanelScript guidInfoPanelScript = guidInfoPanel.GetComponent<GuidInfoPanelScript>();
        guidInfoPanelScript.InitAndShow();
    }

    /// <summary>
    /// Caches the position of ELEMPOSOBJ and the LevelDataScene object. OnStartClicked later reads
    /// the TileMap from that object.
    /// </summary>
    private void InitAndShow()
    {
        GameObject goElem0= GameObject.Find("ELEMPOSOBJ");
        if (goElem0 != null)
        {
            m_vector3ElemPos0 = goElem0.transform.position;
        }
        



        m_goLevelScene = GameObject.Find("LevelDataScene");

        int nLevelID=RamData.level;
        string strInfoName = getGuidEffectObjName(nLevelID);
        GameObject goInfo = GameObject.Find(strInfoName);


        InitGuidInfo();

        


        
    }

    private void HideAndDestroy()
    {
        
        Destroy(gameObject);
    }

  
    /// <summary>
    /// Destroy takes effect at the end of the frame, so the rest of this method still runs and
    /// clears the guide flag on the level's TileMap.
    /// </summary>
    public void OnStartClicked()
    {
        
        AudioManager.instance.PlayButtonSound();

        HideAndDestroy();

        TileMap tileMap = m_goLevelScene.GetComponent<TileMap>();
        if (tileMap == null)
        {
            Debug.Log("-------OnStartClicked------error!!");
            return;
        }
        tileMap.m_bGuidTime = false;
        


        
    }
    /// <summary>
    /// Looks up the object under this panel's guideEffects child. If no child matches the name,
    /// transform.Find returns null and the .gameObject access throws.
    /// </summary>
    void InitGuidInfo()
    {
        int nLevelID = RamData.level;
        string strInfoName = getGuidEffectObjName(nLevelID);
        strInfoName = "guideEffects/" + strInfoName;
        GameObject goInfo = transform.Find(strInfoName).gameObject;
        goInfo.SetActive(true);
    }

    void InitGuidInfo_test()
    {
        
        
        
        GameObject goGuidLayer = new GameObject("GuidLayer");
        goGuidLayer.transform.parent=transform;
        goGuidLayer.transform.position = transform.position;

        m_goLevelScene.SetActive(false);



        string strGuidObjName = "elem6";

        List<Vector3> listPos = new List<Vector3>();
        Vector3 posOne=new Vector3(0,0,0) + m_vector3ElemPos0;
        Vector3 posTwo = new Vector3(0, -1, 0) + m_vector3ElemPos0;
        Vector3 posThr = new Vector3(-1, -1, 0) + m_vector3ElemPos0;
        Vector3 posFor = new Vector3(-1, 1, 0) + m_vector3ElemPos0;
        listPos.Add(posOne);
        listPos.Add(posTwo);
        listPos.Add(posThr);
        listPos.Add(posFor);

        Tile tileExchange = null;
        List<Tile> listTiles = new List<Tile>();
        int nCount = listPos.Count;
        for (int i = 0; i < nCount; i++)
        {
            /**
             * 创建几个小绿豆
             * 然后交换位置
             * 消除
             * */

            Tile tile = SodaUtil.getTileByTag(strGuidObjName);
            tile.gameObject.transform.position = listPos[i];
            tile.gameObject.transform.parent = goGuidLayer.transform;

            listTiles.Add(tile);

            if (i == 3)
            {
                tileExchange = tile;
            }

        }//end for i 

        /**
         * 交换位置*/
        Vector3 posTwo2 = new Vector3(-1, 0, 0) + m_vector3ElemPos0; 
        LTDescr lt=LeanTween.move(tileExchange.gameObject, posTwo2,0.75f).setRepeat(3).setLoopPingPong().setDelay(1f);
        lt.setOnComplete(() => {
 
            for (int i = 0; i < listTiles.Count; i++)
            {
                SodaUtil.useEffect(listTiles[i], enumParticleEffectType.EnumPSEffectType_FLASHBG);
                /**闪烁闪烁*/
                LTDescr lt2=LeanTween.scale(listTiles[i].gameObject, new Vector3(1.1f, 1.1f, 1.0f), 0.18f).setRepeat(4).setLoopPingPong();
                if (i == 0)
                {
                    lt2.setOnComplete(() =>
                    {                        
                        for (int j = 0; j < listTiles.Count; ++j)
                        {
                            SodaUtil.useEffect(listTiles[j], enumParticleEffectType.EnumPSEffectType_DelElem);
                            if (j == 3)
                            {
                                SodaUtil.useEffect(listTiles[j], enumParticleEffectType.EnumPSEffectType_CreateProp);
                                string strElemTwo = "elem6_fish";
                                Tile tileTmp = SodaUtil.getTileByTag(strElemTwo);
                                tileTmp.gameObject.transform.position = listTiles[j].gameObject.transform.position;
                                tileTmp.gameObject.transform.parent = goGuidLayer.transform;
                                Destroy(tileTmp.gameObject,1f);
                            }
                            DestroyObject(listTiles[j].gameObject);
                        }//end for j
                    });
                }//end IF (I==0)
            
            }//end for i 
        });//end  setOnComplete

    }
    public void playEffect(string strEffectName)
    {

        Debug.Log(strEffectName);


    }
}
