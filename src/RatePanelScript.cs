/*
 * Shows a rate-the-game prompt whose wording depends on DBHandler.instance.rateBonus, and records
 * when it was shown in ratePopSecond. The first rating marks the game as rated, grants
 * Config.RATE_BONUS_GEM gems when rateBonus is 2, posts OnPurchaseDoneNotifycation and opens the
 * store page. The panel closes in every case.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatePanelScript : MonoBehaviour {
	public Text descriptionText;
	private Animator mAnimator;
	private int mIsShowHash = Animator.StringToHash("isShow");
	
	public static void CreateAndShow (Transform parent) {
		GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("prefabs/Panel/RatePanel"));
		go.transform.SetParent(parent, false);
		RatePanelScript ratePanelScript = go.GetComponent<RatePanelScript>();
		ratePanelScript.mAnimator = go.GetComponent <Animator>();
		ratePanelScript.Show();
	}
	
	private void Show () {
		this.mAnimator.enabled = true;
		this.mAnimator.SetBool(mIsShowHash, true);

		// Stored as soon as the panel shows, whether or not the player rates.
		DBHandler.instance.ratePopSecond = Util.GetSecondNow();
		int bonus = DBHandler.instance.rateBonus;
		// A rateBonus outside 0 to 2 leaves the prefab's text in place.
		if (bonus == 0) {
			descriptionText.text = "Like this game? Rate now?";
		} else if (bonus == 1) {
			descriptionText.text = "Rate the game five stars now?";
		} else if (bonus == 2) {
			descriptionText.text = "Rate five stars now and you will get " + Config.RATE_BONUS_GEM + " gems!";
		}
	}
	
	private void HideAndDestroy () {
		this.mAnimator.SetBool(mIsShowHash, false);
		GameObject.Destroy(this.gameObject, Config.PANEL_DESTROY_DELAY);
	}
	
	public void OnCloseClicked () {
		AudioManager.instance.PlayButtonSound ();
		HideAndDestroy ();
	}
	
	public void OnRateClicked () {
		AudioManager.instance.PlayButtonSound ();
		// The rated flag makes the bonus a one-time grant, so later clicks only close the panel.
		if (!DBHandler.instance.rated) {
			int bonus = DBHandler.instance.rateBonus;
			if (bonus == 2) {
				DBHandler.instance.AddGem(Config.RATE_BONUS_GEM);
			}
			NotificationCenter.defaultCenter.PostNotification (this, "OnPurchaseDoneNotifycation");
			DBHandler.instance.rated = true;
			Application.OpenURL("market://details?id=com.match3.cookie");  
		}
		HideAndDestroy ();
	}
}
