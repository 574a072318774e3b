/*
 * Shows the refill-hearts panel, which offers two routes: asking FB friends for hearts, or buying
 * a full refill for Config.REFILL_HEART_GEM gems. Asking needs an FB session and otherwise raises
 * the FbNeedLogin notice. Buying first checks that hearts are not already full, then either opens
 * the shop when gems are short or spends the gems, refills every heart and posts
 * OnPurchaseDoneNotifycation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RefillHeartScript: MonoBehaviour {
	private Animator mAnimator;
	int mIsShowHash = Animator.StringToHash("isShow");
	
	public static void CreateAndShow (Transform parent) {
		GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("prefabs/Panel/RefillHeartPanel"));
		go.transform.SetParent(parent, false);
		
		RefillHeartScript panelScript = go.GetComponent<RefillHeartScript>();
		
		panelScript.InitAndShow();
	}

	private void InitAndShow () {
		this.mAnimator = gameObject.GetComponent<Animator>();
		this.mAnimator.enabled = true;
		this.mAnimator.SetBool(mIsShowHash, true);

		AudioManager.instance.PlayPopWindowSoundWithDelay (0.1f);
	}
	
	private void HideAndDestroy () {
		this.mAnimator.SetBool(mIsShowHash, false);
		GameObject.Destroy(this.gameObject, Config.PANEL_DESTROY_DELAY);
	}
	
	public void OnCloseClicked () {
		AudioManager.instance.PlayButtonSound ();
		HideAndDestroy ();
	}
	
	public void OnAskFriendsClicked () {
		AudioManager.instance.PlayButtonSound ();
		if (!FB.IsLoggedIn) {
			NoticePanelScript.CreateAndShow (this.transform.parent, NoticeType.FbNeedLogin);
		} else {
			FBHandler.instance.AskForHeart();
		}
	}
	
	public void OnBuyClicked () {
		AudioManager.instance.PlayButtonSound ();

		LifeInfo lifeInfo = DBHandler.instance.GetLifeInfo ();
		// Full hearts stop the purchase before any gem check, so no gems are spent and this panel
		// stays open beneath the HeartFull notice.
		if (lifeInfo.maxLifeCount == lifeInfo.lifeCount) {
			NoticePanelScript.CreateAndShow(this.transform.parent, NoticeType.HeartFull);
			return;
		}
		
		int gemCount = DBHandler.instance.GetGemCount();
		if (gemCount < Config.REFILL_HEART_GEM) {
			ShopScript.CreateAndShow(this.transform.parent);
		} else {
			DBHandler.instance.AddGem (- Config.REFILL_HEART_GEM);
			DBHandler.instance.refillAllHeart();
			NotificationCenter.defaultCenter.PostNotification (this, "OnPurchaseDoneNotifycation");
            // The coroutine runs on this panel, so the sound depends on the panel outliving the
            // 0.1 second wait before its delayed destruction.
            StartCoroutine(DelayPlayFillHeartSound());
			HideAndDestroy();
		}
	}

    private IEnumerator DelayPlayFillHeartSound () {
        yield return new WaitForSeconds(0.1f);
        AudioManager.instance.PlayHeartFullSound();
    }
}
