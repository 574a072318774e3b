// Stand-in for OpenIAB's billing entry points. It answers UNPAID: a purchase raises
// purchaseFailedEvent unless a test's own code set StandInPaying. Paid purchases stay owned until
// consumed; they survive a game restart within the process and clear on StandInPlayer.Resetting.
// Every answer arrives as an OpenIABEventManager event on the next frame.
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public static class OpenIAB
	{
		private static readonly Dictionary<string, Dictionary<string, string>> s_skuMap = new Dictionary<string, Dictionary<string, string>>();
		private static readonly List<Purchase> s_owned = new List<Purchase>();
		private static bool s_initialized;

		static OpenIAB()
		{
			StandInPlayer.Resetting += () =>
			{
				s_skuMap.Clear();
				s_owned.Clear();
				s_initialized = false;
				StandInPaying = false;
			};
		}

		/// <summary>
		/// FOR TESTS ONLY: while true, a purchase is paid (owned, purchaseSucceededEvent).
		/// False by default and again after StandInPlayer.Reset; nothing but a test's own
		/// assignment may set it.
		/// </summary>
		public static bool StandInPaying { get; set; }

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			if (!s_skuMap.ContainsKey(sku))
				s_skuMap[sku] = new Dictionary<string, string>();
			s_skuMap[sku][storeName] = storeSku;
		}

		public static void init(Options options)
		{
			StandInNextFrame.Run(() =>
			{
				s_initialized = true;
				OpenIABEventManager.RaiseBillingSupported();
			});
		}

		/// <summary>Lists the owned purchases not yet consumed.</summary>
		public static void queryInventory()
		{
			StandInNextFrame.Run(() =>
			{
				if (!s_initialized)
					OpenIABEventManager.RaiseQueryInventoryFailed("Billing is not initialised");
				else
					OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory(s_owned));
			});
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			StandInNextFrame.Run(() =>
			{
				// Codes as the store gives them: 3 billing unavailable, 4 item unavailable,
				// 7 item already owned, 1 not paid (user cancelled).
				if (!s_initialized)
					OpenIABEventManager.RaisePurchaseFailed(3, "Billing is not initialised");
				else if (!s_skuMap.ContainsKey(sku))
					OpenIABEventManager.RaisePurchaseFailed(4, "Unknown sku " + sku);
				else if (s_owned.Exists(p => p.Sku == sku))
					OpenIABEventManager.RaisePurchaseFailed(7, "Item already owned: " + sku);
				else if (!StandInPaying)
					OpenIABEventManager.RaisePurchaseFailed(1, "Not paid: the billing stand-in takes no payment");
				else
				{
					Purchase purchase = new Purchase(sku);
					s_owned.Add(purchase);
					OpenIABEventManager.RaisePurchaseSucceeded(purchase);
				}
			});
		}

		public static void consumeProduct(Purchase purchase)
		{
			StandInNextFrame.Run(() =>
			{
				int i = purchase == null ? -1 : s_owned.FindIndex(p => p.Sku == purchase.Sku);
				if (i < 0)
				{
					OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned: " + (purchase == null ? "null" : purchase.Sku));
					return;
				}
				s_owned.RemoveAt(i);
				OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
			});
		}
	}
}
