using UnityEngine;

/// <summary>
/// Shows interstitial ads through the ad network. Sits on the managers object of LoginScene.
/// </summary>
public class AdManager : MonoBehaviour {
	public static AdManager instance = null;

	private const string PLACEMENT = "default";

	void Awake () {
		instance = this;
	}

	public void ShowAD () {
		Ads.AdNetwork.ShowInterstitial(PLACEMENT);
	}
}
