using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The level-failed panel: the targets still unmet, when given (null when the player quit), and
/// a button back to the level select.
/// </summary>
public class FailedPanelScript : MonoBehaviour {
	public GameObject singleTargetPrefab;
	public RectTransform targetContainer;
	public int targetWidth = 100;

	private Animator mAnimator;
	private int mIsShowHash = Animator.StringToHash("isShow");

	public static void CreateAndShow (Transform parent, List<TargetInfo> targets) {
		GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("prefabs/Panel/FailedPanel"));
		go.transform.SetParent(parent, false);
		go.GetComponent<FailedPanelScript>().InitAndShow(targets);
	}

	private void InitAndShow (List<TargetInfo> targets) {
		this.mAnimator = gameObject.GetComponent<Animator>();
		this.mAnimator.enabled = true;
		this.mAnimator.SetBool(mIsShowHash, true);
		AudioManager.instance.PlayPopWindowSoundWithDelay(0.1f);

		if (targets == null) {
			return;
		}
		List<TargetInfo> unmet = targets.FindAll(t => t.collectCount < t.targetCount);
		// Laid out as OutMoveScript lays out its targets, centred on the container.
		for (int i = 0; i < unmet.Count; i++) {
			RectTransform go = GameObject.Instantiate(this.singleTargetPrefab).transform as RectTransform;
			go.GetComponent<SingleTargetScript>().Set(unmet[i].targetImagePath, unmet[i].collectCount, unmet[i].targetCount);
			go.SetParent(this.targetContainer, false);
			go.anchoredPosition = new Vector2(-this.targetWidth*unmet.Count/2 + i*this.targetWidth + this.targetWidth/2, 0);
		}
	}

	public void OnBackClicked () {
		AudioManager.instance.PlayButtonSound();
		this.mAnimator.SetBool(mIsShowHash, false);
		Application.LoadLevel("SelectLevelScene");
	}
}
