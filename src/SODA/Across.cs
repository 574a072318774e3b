namespace SODA
{
	/// <summary>
	/// A diagonal slide from one cell to the next, claimed while drops are planned. Compared by
	/// reference.
	/// </summary>
	public class Across
	{
		public Grid startGrid;
		public Grid endGrid;
	}
}
