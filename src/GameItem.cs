/// <summary>
/// One booster in the catalogue (Config.GAMEITEMS): its name, text, price in gems and icon.
/// </summary>
public class GameItem {
	public string name;
	public string description;
	public int cost;
	public string iconPath;
}
