namespace SODA
{
	/// <summary>
	/// Per-level goal data.
	/// </summary>
	public class LevelTargetInfoLoader
	{
		private static LevelTargetInfoLoader m_instance;

		public static LevelTargetInfoLoader getInstance()
		{
			if (m_instance == null)
			{
				m_instance = new LevelTargetInfoLoader();
			}
			return m_instance;
		}

		/// <summary>
		/// Does the level have a goal on an element layer (fish may target elements)?
		/// </summary>
		public bool hasElemLayerTarget(int nLevelID)
		{
			return false;
		}
	}
}
