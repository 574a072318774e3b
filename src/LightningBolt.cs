using UnityEngine;
using SODA;

/// <summary>
/// The bolt from a colour bomb to one of its targets. For now an empty object under the parent.
/// </summary>
public class LightningBolt : MonoBehaviour {
	public static LightningBolt CreateAndShow (Tile from, Tile to, Transform parent) {
		GameObject go = new GameObject("LightningBolt");
		go.transform.SetParent(parent, false);
		return go.AddComponent<LightningBolt>();
	}

	public void delayRemoveEffect (float delay) {
		Destroy(gameObject, delay);
	}
}
