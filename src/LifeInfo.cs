/// <summary>
/// The player's hearts and their maximum.
/// </summary>
public class LifeInfo {
	public int lifeCount;
	public int maxLifeCount;
}
