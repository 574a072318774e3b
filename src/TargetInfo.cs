/// <summary>
/// One level goal: its TARGETPARAMS key, icon, how many are needed and how many are collected.
/// </summary>
public class TargetInfo {
	public string key;
	public string targetImagePath;
	public int targetCount;
	public int collectCount;
}
