using UnityEngine;

/// <summary>
/// Friends' best scores for a level, on the level-complete panel.
/// </summary>
public class FBTopListScript : MonoBehaviour {
	public void Show (int level) {
	}
}
