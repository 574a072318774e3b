/*
 * Drives the in-level HUD. Awake finds the HUD objects by name, reads the audio flags and item
 * counts from DBHandler, and places the three star markers from the level's star thresholds. Once
 * the scene has loaded, a short delay hides the loading cover and shows either the target preview
 * or the guide panel. Game code then feeds the HUD through initTargetInfo, moveCount, SetProgress
 * and SetRemainCount. Item use is a two-step state: clicking an item button stores its key in
 * mCurrentGameItemKey, useGameItem consumes it, and Update or CancelUseGameItem clear it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SODA;
using UnityEngine.EventSystems;

public class GameSceneUIScript : MonoBehaviour {

    public Image backImage;
    public Image useItemGrayImage;
    public GameObject targetPreview;
    public GameObject gameTargetPrefab;
    public GameObject targetContainer;
    public GameObject gameItemContainer;
    public GameObject musicBtnGameObject;
    public GameObject soundBtnGameObject;
    public Sprite soundOffSprite;
    public Sprite musicOffSprite;
    public GameObject loadingUI;
    public Image tipImage;

    /// <summary>
    /// Maps each target key to the icon created for it in initTargetInfo. SetRemainCount ignores
    /// keys that are not in it, but getTargetGO and GetTargetUIWorldPos index it directly, so they
    /// expect a registered key.
    /// </summary>
    private Dictionary<string, RectTransform> mTargetDict = new Dictionary<string, RectTransform>();

    private Text mMoveCountText;
    private GameObject mStarsContainer;
    private Image mProgress;
    /// <summary>
    /// Star thresholds as fractions of the progress bar. InitStarPosition fills it, and SetProgress
    /// compares it with mProgress.fillAmount to decide which stars to reveal.
    /// </summary>
    private float[] mStarsPercent = new float[3];
    private Text mLevelTitle;
    private Button mMusicButton;
    private Button mSoundButton;
    private Button mSettingButton;
    private GameObject mSettingContainer;
    private Animator mSettingAnimator;
    /// <summary>
    /// Key from Config.GAMEITEM_KEY of the item the player has armed, or null when none is armed.
    /// getCurGameItemKey reports null as an empty string.
    /// </summary>
    private string mCurrentGameItemKey;

    /// <summary>
    /// Hashed animator parameter names, used by the settings panel, the star markers and the target
    /// icons.
    /// </summary>
    int mIsShowHash = Animator.StringToHash("isShow");
    int mDoneHash = Animator.StringToHash("Done");

    /// <summary>
    /// Holds the same list object that was passed to initTargetInfo, not a copy, so
    /// ShowTargetPreview can use it. Until initTargetInfo runs it is an empty list.
    /// </summary>
    private List<TargetInfo >m_listTargetInfos = new List<TargetInfo>();
    /// <summary>
    /// Awake turns the loading cover on. In the code shown, only DelayDispearLoadingUI turns it
    /// off.
    /// </summary>
    void Awake()
    {
        loadingUI.SetActive(true);
        int curLevel = RamData.level;
        targetPreview.SetActive(true);
        // These lookups use exact scene names. If an object is renamed, Find returns null and the
        // following GetComponent call throws a NullReferenceException.
        mSettingButton = GameObject.Find("Button_setting").GetComponent<Button>();
        mSettingContainer = GameObject.Find("SettingContainer");
        mSettingAnimator = mSettingContainer.GetComponent<Animator>();
        mSettingAnimator.enabled = true;

        mMoveCountText = GameObject.Find("MoveCount").GetComponent<Text>();
        mStarsContainer = GameObject.Find("StarsContainer");
        mProgress = GameObject.Find("Progress").GetComponent<Image>();
        mLevelTitle = GameObject.Find("LevelTitle").GetComponent<Text>();
        mMusicButton = musicBtnGameObject.GetComponent<Button>();
        mSoundButton = soundBtnGameObject.GetComponent<Button>();

        // A null overrideSprite shows the button's normal sprite. The off sprite replaces it only
        // while that channel is disabled.
        mMusicButton.image.overrideSprite = DBHandler.instance.musicOn ? null : musicOffSprite;
        mSoundButton.image.overrideSprite = DBHandler.instance.soundOn ? null : soundOffSprite;

        // Thresholds are fetched for stars 1 to 3 and stored at indices 0 to 2.
        float star1_percent = LevelDropParamLoader.getInstance().getCurLevelStarsPercent(curLevel, 1);
        float star2_percent = LevelDropParamLoader.getInstance().getCurLevelStarsPercent(curLevel, 2);
        float star3_percent = LevelDropParamLoader.getInstance().getCurLevelStarsPercent(curLevel, 3);

        InitStarPosition(0, star1_percent);
        InitStarPosition(1, star2_percent);
        InitStarPosition(2, star3_percent);
        // Resets the bar to empty after the thresholds are stored. From then on, fillAmount is the
        // baseline that SetProgress compares against.
        SetProgress(0);

        mLevelTitle.text = string.Format("Level {0}", RamData.level);

        // Child i of gameItemContainer must be the button for Config.GAMEITEM_KEY[i].
        // OnGameItemClicked, CancelUseGameItem and OnGameItemChangedNotification rely on the same
        // mapping.
        for (int i = 0; i < Config.GAMEITEM_KEY.Length; i++)
        {
            
            Button button = gameItemContainer.transform.GetChild(i).GetComponent<Button>();
            
            // button is declared inside the loop body, so each lambda captures its own button
            // rather than the last one.
            button.onClick.AddListener(()=>{OnGameItemClicked(button);});
            
            Text countText = gameItemContainer.transform.GetChild(i).Find("CountText").GetComponent<Text>();
            
            int count = DBHandler.instance.GetGameItemCount(Config.GAMEITEM_KEY[i]);
            // A count of 0 or less shows "+". Clicking such a button opens the purchase panel
            // instead of arming the item.
            if (count > 0)
            {
                countText.text = count.ToString();
            }
            else
            {
                countText.text = "+";
            }
            
           
        }

        // Registered by method name and paired with RemoveObserver in OnDestroy.
        NotificationCenter.defaultCenter.AddObserver(this, "OnGameItemChangedNotification");

        // Sprites are loaded by Resources path. A missing asset makes Resources.Load return null
        // and leaves the sprite empty.
        string backImageName = Util.getInGameBackImage(RamData.level);
        backImage.sprite = Resources.Load<Sprite>(backImageName);

        string tipImageName = Util.getLevelTipImage();
        tipImage.sprite = Resources.Load<Sprite>(tipImageName);
    }

    /// <summary>
    /// Unity calls this after a scene finishes loading. It only starts the delayed reveal.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        StartCoroutine(DelayDispearLoadingUI());
    }

    IEnumerator DelayDispearLoadingUI()
    {
        // Waits 0.9 seconds of scaled time before hiding the cover. Then it shows exactly one of
        // the target preview or the guide panel, chosen by Util.isNeedGuideInfo for the current
        // level.
        yield return new WaitForSeconds(0.9f);
        loadingUI.SetActive(false);
        bool bGuideFlag=Util.isNeedGuideInfo(RamData.level);
        if(!bGuideFlag)
            ShowTargetPreview();
        else
        {
            GuidInfoPanelScript.CreateAndShow(transform);
        }
    }

    /// <summary>
    /// Builds one icon per target, centred horizontally 70 units apart, and registers each under
    /// its key. Example with 3 targets: x = (1-3)*0.5*70 + i*70, which gives -70, 0 and 70. If two
    /// entries share a key, two icons are created but only the later one stays in mTargetDict.
    /// </summary>
    public void initTargetInfo(ref List<TargetInfo> targetInfoList)
    {
        m_listTargetInfos = targetInfoList;
        /** 显示所有建议目标*/ 
        int gap = 70;
        for (int i = 0; i < targetInfoList.Count;i++)
        {
            RectTransform targetRectTransForm = Instantiate<GameObject>(gameTargetPrefab).GetComponent<RectTransform>();  
            // Passing false for worldPositionStays keeps the prefab's local layout relative to the
            // container.
            targetRectTransForm.SetParent(targetContainer.transform, false);
            targetRectTransForm.anchoredPosition = new Vector2((1 - targetInfoList.Count) * 0.5f * gap + i * gap, 0);

            Image targetImage = targetRectTransForm.GetComponent<Image>();
            Text targetCountText = targetRectTransForm.Find("TargetCount").GetComponent<Text>();

            targetCountText.text = targetInfoList[i].targetCount.ToString();
            targetImage.sprite = Resources.Load<Sprite>(targetInfoList[i].targetImagePath);

            mTargetDict[targetInfoList[i].key] = targetRectTransForm;
        }
    }

    /// <summary>
    /// Runs while the pointer is held and either the settings panel is shown or an item is armed.
    /// It raycasts the UI at the pointer each frame. A press outside the panel and its button
    /// closes the panel. A press outside the item bar that also misses the tile map disarms the
    /// item.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            AnimatorStateInfo info = mSettingAnimator.GetCurrentAnimatorStateInfo(0);
            if (info.IsName("ShowInGameSetting") || mCurrentGameItemKey != null)
            {
                PointerEventData eventData = new PointerEventData(EventSystem.current);
                if (Input.GetMouseButton(0))
                {
                    eventData.position = Input.mousePosition;
                }
                else
                {
                    eventData.position = Input.touches[0].position;
                }

                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(eventData, results);

                bool isOutOfSetting = true;
                bool isOutOfGameItem = true;
                foreach (RaycastResult result in results)
                {
                    // A hit counts as inside only when the hit object's direct parent is the
                    // container, so only immediate children of SettingContainer or
                    // gameItemContainer are recognised.
                    if (result.gameObject.transform.parent.gameObject == mSettingContainer || result.gameObject == mSettingButton.gameObject)
                    {
                        isOutOfSetting = false;
                    }
                    if (result.gameObject.transform.parent.gameObject == gameItemContainer)
                    {
                        isOutOfGameItem = false;
                    }

                }

                // This also runs when only an item is armed, so any press outside the panel keeps
                // it hidden.
                if (isOutOfSetting)
                {
                    mSettingAnimator.SetBool(mIsShowHash, false);

                }

                if (isOutOfGameItem)
                {
                    Vector3 touchPos = Input.mousePosition;
                    // The screen position is converted with the main camera so
                    // SodaUtil.IsInTileMap can test it in world space. Presses on the board leave
                    // the item armed.
                    Vector3 worldPos = Camera.main.ScreenToWorldPoint(touchPos);

                    bool bInMap=SODA.SodaUtil.IsInTileMap(worldPos);
                    if (!bInMap)
                    {
                        CancelUseGameItem();
                    }
                  
                }
            }
        }
    }

    /// <summary>
    /// Expects an armed item, because it passes mCurrentGameItemKey to DBHandler. It then posts the
    /// change notification so observers such as OnGameItemChangedNotification refresh the counts,
    /// and finally disarms.
    /// </summary>
    public void useGameItem()
    {
        DBHandler.instance.useGameItem(mCurrentGameItemKey);
        NotificationCenter.defaultCenter.PostNotification(this, "OnGameItemChangedNotification");
        CancelUseGameItem();
    }

    void OnDestroy()
    {
        Debug.Log("OnDestroy() ");
        NotificationCenter.defaultCenter.RemoveObserver(this);
    }

    /// <summary>
    /// Rotates the marker around the dial: 0 maps to -90 degrees, 0.5 to 0 and 1 to 90. For
    /// example, a threshold of 0.75 gives 0.75*180-90 = 45 degrees.
    /// </summary>
    void InitStarPosition(int index, float percent)
    {
        float rotation = percent * 180 - 90;
        Transform starTransform = mStarsContainer.transform.GetChild(index);
        starTransform.rotation = Quaternion.Euler(0, 0, rotation);
        mStarsPercent[index] = percent;
    }


    /// <summary>
    /// Sets the bar fill, capped at 1, and reveals each star whose threshold lies above the
    /// previous fill and at most at the new value. This way each star animates and plays its sound
    /// once while progress rises. Example: with thresholds 0.3, 0.6 and 0.9, fill 0.25 and new
    /// value 0.65, stars 1 and 2 are revealed but star 3 is not.
    /// </summary>
    public void SetProgress(float percent)
    {
        if (percent > 1.0f)
        {
            percent = 1.0f;
        }
        for (int i = 0; i < mStarsPercent.Length; i++)
        {
            if (mStarsPercent[i] > mProgress.fillAmount && mStarsPercent[i] <= percent)
            {
                Transform starTransform = mStarsContainer.transform.GetChild(i);
                Animator animator = starTransform.GetComponent<Animator>();
                animator.SetBool(mIsShowHash, true);

                // Star sounds are numbered from 1.
                AudioManager.instance.PlayInGameStar(i + 1);
            }
        }
        mProgress.fillAmount = percent;
    }

    /// <summary>
    /// Write-only; it only updates the label text.
    /// </summary>
    public int moveCount
    {
        set
        {
            mMoveCountText.text = value.ToString();
        }
    }

    public Vector3 getMoveCountPosition()
    {
        //MoveCount
        return mMoveCountText.gameObject.transform.position;
    }

    /// <summary>
    /// Unknown keys are ignored. At zero or below, the icon plays its Done animation and the count
    /// label keeps its last value. Otherwise the label shows the remaining count.
    /// </summary>
    public void SetRemainCount(string targetKey, int count)
    {
        bool bContainsKey = mTargetDict.ContainsKey(targetKey);
        if (!bContainsKey)
        {
            return;
        }
            
        RectTransform rectTransform = mTargetDict[targetKey];
        if (count <= 0)
        {
            Animator animator = rectTransform.GetComponent<Animator>();
            animator.SetBool(mDoneHash, true);
        }
        else
        {
            Text targetCountText = rectTransform.Find("TargetCount").GetComponent<Text>();
            targetCountText.text = count.ToString();
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for a key that initTargetInfo did not register, unlike
    /// SetRemainCount.
    /// </summary>
    public GameObject getTargetGO(string targetKey)
    {
        RectTransform rectTransform = mTargetDict[targetKey];

        return rectTransform.gameObject;
    }

    /// <summary>
    /// Returns the icon's world position without z.
    /// </summary>
    public Vector2 GetTargetUIWorldPos(string targetKey)
    {
        RectTransform rectTransform = mTargetDict[targetKey];
        return new Vector2(rectTransform.position.x, rectTransform.position.y);
    }

    public void ShowOutMove(ref List<TargetInfo>targetInfoList,bool bMiceRunAway)
    {
        OutMoveScript.CreateAndShow(transform, targetInfoList, bMiceRunAway);
    }

    /// <summary>
    /// A life is added and the score is saved for the current level before the panel appears.
    /// </summary>
    public void ShowLevelComplete(int starCount, int score)
    {
        DBHandler.instance.addOneLife();
        ParseHandler.instance.SaveScore(RamData.level, score);
        LevelCompleteScript.CreateAndShow(transform, starCount, score);
    }

    public void ShowTargetPreview()
    {
        TargetPreviewScript targetPreviewScript = targetPreview.GetComponent<TargetPreviewScript>();
        targetPreviewScript.Show(m_listTargetInfos);
    }

    /// <summary>
    /// Toggles from the animator's own isShow value, so it stays consistent with Update and
    /// OnQuitClicked closing the panel.
    /// </summary>
    public void OnSettingClicked()
    {
        AudioManager.instance.PlayButtonSound();
        bool isShow = mSettingAnimator.GetBool(mIsShowHash);
        mSettingAnimator.SetBool(mIsShowHash, !isShow);
    }

    public void OnQuitClicked()
    {
        AudioManager.instance.PlayButtonSound();

        mSettingAnimator.SetBool(mIsShowHash, false);
        QuitPanelScript.CreateAndShow(transform);
    }

    /// <summary>
    /// Flips the stored flag first. The button sprite and the mute state are both derived from the
    /// new value.
    /// </summary>
    public void OnSoundClicked()
    {
        DBHandler.instance.soundOn = !DBHandler.instance.soundOn;
        mSoundButton.image.overrideSprite = DBHandler.instance.soundOn ? null : soundOffSprite;
        AudioManager.instance.SetSoundMute(!DBHandler.instance.soundOn);
        AudioManager.instance.PlayButtonSound();
    }

    public void OnMusicClicked()
    {
        DBHandler.instance.musicOn = !DBHandler.instance.musicOn;
        mMusicButton.image.overrideSprite = DBHandler.instance.musicOn ? null : musicOffSprite;
        AudioManager.instance.SetMusicMute(!DBHandler.instance.musicOn);
        AudioManager.instance.PlayButtonSound();
    }

    /// <summary>
    /// Finds the sender's index among the container's buttons and uses it to look up the key, so
    /// button order must match key order. If the item is in stock, it is armed: its particle shows,
    /// the gray overlay appears and the key is stored. If not, the purchase panel opens. Particles
    /// on all other buttons are switched off.
    /// </summary>
    void OnGameItemClicked(Button sender)
    {

        Button[] buttons = gameItemContainer.GetComponentsInChildren<Button>();

        for (int i = 0; i < buttons.Length; i++)
        {
            if (sender == buttons[i])
            {
                AudioManager.instance.PlayButtonSound();
                string key = Config.GAMEITEM_KEY[i];
                if (DBHandler.instance.GetGameItemCount(key) > 0)
                {
                    GameObject particle = buttons[i].transform.Find("Particle").gameObject;
                    particle.SetActive(true);
                    
                    mCurrentGameItemKey = key;

                    useItemGrayImage.gameObject.SetActive(true);
                   
                }
                else
                {
                    PurchaseItemScript.CreateAndShow(transform, key);
                }
            }
            else
            {
                GameObject particle = buttons[i].transform.Find("Particle").gameObject;
                particle.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the gray overlay even when nothing is armed. Otherwise it switches off the armed
    /// item's particle and clears the key, so a second call only hides the overlay again.
    /// </summary>
    public void CancelUseGameItem()
    {
        useItemGrayImage.gameObject.SetActive(false);

        if (mCurrentGameItemKey == null)
        {
            return;
        }
        for (int i = 0; i < Config.GAMEITEM_KEY.Length;i++)
        {
            if (mCurrentGameItemKey == Config.GAMEITEM_KEY[i])
            {
                GameObject particle = gameItemContainer.transform.GetChild(i).Find("Particle").gameObject;
                particle.SetActive(false);
                break;
            }
        }

        mCurrentGameItemKey = null;
    }

    /// <summary>
    /// Re-reads every item count using the same child-to-key order and "+" rule as Awake.
    /// </summary>
    public void OnGameItemChangedNotification()
    {
        for (int i = 0; i < Config.GAMEITEM_KEY.Length; i++)
        {
            Button button = gameItemContainer.transform.GetChild(i).GetComponent<Button>();
            Text countText = gameItemContainer.transform.GetChild(i).Find("CountText").GetComponent<Text>();
            int count = DBHandler.instance.GetGameItemCount(Config.GAMEITEM_KEY[i]);
            if (count > 0)
            {
                countText.text = count.ToString();
            }
            else
            {
                countText.text = "+";
            }
        }
    }

    /// <summary>
    /// Turns the unarmed state (null) into an empty string for callers.
    /// </summary>
    public string getCurGameItemKey()
    {
        if(mCurrentGameItemKey==null)
            return string.Empty;
        else
            return mCurrentGameItemKey;
    }
}
