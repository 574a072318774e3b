using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level select: a button per shipped level (and one past them, for levels to come), the gem and
/// heart counts, and the buttons that open the menu panels.
/// </summary>
public class SelectLevelSceneScript : MonoBehaviour {
	public Text gemText;
	public Text heartText;
	public GameObject levelButtonPrefab;
	public RectTransform levelContainer;

	private void Start () {
		NotificationCenter.defaultCenter.AddObserver(this, "OnPurchaseDoneNotifycation");
		for (int i = 0; i <= Config.LEVEL_COUNT; i++) {
			int level = i + 1;
			RectTransform button = Instantiate<GameObject>(this.levelButtonPrefab).transform as RectTransform;
			button.name = "Level" + level;
			button.SetParent(this.levelContainer, false);
			button.anchoredPosition = new Vector2(-200 + i % 3 * 200, -i / 3 * 160);
			button.GetComponentInChildren<Text>().text = level.ToString();
			button.GetComponent<Button>().onClick.AddListener(() => OnLevelClicked(level));
		}
		OnPurchaseDoneNotifycation();
	}

	private void OnDestroy () {
		NotificationCenter.defaultCenter.RemoveObserver(this);
	}

	public void OnPurchaseDoneNotifycation () {
		this.gemText.text = DBHandler.instance.GetGemCount().ToString();
		this.heartText.text = DBHandler.instance.GetLifeInfo().lifeCount.ToString();
	}

	public void OnLevelClicked (int level) {
		AudioManager.instance.PlayButtonSound();
		if (level > Config.LEVEL_COUNT) {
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
