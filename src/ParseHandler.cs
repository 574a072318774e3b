using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The score and push server client. Sits on the managers object of LoginScene.
/// </summary>
public class ParseHandler : MonoBehaviour {
	public static ParseHandler instance = null;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Forgets the scores fetched for the last signed-in player.
	/// </summary>
	public void Clear () {
	}

	/// <summary>
	/// Fetches the best scores of these players (the player's own id first), then posts
	/// OnSynScoreSuccessNotifictation.
	/// </summary>
	public void FetchScores (List<string> fbIds) {
	}

	public void SubscribeNotification () {
	}

	public void UnSubscribeNotification () {
	}
}
