using UnityEngine;
using SODA;

/// <summary>
/// The visual of a gingerman tile, which jumps and blinks while the tile stays put. For now an
/// empty object on the tile.
/// </summary>
public class GingermanEffectObj : MonoBehaviour {
	public static GingermanEffectObj CreateAndShow (Tile tile) {
		GameObject go = new GameObject("GingermanEffect");
		go.transform.SetParent(tile.transform, false);
		return go.AddComponent<GingermanEffectObj>();
	}

	public void playGingermanEffect (enumGingermanEffectType type) {
	}

	public GameObject getEffectGO () {
		return gameObject;
	}
}
