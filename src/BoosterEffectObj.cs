using UnityEngine;

/// <summary>
/// The effect of a booster used on the board. For now an empty object at the spot.
/// </summary>
public class BoosterEffectObj : MonoBehaviour {
	public static BoosterEffectObj CreateAndShow (Vector3 pos, string gameItemKey) {
		GameObject go = new GameObject("BoosterEffect_" + gameItemKey);
		go.transform.position = pos;
		return go.AddComponent<BoosterEffectObj>();
	}
}
