/*
 * Shows a purchase panel for one game item, named by a key into Config.GAMEITEMS, filling in its
 * name, description, price and icon along with the player's gem count. Buying deducts the item's
 * cost, refills that item in DBHandler and posts OnGameItemChangedNotification so observers can
 * refresh. If gems fall short, the shop opens on top and this panel stays open.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItemScript : MonoBehaviour {
	public Text gemCountText;
	public Text descriptionText;
	public Text itemNameText;
	public Text priceText;
	public Image itemIcon;

	private string mItemKey;
	private Animator mAnimator;
	private int mIsShowHash = Animator.StringToHash("isShow");
	
	public static void CreateAndShow (Transform parent, string itemKey) {
		GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("prefabs/Panel/PurchaseItemPanel"));
		go.transform.SetParent(parent, false);
		
		PurchaseItemScript purchaseItemScript = go.GetComponent<PurchaseItemScript>();
		purchaseItemScript.mItemKey = itemKey;
		
		purchaseItemScript.InitAndShow();
	}
	
	private void InitAndShow () {
		this.gemCountText.text = DBHandler.instance.GetGemCount().ToString();
		this.mAnimator = gameObject.GetComponent<Animator>();
		
		// OnBuyClicked looks the same key up again, so the price charged is read from
		// Config.GAMEITEMS at purchase time, not from the displayed text.
		GameItem gameItem = Config.GAMEITEMS[this.mItemKey];
		itemNameText.text = gameItem.name;
		descriptionText.text = gameItem.description;
		priceText.text = string.Format ("Buy for {0}", gameItem.cost);
		
		itemIcon.sprite = Resources.Load<Sprite>(gameItem.iconPath);

		this.mAnimator.enabled = true;
		this.mAnimator.SetBool(mIsShowHash, true);
		AudioManager.instance.PlayPopWindowSoundWithDelay (0.1f);
	}
	
	private void HideAndDestroy () {
		this.mAnimator.SetBool(mIsShowHash, false);
		GameObject.Destroy(this.gameObject, Config.PANEL_DESTROY_DELAY);
	}
	
	public void OnCloseClicked () {
		HideAndDestroy ();
		AudioManager.instance.PlayButtonSound ();
	}
	
	public void OnBuyClicked () {
		AudioManager.instance.PlayButtonSound ();
		int needGemCount = Config.GAMEITEMS [this.mItemKey].cost;
		if (DBHandler.instance.GetGemCount () >= needGemCount) {
			HideAndDestroy();
			// The cost is negated because AddGem is used both to add gems and to remove them.
			DBHandler.instance.AddGem (-1*needGemCount);
			DBHandler.instance.RefillGameItem (this.mItemKey);
			NotificationCenter.defaultCenter.PostNotification (this, "OnGameItemChangedNotification");
		} else {
			ShopScript.CreateAndShow(this.transform.parent);
		}
	}
}
