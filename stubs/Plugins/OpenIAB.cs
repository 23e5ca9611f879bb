// Stand-in for the OpenIAB billing plug-in (OnePF). The store's listing gives each SKU's price,
// as the store's own product list would; the host fills it at start, and a query for a SKU not
// listed fails. Nothing is ever paid: a purchase fails unless a test's own call has marked that
// SKU paid.
using System;
using System.Collections.Generic;

namespace OnePF {
	public enum SearchStrategy { INSTALLER, BEST_FIT, BEST_FIT_THEN_INSTALLER }

	public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

	public class Options {
		public bool checkInventory;
		public SearchStrategy storeSearchStrategy;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		public OptionsVerifyMode verifyMode;
	}

	public static class OpenIAB_iOS { public const string STORE = "appstore"; }

	public static class OpenIAB_Android { public const string STORE_GOOGLE = "com.google.play"; }

	public class Purchase {
		public string Sku { get; internal set; }
		public string AppstoreName { get; internal set; }
	}

	public class SkuDetails {
		public string Price { get; internal set; }
	}

	public class Inventory {
		readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();

		internal Inventory(Dictionary<string, SkuDetails> details) { this.details = details; }

		public List<Purchase> GetAllPurchases() { return new List<Purchase>(); }

		public SkuDetails GetSkuDetails(string sku) {
			SkuDetails d;
			return details.TryGetValue(sku, out d) ? d : null;
		}
	}

	public static class OpenIABEventManager {
		public static event Action billingSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void QuerySucceeded(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
		internal static void QueryFailed(string error) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); }
		internal static void PurchaseSucceeded(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(int code, string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(code, error); }
		internal static void ConsumeSucceeded(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
	}

	public static class OpenIAB {
		static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
		static readonly HashSet<string> paid = new HashSet<string>();
		static readonly Dictionary<string, string> skuMap = new Dictionary<string, string>();

		// The store's listing: the price shown for a SKU.
		public static void ListPrice(string sku, string price) { prices[sku] = price; }

		// For tests only: no start, setting or host command calls this.
		public static void MarkPaidForTest(string sku) { paid.Add(sku); }

		internal static void ClearStore() {
			prices.Clear();
			paid.Clear();
		}

		public static void enableDebugLogging(bool enabled) {}

		public static void mapSku(string sku, string storeName, string storeSku) { skuMap[storeName + "/" + sku] = storeSku; }

		public static void init(Options options) { OpenIABEventManager.BillingSupported(); }

		public static void queryInventory(string[] skus) {
			Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
			foreach (string sku in skus) {
				if (!prices.ContainsKey(sku)) {
					OpenIABEventManager.QueryFailed("no price for " + sku);
					return;
				}
				SkuDetails d = new SkuDetails();
				d.Price = prices[sku];
				details[sku] = d;
			}
			OpenIABEventManager.QuerySucceeded(new Inventory(details));
		}

		public static void purchaseProduct(string sku, string developerPayload) {
			if (!paid.Contains(sku)) {
				OpenIABEventManager.PurchaseFailed(6, "not paid: " + sku);
				return;
			}
			Purchase p = new Purchase();
			p.Sku = sku;
			p.AppstoreName = OpenIAB_Android.STORE_GOOGLE;
			OpenIABEventManager.PurchaseSucceeded(p);
		}

		public static void consumeProduct(Purchase purchase) { OpenIABEventManager.ConsumeSucceeded(purchase); }
	}
}
