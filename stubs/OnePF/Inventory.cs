// Stand-in for OpenIAB's Inventory: the owned purchases not yet consumed, as queryInventory found
// them.
using System.Collections.Generic;

namespace OnePF
{
	public class Inventory
	{
		private readonly List<Purchase> m_purchases;

		internal Inventory(List<Purchase> purchases)
		{
			m_purchases = new List<Purchase>(purchases);
		}

		public List<Purchase> GetAllPurchases()
		{
			return new List<Purchase>(m_purchases);
		}

		public override string ToString()
		{
			return "Inventory(" + string.Join(", ", m_purchases) + ")";
		}
	}
}
