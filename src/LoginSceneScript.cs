/*
 * Drives the login screen: the guest button goes straight to SelectLevelScene, while the FB button
 * starts a login and shows a loading overlay. A failed login hides the overlay again, and a
 * score-sync success notification loads SelectLevelScene. Observers registered in Start are
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginSceneScript : MonoBehaviour {
	public RectTransform loadingUIRectTransform;
	public GameObject fbLoginBtnGameObject;

	// Use this for initialization
	private void Start () {
		NotificationCenter.defaultCenter.AddObserver(this, "OnFBLoginNotifictation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnSynScoreSuccessNotifictation");
		// The FB button is shown only while no FB session exists.
		this.fbLoginBtnGameObject.SetActive(!FB.IsLoggedIn);
	}
	
	// Update is called once per frame
	private void Update () {

	}
	
	private void OnDestroy () {
		Debug.Log ("LoginScene OnDestroy() ");
		NotificationCenter.defaultCenter.RemoveObserver (this);
	}
	
	public void OnGuestBtnClicked () {
		AudioManager.instance.PlayButtonSound ();
		Application.LoadLevel ("SelectLevelScene");
	}
	
	public void OnFbBtnClicked () {
		AudioManager.instance.PlayButtonSound();
		FBHandler.instance.Login ();
		// Moving the overlay to last sibling draws it above the other UI under the same parent,
		// covering the buttons while login runs.
		this.loadingUIRectTransform.SetAsLastSibling ();
		this.loadingUIRectTransform.gameObject.SetActive (true);

	}
	
	public void OnFBLoginNotifictation () {
		if (!FB.IsLoggedIn) {
			this.loadingUIRectTransform.gameObject.SetActive (false);
		}
	}

	public void OnSynScoreSuccessNotifictation () {
		Application.LoadLevel ("SelectLevelScene");
		this.loadingUIRectTransform.gameObject.SetActive (false);
	}
}
