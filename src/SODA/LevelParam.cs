using System.Collections.Generic;

namespace SODA
{
	/// <summary>
	/// One level's parameters as the level parameter file holds them (read with JsonUtility).
	/// listTargetKeys are TARGETPARAMS keys with their counts in listTargetCounts; listStars are
	/// the score-bar fractions of stars 1 to 3 of nFullScore, the score that fills the bar;
	/// listDropTags/listDropWeights weigh the tiles that drop in; nNut1/nNut2 cap the nuts
	/// spawned and nGingerMan the gingermen on the board at once.
	/// </summary>
	[System.Serializable]
	public class LevelParam
	{
		public int nLevelID;
		public int nMoves;
		public int nFullScore;
		public List<float> listStars;
		public List<string> listTargetKeys;
		public List<int> listTargetCounts;
		public List<string> listDropTags;
		public List<int> listDropWeights;
		public int nNut1;
		public int nNut2;
		public int nGingerMan;
	}
}
