using UnityEngine;
using SODA;

/// <summary>
/// The visual of a wheel, in place of its hidden tile. Each turn of the wheel turns it a quarter
/// anticlockwise, as its four pieces move.
/// </summary>
public class WheelEffectObj : TileEffectObj {
	public static WheelEffectObj CreateAndShow (Tile tile) {
		return CreateOnTile<WheelEffectObj>(tile, "WheelEffect", "wheel");
	}

	public void playWheelRotateEffect () {
		transform.Rotate(0f, 0f, 90f);
	}
}
