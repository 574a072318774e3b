using UnityEngine;
using SODA;

/// <summary>
/// The visual an effect object shows in place of its hidden tile (placeholder art: the tile's
/// sprite), on the tile's layer and at its position.
/// </summary>
public class TileEffectObj : MonoBehaviour {
	protected static T CreateOnTile<T> (Tile tile, string strName, string strSortingLayer) where T : Component {
		GameObject go = new GameObject(strName);
		go.transform.SetParent(tile.transform.parent, false);
		go.transform.position = tile.transform.position;
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = tile.GetComponent<SpriteRenderer>().sprite;
		renderer.sortingLayerName = strSortingLayer;
		return go.AddComponent<T>();
	}
}
