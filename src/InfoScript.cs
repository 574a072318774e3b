/*
 * Info popup. CreateAndShow instantiates the prefab, and InitAndShow plays the show animation,
 * shows the stored notification flag as a check mark and labels the FB button from FB.IsLoggedIn.
 * InitAndShow also subscribes to the login and logout notifications, and OnDestroy removes both.
 * Closing plays the hide animation and destroys the object 0.6 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;


public class InfoScript : MonoBehaviour {

    public GameObject notificationCheck;
    public Text fbButtonText;

    private Animator mAnimator;
  
    int mIsShowHash = Animator.StringToHash("isShow");

    public static void CreateAndShow(Transform parent)
    {
        GameObject infoPanel = Instantiate<GameObject>(Resources.Load<GameObject>("prefabs/Panel/InfoPanel"));
        infoPanel.transform.SetParent(parent, false);
        InfoScript infoPanelScript = infoPanel.GetComponent<InfoScript>();
        infoPanelScript.InitAndShow();
    }

    private void InitAndShow()
    {
        mAnimator = gameObject.GetComponent<Animator>();
        mAnimator.enabled = true;
        mAnimator.SetBool(mIsShowHash, true);
        AudioManager.instance.PlayPopWindowSoundWithDelay(0.1f);

        notificationCheck.SetActive(DBHandler.instance.notification);
        // The label is refreshed later by OnFBLoginNotifictation and OnFBLogoutNotifictation.
        fbButtonText.text = FB.IsLoggedIn ? "Logout" : "Connect";
        NotificationCenter.defaultCenter.AddObserver(this, "OnFBLoginNotifictation");
        NotificationCenter.defaultCenter.AddObserver(this, "OnFBLogoutNotifictation");
    }

    private void HideAndDestroy()
    {
        mAnimator.SetBool(mIsShowHash, false);
        Destroy(gameObject, 0.6f);
    }

    public void OnCloseClicked()
    {
        HideAndDestroy();
        AudioManager.instance.PlayButtonSound();
    }

    /// <summary>
    /// Toggles the stored flag without calling ParseHandler, unlike OnCheckClicked.
    /// </summary>
    public void OnNotificationClicked()
    {
        DBHandler.instance.notification = !DBHandler.instance.notification;
        notificationCheck.SetActive(DBHandler.instance.notification);
    }

    public void OnMailClicked()
    {
        AudioManager.instance.PlayButtonSound();
        string address = "support@gamestudio.example";
        string title = "Sweet Cookie Blast Support";

        // The subject is escaped with Uri.EscapeDataString, so spaces become %20 in the mailto
        // link.
        Application.OpenURL("mailto:" + address + "?subject=" + System.Uri.EscapeDataString(title));
    }

    /// <summary>
    /// Only starts login or logout. The label is updated by the notification handlers, not here.
    /// </summary>
    public void OnFBClicked()
    {
        if (FB.IsLoggedIn)
        {
            FBHandler.instance.Logout();
        }
        else
        {
            FBHandler.instance.Login();
        }

        AudioManager.instance.PlayButtonSound();
    }

    /// <summary>
    /// Treats the check mark's new visibility as the source of truth and subscribes or unsubscribes
    /// through ParseHandler to match. activeInHierarchy is also false when a parent is inactive.
    /// </summary>
    public void OnCheckClicked()
    {
        AudioManager.instance.PlayButtonSound();
        notificationCheck.SetActive(!notificationCheck.activeInHierarchy);
        DBHandler.instance.notification = notificationCheck.activeInHierarchy;
        if (DBHandler.instance.notification)
        {
            ParseHandler.instance.SubscribeNotification();
        }
        else
        {
            ParseHandler.instance.UnSubscribeNotification();
        }
    }

    public void OnFBLoginNotifictation()
    {
        fbButtonText.text = FB.IsLoggedIn ? "Logout" : "Connect";
    }

    public void OnFBLogoutNotifictation()
    {
        fbButtonText.text = "Connect";
    }

    void OnDestroy()
    {
        NotificationCenter.defaultCenter.RemoveObserver(this);
    }
	
}
