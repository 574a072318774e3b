/*
 * Shows the out-of-moves panel, or a mice-ran-away variant from a different prefab, with the
 * player's gem count and a continue price of Config.ADD5MOVES_GEM. For the normal variant it lays
 * out one target icon per TargetInfo in a centred row. Buying spends gems and continues the level
 * through the SODA.TileMap on the LevelDataScene object, or opens the shop when gems fall short.
 * Closing hands the same target list to FailedPanelScript.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OutMoveScript : MonoBehaviour {
	public Text gemCountText;
	public Text continueText;
	public RectTransform singleTargetPrefab;
	public RectTransform targetContainer;
	public int targetWidth = 100;
	private bool m_bMiceRunAway = false;

	private Animator mAnimator;

	private List<TargetInfo> m_targets;

	int mIsShowHash = Animator.StringToHash("isShow");
	
	public static void CreateAndShow (Transform parent, List<TargetInfo> targets) {
		OutMoveScript.CreateAndShow (parent, targets, false);
	}
	
	public static void CreateAndShow (Transform parent, List<TargetInfo> targets, bool bMiceRunAway) {
		string strPath = "prefabs/Panel/OutMovePanel";
		if (bMiceRunAway) {
			strPath = "prefabs/Panel/MiceRanawayPanel";
		}
		GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(strPath));
		go.transform.SetParent(parent, false);

		OutMoveScript outMoveScript = go.GetComponent<OutMoveScript>();
		outMoveScript.m_bMiceRunAway = bMiceRunAway;
		// Kept so OnCloseClicked can pass the targets on to the failed panel.
		outMoveScript.m_targets = targets;

		outMoveScript.InitAndShow(targets);
	}
	
	private void InitAndShow (List<TargetInfo> targets) {
		this.gemCountText.text = DBHandler.instance.GetGemCount().ToString();
		this.continueText.text = string.Format("Go on with {0}", Config.ADD5MOVES_GEM);
		this.mAnimator = gameObject.GetComponent<Animator>();
		this.mAnimator.enabled = true;
		this.mAnimator.SetBool(mIsShowHash, true);
		
		// Clears icons placed in the prefab before new ones are added. The mice variant returns
		// right after this, so its container ends up empty.
		foreach (RectTransform child in this.targetContainer) {
			Destroy(child.gameObject);
		}

		if (m_bMiceRunAway) {
			return;
		}

		for (int i = 0; i < targets.Count; i ++) {
			RectTransform go = GameObject.Instantiate(this.singleTargetPrefab);
			SingleTargetScript singleTargetScript = go.GetComponent<SingleTargetScript>();
			singleTargetScript.Set(targets[i].targetImagePath, targets[i].collectCount, targets[i].targetCount);
			go.SetParent(this.targetContainer, false);
			// Centres the row on x = 0. With targetWidth 100 and three targets the start is -150,
			// so the icons sit at -100, 0 and 100; with two targets they sit at -50 and 50. All
			// terms are ints, so halves are truncated.
			go.anchoredPosition = new Vector2(-this.targetWidth*targets.Count/2 + i*this.targetWidth + this.targetWidth/2, 6);
		}
	}
	
	private void HideAndDestroy () {
		this.mAnimator.SetBool(mIsShowHash, false);
		GameObject.Destroy(this.gameObject, Config.PANEL_DESTROY_DELAY);
	}
	
	public void OnCloseClicked () {
		HideAndDestroy ();
		AudioManager.instance.PlayButtonSound();
		FailedPanelScript.CreateAndShow(this.transform.parent, this.m_targets);
	}
	
	public void OnBuyMovesClicked () {
		AudioManager.instance.PlayButtonSound();
		int needGemCount = Config.ADD5MOVES_GEM;
		if (DBHandler.instance.GetGemCount () >= needGemCount) {
			HideAndDestroy();
			GameObject levelDataSceneGameObject = GameObject.Find("LevelDataScene");
			SODA.TileMap tileMap = levelDataSceneGameObject.GetComponent<SODA.TileMap>();
			if (tileMap == null) {
				Debug.Log ("-------OnBuyMovesClicked------error!!");
				return;
			}
			// Gems are taken only once the TileMap has been found.
			DBHandler.instance.AddGem (-needGemCount);
			tileMap.add5MovesPlayOn();
		} else {
			ShopScript.CreateAndShow(this.transform.parent);
		}
	}
}
