using UnityEngine;
using SODA;

/// <summary>
/// The visual of a wheel tile. For now an empty object on the tile.
/// </summary>
public class WheelEffectObj : MonoBehaviour {
	public static WheelEffectObj CreateAndShow (Tile tile) {
		GameObject go = new GameObject("WheelEffect");
		go.transform.SetParent(tile.transform, false);
		return go.AddComponent<WheelEffectObj>();
	}

	public void playWheelRotateEffect () {
	}
}
