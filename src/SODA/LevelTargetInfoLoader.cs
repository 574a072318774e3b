using System.Collections.Generic;

namespace SODA
{
	/// <summary>
	/// Per-level goal data, from the level parameter file that LevelDropParamLoader reads.
	/// </summary>
	public class LevelTargetInfoLoader
	{
		public const string TARGET_IMAGE_PATH = "sprites/blank";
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
		/// A new list of the level's goals, nothing collected yet.
		/// </summary>
		public List<TargetInfo> getTargetInfos(int nLevelID)
		{
			LevelParam param = LevelDropParamLoader.getInstance().getLevelParam(nLevelID);
			List<TargetInfo> targets = new List<TargetInfo>();
			for (int i = 0; i < param.listTargetKeys.Count; i++)
			{
				TargetInfo info = new TargetInfo();
				info.key = param.listTargetKeys[i];
				info.targetImagePath = TARGET_IMAGE_PATH;
				info.targetCount = param.listTargetCounts[i];
				info.collectCount = 0;
				targets.Add(info);
			}
			return targets;
		}

		/// <summary>
		/// Does the level have a goal on an element layer (fish may target elements)? Birds and
		/// gingermen are elem-layer pieces.
		/// </summary>
		public bool hasElemLayerTarget(int nLevelID)
		{
			LevelParam param = LevelDropParamLoader.getInstance().getLevelParam(nLevelID);
			return param.listTargetKeys.Contains("elemBird") || param.listTargetKeys.Contains("elemMan");
		}
	}
}
