using System.Collections.Generic;

/// <summary>
/// The game's fixed settings: names, prices in gems and the booster catalogue.
/// </summary>
public static class Config {
	public const string APP_NAME = "Sweet Cookie Blast";

	/// <summary>
	/// Time between hiding a panel and destroying it; at least 0.1 s, so a sound started just
	/// before the destroy still plays.
	/// </summary>
	public const float PANEL_DESTROY_DELAY = 1.0f;

	/// <summary>
	/// Booster keys, in the order of the HUD's booster buttons.
	/// </summary>
	public static readonly string[] GAMEITEM_KEY = { "hammer" };

	public static readonly Dictionary<string, GameItem> GAMEITEMS = new Dictionary<string, GameItem> {
		{ "hammer", new GameItem { name = "Hammer", description = "Smash any one piece or blocker.", cost = 6, iconPath = "sprites/items/hammer" } },
	};

	public const int RATE_BONUS_GEM = 10;
	public const int REFILL_HEART_GEM = 10;
	public const int ADD5MOVES_GEM = 9;

	/// <summary>
	/// Keys of the request data, {"key": 1}, that mark a heart request or gift.
	/// </summary>
	public const string FB_ASKHEART_KEY = "askHeart";
	public const string FB_SENDHEART_KEY = "sendHeart";

	/// <summary>
	/// false: the board is centred on its transform and its layers are looked up by name.
	/// </summary>
	public const bool EDITOR_FLAG = false;
}
