// Stand-in for OpenIAB's store search strategies: the one the game sets.
namespace OnePF
{
	public enum SearchStrategy
	{
		INSTALLER_THEN_BEST_FIT,
	}
}
