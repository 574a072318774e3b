using UnityEngine;
using SODA;

/// <summary>
/// The visual of a wheel, in place of its hidden tile (placeholder art: the tile's sprite). Each
/// turn of the wheel turns it a quarter anticlockwise, as its four pieces move.
/// </summary>
public class WheelEffectObj : MonoBehaviour {
	public static WheelEffectObj CreateAndShow (Tile tile) {
		GameObject go = new GameObject("WheelEffect");
		go.transform.SetParent(tile.transform.parent, false);
		go.transform.position = tile.transform.position;
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = tile.GetComponent<SpriteRenderer>().sprite;
		renderer.sortingLayerName = "wheel";
		return go.AddComponent<WheelEffectObj>();
	}

	public void playWheelRotateEffect () {
		transform.Rotate(0f, 0f, 90f);
	}
}
