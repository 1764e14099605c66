// Stand-in for the OpenIAB billing plug-in (OnePF): no app store here. Billing is supported and
// the inventory is empty; every purchase fails as unpaid. Only a test's own call
// (OpenIAB.PayNextPurchase) makes the next purchase succeed. Events arrive on the next frame, as
// the store's answers do.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace OnePF
{
	public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKUS, VERIFY_ONLY_KNOWN }
	public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }

	public class Options
	{
		public bool checkInventory = true;
		public OptionsVerifyMode verifyMode;
		public SearchStrategy storeSearchStrategy;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}

	public static class OpenIAB_iOS { public const string STORE = "appstore"; }
	public static class OpenIAB_Android { public const string STORE_GOOGLE = "com.google.play"; }

	public class Purchase
	{
		public string Sku, OrderId, OriginalJson, Signature, Receipt, DeveloperPayload;
		public override string ToString() => "Purchase " + Sku + " " + OrderId;
	}

	public class Inventory
	{
		public override string ToString() => "Inventory (empty)";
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
		public static event Action<string> transactionRestoredEvent;
		public static event Action restoreSucceededEvent;
		public static event Action<string> restoreFailedEvent;

		internal static void BillingSupported() => EngineHost.Post(() => billingSupportedEvent?.Invoke());
		internal static void InventoryQueried() => EngineHost.Post(() => queryInventorySucceededEvent?.Invoke(new Inventory()));
		internal static void Purchased(Purchase p) => EngineHost.Post(() => purchaseSucceededEvent?.Invoke(p));
		internal static void PurchaseFailed(int code, string error) => EngineHost.Post(() => purchaseFailedEvent?.Invoke(code, error));
		internal static void Consumed(Purchase p) => EngineHost.Post(() => consumePurchaseSucceededEvent?.Invoke(p));
	}

	public static class OpenIAB
	{
		static readonly Dictionary<string, string> skus = new Dictionary<string, string>();
		static bool payNext;
		static int orders;

		/// <summary>
		/// The mapping is only recorded. Purchases and queries go by the sku the game passes and
		/// never look it up, unlike the plug-in, which turns it into the store's sku.
		/// </summary>
		public static void mapSku(string sku, string storeName, string storeSku) => skus[storeName + "/" + sku] = storeSku;
		public static void init(Options options) => OpenIABEventManager.BillingSupported();
		/// <summary>
		/// The list of skus asked for is ignored.
		/// </summary>
		public static void queryInventory(string[] skus) => OpenIABEventManager.InventoryQueried();

		/// <summary>For a test only: the next purchase is paid, as if the player had paid.</summary>
		public static void PayNextPurchase() => payNext = true;

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			Console.WriteLine("[billing] purchase " + sku);
			if (!payNext)
			{
				OpenIABEventManager.PurchaseFailed(1, "Unpaid: the billing stand-in takes no payment");
				return;
			}
			payNext = false;
			string order = "standin-order-" + (++orders);
			string json = "{\"orderId\":\"" + order + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}";
			OpenIABEventManager.Purchased(new Purchase
			{
				Sku = sku, OrderId = order, OriginalJson = json, Signature = "standin", DeveloperPayload = developerPayload,
				Receipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(json))
			});
		}

		/// <summary>
		/// Consuming always succeeds, whatever purchase is passed in.
		/// </summary>
		public static void consumeProduct(Purchase purchase) => OpenIABEventManager.Consumed(purchase);
	}
}
