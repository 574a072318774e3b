// Stand-in for OpenIAB's event manager: the billing stand-in's answers, raised from its
// next-frame runner. billingNotSupportedEvent is never raised: the stand-in always supports
// billing.
using System;

namespace OnePF
{
	/// <summary>
	/// This is a static class whose events fire only through the internal Raise methods below; in
	/// OpenIAB the manager is a MonoBehaviour driven by messages from the native plugin.
	/// </summary>
	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
#pragma warning disable 0067
		public static event Action<string> billingNotSupportedEvent;
#pragma warning restore 0067
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported()
		{
			if (billingSupportedEvent != null) billingSupportedEvent();
		}

		internal static void RaiseQueryInventorySucceeded(Inventory inventory)
		{
			if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory);
		}

		internal static void RaiseQueryInventoryFailed(string error)
		{
			if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
		}

		internal static void RaisePurchaseSucceeded(Purchase purchase)
		{
			if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
		}

		internal static void RaisePurchaseFailed(int errorCode, string errorMessage)
		{
			if (purchaseFailedEvent != null) purchaseFailedEvent(errorCode, errorMessage);
		}

		internal static void RaiseConsumePurchaseSucceeded(Purchase purchase)
		{
			if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
		}

		internal static void RaiseConsumePurchaseFailed(string error)
		{
			if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
		}
	}
}
