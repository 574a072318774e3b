/*
 * Shows a one-button notice panel loaded from a prefab. CreateAndShow instantiates it under the
 * given parent, stores the NoticeType and starts the show animation, and the type then picks the
 * message text. Closing or pressing OK sets isShow false so the hide animation plays, and destroys
 * the panel after Config.PANEL_DESTROY_DELAY. OK also starts an FB login for FbNeedLogin or quits
 * the application for QuitGame.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticePanelScript : MonoBehaviour {
	public Text descriptionText;
	public Text btnText;

	private NoticeType mNoticeType;
	private Animator mAnimator;
	private int mIsShowHash = Animator.StringToHash("isShow");

	public static void CreateAndShow (Transform parent, NoticeType noticeType) {
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("prefabs/Panel/NoticePanel"));
        go.transform.SetParent(parent, false);
        NoticePanelScript noticePanelScript = go.GetComponent<NoticePanelScript>();
        noticePanelScript.mAnimator = go.GetComponent <Animator>();
        noticePanelScript.mNoticeType = noticeType;
        noticePanelScript.Show();
	}

	private void Show () {
		this.mAnimator.enabled = true;
		this.mAnimator.SetBool(mIsShowHash, true);

		// Only QuitGame changes the button label, so other types keep the prefab's label. A type
		// not listed here keeps the prefab's description as well.
		if (this.mNoticeType == NoticeType.FbNeedLogin) {
			this.descriptionText.text = "You must connect to Facebook first!";
		} else if (this.mNoticeType == NoticeType.HeartFull) {
			this.descriptionText.text = "Your heart is full!";
		} else if (this.mNoticeType == NoticeType.MaxLevel) {
			this.descriptionText.text = "More levels will come soon!";
		} else if (this.mNoticeType == NoticeType.QuitGame) {
			this.descriptionText.text = "Do you want to quit the game now?";
			this.btnText.text = "Quit";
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

	public void OnOkClicked() {
		AudioManager.instance.PlayButtonSound ();
		HideAndDestroy ();

		if (this.mNoticeType == NoticeType.FbNeedLogin) {
			FBHandler.instance.Login ();
		} else if (this.mNoticeType == NoticeType.QuitGame) {
			Application.Quit ();
		}
	}
}
