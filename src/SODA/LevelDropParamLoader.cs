namespace SODA
{
	/// <summary>
	/// Per-level drop and score parameters.
	/// </summary>
	public class LevelDropParamLoader
	{
		private static LevelDropParamLoader m_instance;

		public static LevelDropParamLoader getInstance()
		{
			if (m_instance == null)
			{
				m_instance = new LevelDropParamLoader();
			}
			return m_instance;
		}

		/// <summary>
		/// Score-bar fraction (0..1) at which the star (1..3) is earned.
		/// </summary>
		public float getCurLevelStarsPercent(int nLevelID, int nStar)
		{
			return nStar / 3f;
		}

		/// <summary>
		/// How many nuts with this tag ("nut1", "nut2") the level may spawn.
		/// </summary>
		public int getRefreshNutValue(int nLevelID, string strNutTag)
		{
			return 0;
		}

		/// <summary>
		/// How many gingermen may be on the board at once.
		/// </summary>
		public int getRefreshGingerManValue(int nLevelID)
		{
			return 0;
		}
	}
}
