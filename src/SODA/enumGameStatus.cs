/*
 * Names the game's states; the default value, zero, is STATUS_RUNNING.
 */
namespace SODA
{
	public enum enumGameStatus
	{
		STATUS_RUNNING = 0,
		STATUS_OVER_MICERUNAWAY
	}
}
