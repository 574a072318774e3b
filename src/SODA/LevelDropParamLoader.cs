using System.Collections.Generic;
using UnityEngine;

namespace SODA
{
	/// <summary>
	/// Per-level drop and score parameters, read once from Resources "levels/levelparams" (a
	/// JSON object whose listLevels holds one LevelParam per shipped level).
	/// </summary>
	[System.Serializable]
	public class LevelDropParamLoader
	{
		public const string PARAMS_PATH = "levels/levelparams";
		private static LevelDropParamLoader m_instance;

		public List<LevelParam> listLevels = new List<LevelParam>();

		public static LevelDropParamLoader getInstance()
		{
			if (m_instance == null)
			{
				TextAsset text = Resources.Load<TextAsset>(PARAMS_PATH);
				m_instance = JsonUtility.FromJson<LevelDropParamLoader>(text.text);
			}
			return m_instance;
		}

		/// <summary>
		/// Throws for a level that is not shipped.
		/// </summary>
		public LevelParam getLevelParam(int nLevelID)
		{
			foreach (LevelParam param in listLevels)
			{
				if (param.nLevelID == nLevelID)
				{
					return param;
				}
			}
			throw new KeyNotFoundException("no parameters for level " + nLevelID);
		}

		/// <summary>
		/// Score-bar fraction (0..1) at which the star (1..3) is earned.
		/// </summary>
		public float getCurLevelStarsPercent(int nLevelID, int nStar)
		{
			return getLevelParam(nLevelID).listStars[nStar - 1];
		}

		/// <summary>
		/// How many nuts with this tag ("nut1", "nut2") the level may spawn.
		/// </summary>
		public int getRefreshNutValue(int nLevelID, string strNutTag)
		{
			LevelParam param = getLevelParam(nLevelID);
			return strNutTag == "nut1" ? param.nNut1 : param.nNut2;
		}

		/// <summary>
		/// How many gingermen may be on the board at once.
		/// </summary>
		public int getRefreshGingerManValue(int nLevelID)
		{
			return getLevelParam(nLevelID).nGingerMan;
		}
	}
}
