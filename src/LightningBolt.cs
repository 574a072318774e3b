using UnityEngine;
using SODA;

/// <summary>
/// The bolt from a colour bomb to one of its targets: an object under the parent laid along the
/// line between the two tiles (its x scale is the bolt's length). The art is a blank placeholder.
/// </summary>
public class LightningBolt : MonoBehaviour {
	public static LightningBolt CreateAndShow (Tile from, Tile to, Transform parent) {
		GameObject go = new GameObject("LightningBolt");
		go.transform.SetParent(parent, false);
		Vector3 posFrom = from.transform.position;
		Vector3 posTo = to.transform.position;
		go.transform.position = (posFrom + posTo) / 2f;
		go.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(posTo.y - posFrom.y, posTo.x - posFrom.x) * Mathf.Rad2Deg);
		go.transform.localScale = new Vector3(Vector3.Distance(posFrom, posTo), 1f, 1f);
		return go.AddComponent<LightningBolt>();
	}

	public void delayRemoveEffect (float delay) {
		Destroy(gameObject, delay);
	}
}
