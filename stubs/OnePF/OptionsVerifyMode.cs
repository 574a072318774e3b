// Stand-in for OpenIAB's receipt verification modes: the one the game sets.
namespace OnePF
{
	public enum OptionsVerifyMode
	{
		VERIFY_EVERYTHING,
	}
}
