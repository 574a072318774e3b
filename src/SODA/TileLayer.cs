using UnityEngine;

namespace SODA
{
	/// <summary>
	/// One layer of the board: a slot per cell (key row * columns + col), null when empty.
	/// </summary>
	public class TileLayer : MonoBehaviour
	{
		public Tile[] Tiles;
		public float Alpha = 255f;
		public string SortingLayer = "Default";
		public int PhysicsLayer;
	}
}
