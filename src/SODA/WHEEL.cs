using System.Collections.Generic;

namespace SODA
{
	/// <summary>
	/// A 2x2 wheel: useGrids in the order top-left, bottom-left, top-right, bottom-right.
	/// </summary>
	public class WHEEL
	{
		public List<Grid> useGrids = new List<Grid>();
	}
}
