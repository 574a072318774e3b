/// <summary>
/// Values kept in memory for the running session.
/// </summary>
public class RamData {
	/// <summary>
	/// The level being played, 1-based; the level select sets it.
	/// </summary>
	public static int level = 1;
}
