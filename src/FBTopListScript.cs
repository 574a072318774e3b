using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Friends' best scores for a level, on the level-complete panel: a row per player (the signed-in
/// player among them), best first, each with the name, the score and the avatar.
/// </summary>
public class FBTopListScript : MonoBehaviour {
	private const float ROW_HEIGHT = 60;

	private Dictionary<string, RawImage> mAvatarImages = new Dictionary<string, RawImage>();

	public void Show (int level) {
		List<KeyValuePair<string, int>> scores = new List<KeyValuePair<string, int>>(ParseHandler.instance.GetScores(level));
		scores.Sort((a, b) => b.Value.CompareTo(a.Value));
		for (int i = 0; i < scores.Count; i++) {
			string id = scores[i].Key;
			GameObject row = new GameObject("Row" + i, typeof(RectTransform));
			row.transform.SetParent(transform, false);
			RectTransform rowTransform = row.transform as RectTransform;
			rowTransform.anchoredPosition = new Vector2(0, -i * ROW_HEIGHT);
			rowTransform.sizeDelta = new Vector2(400, ROW_HEIGHT);
			row.AddComponent<Text>().text = string.Format("{0}. {1} {2}", i + 1, GetName(id), scores[i].Value);

			GameObject avatar = new GameObject("Avatar", typeof(RectTransform));
			avatar.transform.SetParent(row.transform, false);
			RawImage avatarImage = avatar.AddComponent<RawImage>();
			Texture texture;
			if (FBHandler.instance.avatars.TryGetValue(id, out texture)) {
				avatarImage.texture = texture;
			}
			mAvatarImages[id] = avatarImage;
		}
		NotificationCenter.defaultCenter.AddObserver(this, "OnAvatarNotifictation");
	}

	/// <summary>
	/// A picture that arrives after the list was shown.
	/// </summary>
	public void OnAvatarNotifictation (Hashtable data) {
		string id = (string)data["id"];
		if (mAvatarImages.ContainsKey(id)) {
			mAvatarImages[id].texture = FBHandler.instance.avatars[id];
		}
	}

	private void OnDestroy () {
		NotificationCenter.defaultCenter.RemoveObserver(this);
	}

	private string GetName (string id) {
		return id == FBHandler.instance.user.userId ? FBHandler.instance.user.name : FBHandler.instance.friends[id].name;
	}
}
