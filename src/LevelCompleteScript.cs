/*
 * Level-complete popup. CreateAndShow starts the victory music, instantiates the panel and fills
 * in the level, score and earned stars, then reveals each earned star after a staggered delay.
 * Next hides the panel, waits 0.5 seconds, shows an ad through AdManager and loads
 * SelectLevelScene. Share posts a message through FBHandler, or shows a notice when FB.IsLoggedIn
 * is false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class LevelCompleteScript : MonoBehaviour {

    public Transform starsContainer;
    public Text levelTitle;
    public Text scoreText;

    private Animator mAnimator;
    private FBTopListScript mFBTopListScript;

    private int mStarCount;
    
    int mIsShowHash = Animator.StringToHash("isShow");

    public static void CreateAndShow(Transform parent, int starCount, int score)
    {
        AudioManager.instance.PlayVictoryMusic();

        GameObject levelCompletePanel = Instantiate<GameObject>(Resources.Load<GameObject>("prefabs/Panel/LevelCompletePanel"));
        levelCompletePanel.transform.SetParent(parent, false);
        LevelCompleteScript levelCompletePanelScript = levelCompletePanel.GetComponent<LevelCompleteScript>();
        levelCompletePanelScript.InitAndShow(starCount, score);
    }

    /// <summary>
    /// SetStarsCount hides the unearned stars before PlayStarsAnimation animates the earned ones.
    /// mStarCount is set before PlayStarsAnimation reads it.
    /// </summary>
    private void InitAndShow(int starCount, int score)
    {
        mAnimator = gameObject.GetComponent<Animator>();
        mAnimator.enabled = true;
        mFBTopListScript = transform.GetComponentInChildren<FBTopListScript>();

        mAnimator.SetBool(mIsShowHash, true);

        mFBTopListScript.Show(RamData.level);

        levelTitle.text = string.Format("Level {0}", RamData.level);

        SetStarsCount(starCount);
        scoreText.text = score.ToString();
        mStarCount = starCount;
        PlayStarsAnimation();
    }

    /// <summary>
    /// Starts one coroutine per earned star. The number of star children caps the count.
    /// </summary>
    private void PlayStarsAnimation()
    {
        for (int i = 0; i < starsContainer.childCount;i++ )
        {
            if (i < mStarCount)
            {
                StartCoroutine(DelayShowStar(i));
            }
        }
    }

    IEnumerator DelayShowStar(int index)
    {
        // The delay is 0.3 + 0.35*index seconds: star 0 at 0.3, star 1 at 0.65 and star 2 at 1.0.
        yield return new WaitForSeconds(index * 0.35f + 0.3f);
        AudioManager.instance.PlayLevelCompleteStar(index+1);

        RectTransform starTransform = starsContainer.GetChild(index) as RectTransform;
        Animator animator = starTransform.GetComponent<Animator>();
        animator.SetBool(mIsShowHash, true);
    }
    
    /// <summary>
    /// The hide animation starts now, and DelayNext changes scene 0.5 seconds later.
    /// </summary>
    public void OnNextClicked()
    {
        AudioManager.instance.PlayButtonSound();
        mAnimator.SetBool(mIsShowHash, false);
        StartCoroutine(DelayNext());
    }

    IEnumerator DelayNext()
    {
        yield return new WaitForSeconds(0.5f);
        AdManager.instance.ShowAD();
        Application.LoadLevel("SelectLevelScene");
    }

    /// <summary>
    /// When not logged in, it shows the login notice on this panel's parent and shares nothing.
    /// </summary>
    public void OnShareClicked()
    {
        if (!FB.IsLoggedIn)
        {
            NoticePanelScript.CreateAndShow(transform.parent, NoticeType.FbNeedLogin);
            return;
        }
        // The shared message states the stars earned.
        string message = string.Format("I just completed level {0}, got {1} stars.", RamData.level, mStarCount);
        FBHandler.instance.Share(Config.APP_NAME, message);
    }

    /// <summary>
    /// Children with an index below count stay active and the rest are hidden. A count above the
    /// child count shows them all.
    /// </summary>
    public void SetStarsCount(int count)
    {
        for (int i = 0; i < starsContainer.transform.childCount; i++)
        {
            Transform childTransform = starsContainer.transform.GetChild(i);
            childTransform.gameObject.SetActive(i < count);
        }
    }

}
