using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level-failed panel; targets may be null (the player quit).
/// </summary>
public class FailedPanelScript : MonoBehaviour {
	public static void CreateAndShow (Transform parent, List<TargetInfo> targets) {
	}
}
