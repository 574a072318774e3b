using UnityEngine;
using SODA;

/// <summary>
/// The visual of a gingerman, in place of its hidden tile (placeholder art: the tile's sprite). It
/// jumps and blinks (a squash), flies ahead when the gingerman jumps, otherwise keeps to its tile
/// (which falls and swaps like any piece), and goes when the tile does.
/// </summary>
public class GingermanEffectObj : MonoBehaviour {
	private Tile m_tile;

	public static GingermanEffectObj CreateAndShow (Tile tile) {
		GameObject go = new GameObject("GingermanEffect");
		go.transform.SetParent(tile.transform.parent, false);
		go.transform.position = tile.transform.position;
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = tile.GetComponent<SpriteRenderer>().sprite;
		renderer.sortingLayerName = "elem";
		GingermanEffectObj effect = go.AddComponent<GingermanEffectObj>();
		effect.m_tile = tile;
		return effect;
	}

	public void playGingermanEffect (enumGingermanEffectType type) {
		float scale = type == enumGingermanEffectType.EnumGingermanEffectType_Jump ? 1.2f : 1.05f;
		LeanTween.scale(gameObject, new Vector3(scale, scale, 1f), 0.1f).setRepeat(2).setLoopPingPong();
	}

	public GameObject getEffectGO () {
		return gameObject;
	}

	void Update () {
		if (m_tile == null) {
			Destroy(gameObject);
			return;
		}
		if (!LeanTween.isTweening(gameObject)) {
			transform.position = m_tile.transform.position;
		}
	}
}
