/*
 * Wraps OpenIAB in-app billing as a scene singleton: OnEnable subscribes its handlers to the
 * OpenIAB event manager and OnDisable removes them. Init starts the billing service, and only the
 * billingSupported callback sets _isInitialized, which Purchase and PurchaseSubscription check
 * before buying. A successful purchase of the admob product turns AdMob off through ManagerGoogle.
 */
using UnityEngine;
using OnePF;
using System.Collections.Generic;

public class BillingManager : MonoBehaviour
{
	public const string SKU_ADMOB = "admob";

	private const string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	public static BillingManager Instance;
	public bool IsInitialized  { get { return _isInitialized; } }
	bool        _isInitialized = false;

	Inventory   _inventory;

	void Awake()
	{
		// Instance is overwritten by each Awake, so the last awakened BillingManager is the one
		// reachable statically.
		Instance = this;
	}

	void OnEnable()
	{
		// Pairing these subscriptions with OnDisable keeps a disabled or destroyed component from
		// receiving billing callbacks.
		OpenIABEventManager.billingSupportedEvent               += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent            += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent        += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent           += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent              += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent                 += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent       += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent          += consumePurchaseFailedEvent;
	}

	void OnDisable()
	{
		OpenIABEventManager.billingSupportedEvent               -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent            -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent        -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent           -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent              -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent                 -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent       -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent          -= consumePurchaseFailedEvent;
	}

	public void MapSKU()
	{
		// The same product id is mapped for the Google, iOS and Windows Phone 8 stores.
		OpenIAB.mapSku(SKU_ADMOB, OpenIAB_Android.STORE_GOOGLE, SKU_ADMOB);
		OpenIAB.mapSku(SKU_ADMOB, OpenIAB_iOS.STORE, SKU_ADMOB);
		OpenIAB.mapSku(SKU_ADMOB, OpenIAB_WP8.STORE, SKU_ADMOB);
	}

	public void Init()
	{
		var options = new Options();
		options.checkInventoryTimeoutMs     = 20000;
		options.discoveryTimeoutMs          = 10000;
		// Inventory is not queried at startup, so _inventory stays unset until
		// queryInventorySucceededEvent delivers a non-null inventory.
		options.checkInventory              = false;
		options.verifyMode                  = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
		options.storeKeys                   = new Dictionary<string, string> {
			{ OpenIAB_Android.STORE_GOOGLE, PUBLIC_KEY }
		};
		options.storeSearchStrategy         = SearchStrategy.INSTALLER_THEN_BEST_FIT;
		OpenIAB.init(options);
	}

	public void Purchase(string SKU)
	{
		// When billing is not ready, the call only starts initialization and the purchase is not
		// remembered, so the caller has to call again after billingSupported arrives.
		if (_isInitialized) OpenIAB.purchaseProduct(SKU, string.Empty);
		else                Init();
	}

	public void PurchaseSubscription(string SKU)
	{
		if (_isInitialized) OpenIAB.purchaseSubscription(SKU, string.Empty);
		else                Init();
	}

	#region Events

	void billingSupportedEvent()
	{
		// This is the only place readiness is set; billingNotSupported leaves it false, so later
		// purchases keep calling Init.
		_isInitialized = true;
		Debug.Log("billingSupportedEvent");
	}

	void billingNotSupportedEvent(string error)
	{
		Debug.Log("billingNotSupportedEvent: " + error);
	}

	void queryInventorySucceededEvent(Inventory inventory)
	{
		Debug.Log("queryInventorySucceededEvent: " + inventory);
		// A null inventory leaves the previous one in place.
		if (inventory != null) _inventory = inventory;
	}

	void queryInventoryFailedEvent(string error)
	{
		Debug.Log("queryInventoryFailedEvent: " + error);
	}

	void purchaseSucceededEvent(Purchase purchase)
	{
		Debug.Log("purchaseSucceededEvent: " + purchase);

		// Only the admob SKU has an effect; other successful purchases are just logged.
		switch (purchase.Sku)
		{
			case SKU_ADMOB:
				ManagerGoogle.Instance.DisableAdmob();
				break;
		}
	}

	void purchaseFailedEvent(int errorCode, string errorMessage)
	{
		Debug.Log("purchaseFailedEvent: " + errorMessage);
	}

	void consumePurchaseSucceededEvent(Purchase purchase)
	{
		Debug.Log("consumePurchaseSucceededEvent: " + purchase);
	}

	void consumePurchaseFailedEvent(string error)
	{
		Debug.Log("consumePurchaseFailedEvent: " + error);
	}

	#endregion
}
