// Stand-ins for the game's outside services: the OpenIAB in-app billing plugin (OnePF), the ad
// service (AdmobManager, ManagerGoogle), the rate-me dialog plugin (RateMePlugin), the push
// notification service (ObtavelPushService), and the RotaryHeart serializable-dictionary namespace.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	// Stand-in for the OpenIAB in-app billing plugin. It acts as the Google Play store: init answers
	// billing supported; a purchase is never paid (purchaseFailedEvent) unless a caller has set
	// NextPurchaseSucceeds. Answers are raised inside the call.
	public static class OpenIAB
	{
		/// <summary>Makes the next purchase succeed; cleared by that purchase.</summary>
		public static bool NextPurchaseSucceeds;

		/// <summary>The store this stand-in plays.</summary>
		const string Store = OpenIAB_Android.STORE_GOOGLE;
		/// <summary>Response code of a purchase that was not paid.</summary>
		const int NotPaid = 1;

		static readonly Dictionary<(string, string), string> storeSkus = new Dictionary<(string, string), string>();

		internal static void ResetStandIn()
		{
			NextPurchaseSucceeds = false;
			storeSkus.Clear();
			OpenIABEventManager.ResetStandIn();
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			Debug.Log("OpenIAB.mapSku: " + sku + " -> " + storeName + " " + storeSku);
			storeSkus[(sku, storeName)] = storeSku;
		}

		public static void init(Options options)
		{
			Debug.Log("OpenIAB.init");
			OpenIABEventManager.RaiseBillingSupported();
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			Purchase("purchaseProduct", sku);
		}

		public static void purchaseSubscription(string sku, string developerPayload = "")
		{
			Purchase("purchaseSubscription", sku);
		}

		static void Purchase(string call, string sku)
		{
			string storeSku = storeSkus.TryGetValue((sku, Store), out string mapped) ? mapped : sku;
			Debug.Log("OpenIAB." + call + ": " + sku + " (store SKU " + storeSku + ")");
			bool paid = NextPurchaseSucceeds;
			NextPurchaseSucceeds = false;
			if (paid) OpenIABEventManager.RaisePurchaseSucceeded(new Purchase { Sku = sku });
			else OpenIABEventManager.RaisePurchaseFailed(NotPaid, "Purchase of " + storeSku + " was not paid");
		}
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public static class OpenIAB_iOS
	{
		public const string STORE = "appstore";
	}

	public static class OpenIAB_WP8
	{
		public const string STORE = "wp8";
	}

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void RaisePurchaseSucceeded(Purchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
		internal static void RaisePurchaseFailed(int code, string message) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, message); }

		internal static void ResetStandIn()
		{
			billingSupportedEvent = null;
			billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null;
			queryInventoryFailedEvent = null;
			purchaseSucceededEvent = null;
			purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null;
			consumePurchaseFailedEvent = null;
		}
	}

	public enum OptionsVerifyMode { VERIFY_EVERYTHING, SKIP, VERIFY_ONLY_KNOWN }

	public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		public SearchStrategy storeSearchStrategy;
	}

	public class Inventory { }

	public class Purchase
	{
		/// <summary>The game's SKU (not the store's).</summary>
		public string Sku;

		public override string ToString() { return "Purchase(" + Sku + ")"; }
	}
}

// Stand-in for the ad service's manager: only whether adverts are disabled, kept in PlayerPrefs.
public class AdmobManager
{
	const string DisabledKey = "ads_disabled";
	static AdmobManager instance;

	public static AdmobManager Instance
	{
		get
		{
			if (instance == null) instance = new AdmobManager();
			return instance;
		}
	}

	/// <summary>Read from PlayerPrefs; setting it saves PlayerPrefs.</summary>
	public bool isAdvertsDisabled
	{
		get { return PlayerPrefs.GetInt(DisabledKey, 0) == 1; }
		set
		{
			PlayerPrefs.SetInt(DisabledKey, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>Also resets ManagerGoogle (the engine calls only this hook for the ad service).</summary>
	internal static void ResetStandIn()
	{
		instance = null;
		ManagerGoogle.ResetStandIn();
	}
}

// Stand-in for the ad service's Google side: disabling ads after the ad-removal purchase.
public class ManagerGoogle
{
	static ManagerGoogle instance;

	public static event Action OnAdsDisabled;

	public static ManagerGoogle Instance
	{
		get
		{
			if (instance == null) instance = new ManagerGoogle();
			return instance;
		}
	}

	public void DisableAdmob()
	{
		Debug.Log("ManagerGoogle.DisableAdmob");
		AdmobManager.Instance.isAdvertsDisabled = true;
		if (OnAdsDisabled != null) OnAdsDisabled();
	}

	internal static void ResetStandIn()
	{
		instance = null;
		OnAdsDisabled = null;
	}
}

namespace RateMePlugin
{
	// Stand-in for the rate-me dialog plugin: records and logs that the dialog was shown.
	public class RateMeModule
	{
		static RateMeModule instance;

		/// <summary>How many times ShowDialogue was called.</summary>
		public int ShownCount { get; private set; }

		public static RateMeModule Instance
		{
			get
			{
				if (instance == null) instance = new RateMeModule();
				return instance;
			}
		}

		public void ShowDialogue(bool first, bool second)
		{
			ShownCount++;
			Debug.Log("RateMeModule.ShowDialogue(" + first + ", " + second + ")");
		}

		internal static void ResetStandIn() { instance = null; }
	}
}

// Stand-in for the push-notification service: records and logs the init call.
public class ObtavelPushService
{
	static ObtavelPushService instance;

	public int InitCount { get; private set; }
	public string LastIcon { get; private set; }
	public string LastTitle { get; private set; }
	public string LastText { get; private set; }

	public static ObtavelPushService Instance
	{
		get
		{
			if (instance == null) instance = new ObtavelPushService();
			return instance;
		}
	}

	public void PSInit(string icon, string title, string text)
	{
		InitCount++;
		LastIcon = icon;
		LastTitle = title;
		LastText = text;
		Debug.Log("ObtavelPushService.PSInit: " + icon + ", " + title + ", " + text);
	}

	internal static void ResetStandIn() { instance = null; }
}

namespace RotaryHeart.Lib.SerializableDictionary
{
	// Stand-in for the RotaryHeart serializable-dictionary library. PlayerController only aliases this
	// namespace (using R = ...); a namespace exists across assemblies only if it holds a type, hence
	// this empty one.
	public class SerializableDictionaryBase { }
}
