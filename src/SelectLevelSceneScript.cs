using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level select: a button per shipped level (and one past them, for levels to come), the gem and
/// heart counts, the buttons that open the menu panels, and the friends' heart requests and gifts
/// (a click on one answers it).
/// </summary>
public class SelectLevelSceneScript : MonoBehaviour {
	public Text gemText;
	public Text heartText;
	public GameObject levelButtonPrefab;
	public RectTransform levelContainer;
	public GameObject messageRowPrefab;
	public RectTransform messageContainer;

	/// <summary>
	/// The levels shipped in the board's level data.
	/// </summary>
	private int mLevelCount;

	private void Start () {
		NotificationCenter.defaultCenter.AddObserver(this, "OnPurchaseDoneNotifycation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnMessageNotifictation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnFBLogoutNotifictation");
		mLevelCount = SODA.LevelDropParamLoader.getInstance().listLevels.Count;
		for (int i = 0; i <= mLevelCount; i++) {
			int level = i + 1;
			RectTransform button = Instantiate<GameObject>(this.levelButtonPrefab).transform as RectTransform;
			button.name = "Level" + level;
			button.SetParent(this.levelContainer, false);
			button.anchoredPosition = new Vector2(-200 + i % 3 * 200, -i / 3 * 160);
			button.GetComponentInChildren<Text>().text = level.ToString();
			button.GetComponent<Button>().onClick.AddListener(() => OnLevelClicked(level));
		}
		OnPurchaseDoneNotifycation();
		OnMessageNotifictation();
		if (FB.IsLoggedIn) {
			FBHandler.instance.CheckIncomingMessage();
		}
	}

	private void OnDestroy () {
		NotificationCenter.defaultCenter.RemoveObserver(this);
	}

	public void OnPurchaseDoneNotifycation () {
		this.gemText.text = DBHandler.instance.GetGemCount().ToString();
		this.heartText.text = DBHandler.instance.GetLifeInfo().lifeCount.ToString();
	}

	public void OnMessageNotifictation () {
		foreach (Transform child in this.messageContainer) {
			Destroy(child.gameObject);
		}
		int i = 0;
		foreach (FBMessage message in FBHandler.instance.messages.Values) {
			FBMessage answered = message;
			RectTransform row = Instantiate<GameObject>(this.messageRowPrefab).transform as RectTransform;
			row.name = "Message" + i;
			row.SetParent(this.messageContainer, false);
			row.gameObject.SetActive(true);
			row.anchoredPosition = new Vector2(0, -i++ * 80);
			row.GetComponentInChildren<Text>().text = message.fromName + (IsGift(message) ? " sent you a heart" : " asks for a heart");
			row.GetComponent<Button>().onClick.AddListener(() => OnMessageClicked(answered));
		}
	}

	/// <summary>
	/// Logging out drops the messages without a message notification.
	/// </summary>
	public void OnFBLogoutNotifictation () {
		OnMessageNotifictation();
	}

	/// <summary>
	/// A gift adds a heart; a request is answered with a heart. Either way the message is deleted.
	/// </summary>
	public void OnMessageClicked (FBMessage message) {
		AudioManager.instance.PlayButtonSound();
		if (IsGift(message)) {
			DBHandler.instance.addOneLife();
			OnPurchaseDoneNotifycation();
		} else {
			FBHandler.instance.SendHeart(new string[] { message.from });
		}
		FBHandler.instance.DeleteMessage(message.messageId);
	}

	private bool IsGift (FBMessage message) {
		return message.data.IndexOf(Config.FB_SENDHEART_KEY) >= 0;
	}

	public void OnInviteClicked () {
		AudioManager.instance.PlayButtonSound();
		if (!FB.IsLoggedIn) {
			NoticePanelScript.CreateAndShow(transform, NoticeType.FbNeedLogin);
		} else {
			FBHandler.instance.InviteFriends();
		}
	}

	public void OnLevelClicked (int level) {
		AudioManager.instance.PlayButtonSound();
		if (level > mLevelCount) {
			NoticePanelScript.CreateAndShow(transform, NoticeType.MaxLevel);
		} else if (DBHandler.instance.GetLifeInfo().lifeCount == 0) {
			RefillHeartScript.CreateAndShow(transform);
		} else {
			// The heart comes back when the level is completed (GameSceneUIScript.ShowLevelComplete).
			DBHandler.instance.useOneLife();
			RamData.level = level;
			Application.LoadLevel("GameScene");
		}
	}

	public void OnInfoClicked () {
		AudioManager.instance.PlayButtonSound();
		InfoScript.CreateAndShow(transform);
	}

	public void OnRateClicked () {
		AudioManager.instance.PlayButtonSound();
		RatePanelScript.CreateAndShow(transform);
	}

	public void OnHeartClicked () {
		AudioManager.instance.PlayButtonSound();
		RefillHeartScript.CreateAndShow(transform);
	}

	public void OnShopClicked () {
		AudioManager.instance.PlayButtonSound();
		ShopScript.CreateAndShow(transform);
	}

	public void OnBackClicked () {
		AudioManager.instance.PlayButtonSound();
		NoticePanelScript.CreateAndShow(transform, NoticeType.QuitGame);
	}
}
