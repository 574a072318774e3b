namespace SODA
{
	/// <summary>
	/// A cell key and how many of its four neighbours qualify (0..4).
	/// </summary>
	public class JOINTINFO
	{
		public int nKey;
		public int nJointValue;
	}
}
