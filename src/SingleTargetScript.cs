using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One target in a row of targets: its icon and "collected/target".
/// </summary>
public class SingleTargetScript : MonoBehaviour {
	public Image targetImage;
	public Text countText;

	public void Set (string imagePath, int collectCount, int targetCount) {
		targetImage.sprite = Resources.Load<Sprite>(imagePath);
		countText.text = string.Format("{0}/{1}", collectCount, targetCount);
	}
}
