/*
 * Sells six gem packs through OpenIAB. Awake pairs each SKU with its gem count, and Start maps the
 * SKUs for both stores and then initializes. When billing is supported, the inventory query
 * consumes any purchase still owned. Each successful purchase is consumed too, and gems are
 * granted only when consumption succeeds, through DBHandler, with a one-time first-purchase
 * reward. Failures post OnPurchaseFailedNotifycation, and the event handlers are attached only
 * while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using OnePF;

public class IabScript : MonoBehaviour
{
	public static IabScript instance = null;
	/// <summary>
	/// SKUS, GEMS and PRICE are parallel arrays: index 2 means tier10, 120 gems and "$9.99". All
	/// three must keep the same length and order.
	/// </summary>
	public readonly string[] SKUS = 
                                    {
	                                    "com.game.cookie.gem.tier1",
			                            "com.game.cookie.gem.tier5",
			                            "com.game.cookie.gem.tier10",
			                            "com.game.cookie.gem.tier21",
			                            "com.game.cookie.gem.tier40",
			                            "com.game.cookie.gem.tier100",
		                            };
    public static readonly int[] GEMS = 
                                    {
	                                    10,
			                            55,
			                            120,
			                            260,
			                            550,
			                            1300,
		                            };
    /// <summary>
    /// Fixed display strings; nothing here reads prices from the store.
    /// </summary>
    public static readonly string[] PRICE = 
                                    {
	                                    "$0.99",
			                            "$4.99",
			                            "$9.99",
			                            "$20.99",
			                            "$39.99",
			                            "$99.99",
		                            };

	/// <summary>
	/// Built in Awake. A SKU missing from it makes consumePurchaseSucceededEvent throw.
	/// </summary>
	private Dictionary<string, int> mSkuCoinMap = new Dictionary<string, int>();
	private bool mBInitialized = false;

	void Awake(){
		for(int i = 0; i < SKUS.Length; ++i)
		{
			mSkuCoinMap[SKUS[i]] = GEMS[i];
		}
		// No check for an existing instance, so the last Awake wins.
		instance = this;
	}

	void OnEnable() {
		OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;

		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	void OnDisable() {
		OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;

		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	void Start(){
		foreach(var sku in SKUS)
		{
			// Each SKU keeps the same ID in both stores.
			OpenIAB.mapSku(sku, OpenIAB_Android.STORE_GOOGLE, sku);
			OpenIAB.mapSku(sku, OpenIAB_iOS.STORE, sku);
		}
		Initialize();
	}
	
	private void billingSupportedEvent() {
		mBInitialized = true;

		// Inventory is queried once billing is known to work, so purchases left unconsumed earlier
		// are consumed, and credited, now.
		OpenIAB.queryInventory();
		Debug.Log("billingSupportedEvent");
	}
	private void billingNotSupportedEvent(string error) {
		Debug.Log("billingNotSupportedEvent: " + error);
	}
	
	private void queryInventorySucceededEvent(Inventory inventory) {
		Debug.Log("queryInventorySucceededEvent: " + inventory);
		if (inventory != null) {
			List<Purchase> purchases = inventory.GetAllPurchases();
			foreach(var purchase in purchases)
			{
				OpenIAB.consumeProduct(purchase);
			}
		}
	}

	private void queryInventoryFailedEvent(string error) {
		Debug.Log("queryInventoryFailedEvent: " + error);
	}
	
	private void purchaseSucceededEvent (Purchase purchase)
	{
		Debug.Log("purchaseSucceededEvent: " + purchase);

		// Gems are not granted here but in consumePurchaseSucceededEvent, once consumption
		// succeeds.
		OpenIAB.consumeProduct(purchase);
	}
	
	private void purchaseFailedEvent(int errorCode, string errorMessage) {
		Debug.Log("purchaseFailedEvent: " + errorMessage);
		NotificationCenter.defaultCenter.PostNotification (this, "OnPurchaseFailedNotifycation");
	}
	
	private void consumePurchaseSucceededEvent (Purchase purchase)
	{
		Debug.Log("consumePurchaseSucceededEvent: " + purchase.Sku);

		string sku = purchase.Sku;
		int gem = mSkuCoinMap[sku];
		DBHandler.instance.AddGem(gem);

		// The first-purchase reward is given once, because iap is set true after it for every
		// later purchase.
		if(!DBHandler.instance.iap)
		{
			DBHandler.instance.RewardFirstIap();
		}
		DBHandler.instance.iap = true;

		NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseDoneNotifycation");
	}
	
	private void consumePurchaseFailedEvent(string error) {
		Debug.Log("consumePurchaseFailedEvent: " + error);
		NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseFailedNotifycation");
	}
	
	public void Initialize(){
		string androidLicense = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		Options options = new Options();
		// Timeouts are in milliseconds: 20 s for inventory checks and 10 s for store discovery.
		options.checkInventoryTimeoutMs = 20000;
        options.discoveryTimeoutMs = 10000;
        options.checkInventory = false;
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        options.prefferedStoreNames = new string[]{ OpenIAB_Android.STORE_GOOGLE };
		options.storeKeys = new Dictionary<string, string>{
			{OpenIAB_Android.STORE_GOOGLE, androidLicense}
		};
        options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
		OpenIAB.init(options);
	}

	public void Purchase(int skuIndex)
	{
		// skuIndex must lie in 0 to 5; any other value throws before the store is called. The
		// payload is empty.
		OpenIAB.purchaseProduct(SKUS[skuIndex], string.Empty);
	}
}
