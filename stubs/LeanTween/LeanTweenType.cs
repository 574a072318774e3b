// Stand-in for LeanTween's ease types: the two the game uses.
public enum LeanTweenType
{
	linear,
	easeInQuad,
}
