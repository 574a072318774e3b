using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The goal preview shown once the loading cover is gone: the level's targets in a row, shown
/// for showTime seconds, while the panel covers the board.
/// </summary>
public class TargetPreviewScript : MonoBehaviour {
	public GameObject panel;
	public RectTransform singleTargetPrefab;
	public RectTransform targetContainer;
	public int targetWidth = 100;
	public float showTime = 2.0f;

	public void Show (List<TargetInfo> targets) {
		foreach (RectTransform child in this.targetContainer) {
			Destroy(child.gameObject);
		}
		for (int i = 0; i < targets.Count; i ++) {
			RectTransform go = GameObject.Instantiate(this.singleTargetPrefab);
			go.GetComponent<SingleTargetScript>().Set(targets[i].targetImagePath, targets[i].collectCount, targets[i].targetCount);
			go.SetParent(this.targetContainer, false);
			go.anchoredPosition = new Vector2(-this.targetWidth*targets.Count/2 + i*this.targetWidth + this.targetWidth/2, 0);
		}
		panel.SetActive(true);
		StartCoroutine(DelayHide());
	}

	IEnumerator DelayHide () {
		yield return new WaitForSeconds(showTime);
		panel.SetActive(false);
	}
}
