using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the level's goals before play starts.
/// </summary>
public class TargetPreviewScript : MonoBehaviour {
	public void Show (List<TargetInfo> targets) {
	}
}
