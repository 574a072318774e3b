/*
 * Shows a quit-level confirmation panel with resume and quit buttons. Both buttons play the hide
 * animation and destroy the panel after Config.PANEL_DESTROY_DELAY.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitPanelScript : MonoBehaviour {
	private Animator mAnimator;
	private int mIsShowHash = Animator.StringToHash("isShow");
	
	public static void CreateAndShow (Transform parent) {
		GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("prefabs/Panel/QuitPanel"));
		go.transform.SetParent(parent, false);
		
		QuitPanelScript quitPanelScript = go.GetComponent<QuitPanelScript>();
		quitPanelScript.InitAndShow();
	}
	
	private void InitAndShow () {
		this.mAnimator = gameObject.GetComponent<Animator>();
		this.mAnimator.enabled = true;
		this.mAnimator.SetBool(mIsShowHash, true);
	}
	
	private void HideAndDestroy () {
		this.mAnimator.SetBool(mIsShowHash, false);
		GameObject.Destroy(this.gameObject, Config.PANEL_DESTROY_DELAY);
	}
	
	public void OnQuitClicked () {
		AudioManager.instance.PlayButtonSound ();
		HideAndDestroy ();

        // Quitting leads to the failed panel under the same parent. It passes null where
        // OutMoveScript passes its target list.
        FailedPanelScript.CreateAndShow(this.transform.parent, null);
	}
	
	public void OnResumeClicked () {
		AudioManager.instance.PlayButtonSound ();
		HideAndDestroy ();
	}
}
