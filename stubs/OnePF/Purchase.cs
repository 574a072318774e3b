// Stand-in for OpenIAB's Purchase: one paid, owned item.
namespace OnePF
{
	public class Purchase
	{
		internal Purchase(string sku)
		{
			Sku = sku;
		}

		public string Sku { get; private set; }

		public override string ToString()
		{
			return "Purchase(" + Sku + ")";
		}
	}
}
