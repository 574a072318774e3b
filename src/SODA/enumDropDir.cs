namespace SODA
{
	/// <summary>
	/// Direction a feed column drops in. DropDir_None is DropDir_NULL under another name.
	/// </summary>
	public enum enumDropDir
	{
		DropDir_NULL = 0,
		DropDir_None = DropDir_NULL,
		DropDir_TB,
		DropDir_BT,
		DropDir_LR,
		DropDir_RL
	}
}
