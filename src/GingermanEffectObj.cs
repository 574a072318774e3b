using UnityEngine;
using SODA;

/// <summary>
/// The visual of a gingerman, in place of its hidden tile. It jumps and blinks (a squash), flies
/// ahead when the gingerman jumps, otherwise keeps to its tile (which falls and swaps like any
/// piece), and goes when the tile does.
/// </summary>
public class GingermanEffectObj : TileEffectObj {
	private Tile m_tile;

	public static GingermanEffectObj CreateAndShow (Tile tile) {
		GingermanEffectObj effect = CreateOnTile<GingermanEffectObj>(tile, "GingermanEffect", "elem");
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
