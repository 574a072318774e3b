using UnityEngine;

/// <summary>
/// The gem shop, opened over the panel that ran short of gems.
/// </summary>
public class ShopScript : MonoBehaviour {
	public static void CreateAndShow (Transform parent) {
	}
}
