/*
 * Stand-in for the OpenIAB in-app billing plug-in (OnePF namespace) that InAppBillingManager calls.
 * The store answers unpaid: init reports billing supported, the inventory holds no purchase, every
 * purchaseProduct fails, and consumeProduct consumes what it is given. It answers a frame later
 * through OpenIABEventManager's message handlers, as the native store does.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using UnityEngine;

namespace OnePF
{
	public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public Dictionary<string, string> storeKeys;
		public SearchStrategy storeSearchStrategy;
	}

	public static class OpenIAB_Android { public const string STORE_GOOGLE = "google"; }
	public static class OpenIAB_iOS { public const string STORE = "appstore"; }

	public class Purchase
	{
		internal string json;
		public string Sku { get; private set; }

		public Purchase(string json)
		{
			this.json = json;
			var d = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			Sku = d["sku"] as string;
		}

		public override string ToString() { return "sku:" + Sku; }
	}

	// json: {"purchaseMap":{"SKU":{"sku":"SKU",...}}}
	public class Inventory
	{
		Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

		public Inventory(string json)
		{
			var d = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			var map = d["purchaseMap"] as Dictionary<string, object>;
			foreach (var p in map)
			{
				purchases[p.Key] = new Purchase(new JavaScriptSerializer().Serialize(p.Value));
			}
		}

		public bool HasPurchase(string sku) { return purchases.ContainsKey(sku); }
		public Purchase GetPurchase(string sku) { return purchases[sku]; }
		public override string ToString() { return "purchases:" + string.Join(",", new List<string>(purchases.Keys).ToArray()); }
	}

	public static class OpenIAB
	{
		public static void init(Options options)
		{
			Debug.Log("OpenIAB: init");
			// Always reports billing supported and ignores the options; the real plug-in first
			// sets up a store.
			OpenIABEventManager.Send("OnBillingSupported", string.Empty);
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			Debug.Log("OpenIAB: map " + sku + " to " + storeName + ":" + storeSku);
		}

		public static void queryInventory(string[] skus)
		{
			Debug.Log("OpenIAB: query inventory " + string.Join(",", skus));
			// Always an empty purchase map, whatever the skus.
			OpenIABEventManager.Send("OnQueryInventorySucceeded", "{\"purchaseMap\":{}}");
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			Debug.Log("OpenIAB: purchase " + sku + " not paid");
			// Every purchase fails with code 1; the real plug-in opens the store's purchase flow.
			OpenIABEventManager.Send("OnPurchaseFailed", "1|not paid: " + sku);
		}

		public static void consumeProduct(Purchase purchase)
		{
			Debug.Log("OpenIAB: consume " + purchase);
			OpenIABEventManager.Send("OnConsumePurchaseSucceeded", purchase.json);
		}
	}
}
