/*
 * Opens the shop panel by instantiating its prefab under a given parent and playing its show
 * animation, then builds one clickable row for each IabScript SKU from the GEMS and PRICE tables.
 * Clicking a row starts IabScript.Purchase with that row's index. The outcome comes back as a
 * NotificationCenter call: success reloads the gem count from DBHandler, and failure shows a
 * message. Observers are added in InitAndShow, which is called only from CreateAndShow, and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gem shop, opened over the panel that ran short of gems: a row per store item with its gems
/// and price. The gems arrive through IabScript once the store has been paid.
/// </summary>
public class ShopScript : MonoBehaviour {
	public Text gemCountText;
	public Text messageText;
	public GameObject rowPrefab;
	public RectTransform rowContainer;

	private Animator mAnimator;
	private int mIsShowHash = Animator.StringToHash("isShow");

	public static void CreateAndShow (Transform parent) {
		GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("prefabs/Panel/ShopPanel"));
		go.transform.SetParent(parent, false);
		go.GetComponent<ShopScript>().InitAndShow();
	}

	private void InitAndShow () {
		this.mAnimator = gameObject.GetComponent<Animator>();
		this.mAnimator.enabled = true;
		this.mAnimator.SetBool(mIsShowHash, true);
		AudioManager.instance.PlayPopWindowSoundWithDelay(0.1f);

		for (int i = 0; i < IabScript.instance.SKUS.Length; i++) {
			// This per-iteration copy lets each listener keep its own row number instead of the
			// loop's final value.
			int index = i;
			RectTransform row = Instantiate<GameObject>(this.rowPrefab).transform as RectTransform;
			row.name = "Row" + i;
			row.SetParent(this.rowContainer, false);
			row.gameObject.SetActive(true);
			// Rows stack downward 90 units apart, so row 2 sits at y = -180.
			row.anchoredPosition = new Vector2(0, -i * 90);
			// GEMS and PRICE are read by the SKUS index, so each needs at least as many entries as
			// SKUS.
			row.Find("Gems").GetComponent<Text>().text = IabScript.GEMS[i] + " gems";
			row.Find("Price").GetComponent<Text>().text = IabScript.PRICE[i];
			row.GetComponent<Button>().onClick.AddListener(() => OnBuyClicked(index));
		}
		this.gemCountText.text = DBHandler.instance.GetGemCount().ToString();
		NotificationCenter.defaultCenter.AddObserver(this, "OnPurchaseDoneNotifycation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnPurchaseFailedNotifycation");
	}

	private void HideAndDestroy () {
		this.mAnimator.SetBool(mIsShowHash, false);
		GameObject.Destroy(this.gameObject, Config.PANEL_DESTROY_DELAY);
	}

	private void OnDestroy () {
		NotificationCenter.defaultCenter.RemoveObserver(this);
	}

	public void OnCloseClicked () {
		AudioManager.instance.PlayButtonSound();
		HideAndDestroy();
	}

	public void OnBuyClicked (int index) {
		AudioManager.instance.PlayButtonSound();
		this.messageText.text = "";
		IabScript.instance.Purchase(index);
	}

	public void OnPurchaseDoneNotifycation () {
		this.gemCountText.text = DBHandler.instance.GetGemCount().ToString();
	}

	public void OnPurchaseFailedNotifycation () {
		this.messageText.text = "Purchase failed";
	}
}
