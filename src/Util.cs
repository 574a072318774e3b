/// <summary>
/// Helpers the scripts share: time, level art paths, which levels show a guide, and the board's
/// per-level spawn limits.
/// </summary>
public static class Util {
	private static readonly System.DateTime EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	/// <summary>
	/// Resources path of the level's background sprite; three backgrounds take turns.
	/// </summary>
	public static string getInGameBackImage (int level) {
		return "sprites/backgrounds/ingame_back_" + ((level - 1) % 3 + 1);
	}

	/// <summary>
	/// Resources path of the tip shown while a level loads.
	/// </summary>
	public static string getLevelTipImage () {
		return "sprites/level_tip";
	}

	/// <summary>
	/// Levels 1 to 4 teach a rule with the guide panel instead of the target preview.
	/// </summary>
	public static bool isNeedGuideInfo (int level) {
		return level >= 1 && level <= 4;
	}

	/// <summary>
	/// Seconds since 1970 (UTC).
	/// </summary>
	public static int GetSecondNow () {
		return (int)(System.DateTime.UtcNow - EPOCH).TotalSeconds;
	}

	public static int getRefreshNutValue (int levelId, string nutTag) {
		return SODA.LevelDropParamLoader.getInstance().getRefreshNutValue(levelId, nutTag);
	}

	public static int getRefreshGingerManValue (int levelId) {
		return SODA.LevelDropParamLoader.getInstance().getRefreshGingerManValue(levelId);
	}
}
