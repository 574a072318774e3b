using UnityEngine;

/// <summary>
/// Shows interstitial ads. Sits on the managers object of LoginScene.
/// </summary>
public class AdManager : MonoBehaviour {
	public static AdManager instance = null;

	void Awake () {
		instance = this;
	}

	public void ShowAD () {
	}
}
