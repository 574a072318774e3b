using UnityEngine;

namespace SODA
{
	/// <summary>
	/// A position handed to tween callbacks (read back with "as TILEPOINT").
	/// </summary>
	public class TILEPOINT
	{
		public Vector3 pos;
	}
}
