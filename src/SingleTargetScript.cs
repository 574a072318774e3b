using UnityEngine;

/// <summary>
/// One goal icon with its collected and needed counts.
/// </summary>
public class SingleTargetScript : MonoBehaviour {
	public void Set (string imagePath, int collectCount, int targetCount) {
	}
}
