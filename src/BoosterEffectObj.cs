using UnityEngine;

/// <summary>
/// The effect of a booster used on the board: the booster's prefab
/// (prefabs/effects/booster_<key>, blank placeholder art) shown at the spot. The caller removes
/// it when it has played.
/// </summary>
public class BoosterEffectObj : MonoBehaviour {
	public static BoosterEffectObj CreateAndShow (Vector3 pos, string gameItemKey) {
		GameObject prefab = Resources.Load<GameObject>("prefabs/effects/booster_" + gameItemKey);
		GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("booster_" + gameItemKey);
		go.transform.position = pos;
		return go.AddComponent<BoosterEffectObj>();
	}
}
