// Stands in for the Xamarin.InAppBilling component: a store that sells nothing unless a test sets it up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.InAppBilling
{
	public static class ItemType { public const string Product = "inapp", Subscription = "subs"; }

	public static class BillingResult
	{
		public const int OK = 0, UserCanceled = 1, BillingUnavailable = 3, ItemUnavailable = 4, DeveloperError = 5, Error = 6, ItemAlreadyOwned = 7;
	}

	public class Product
	{
		public string ProductId { get; set; }
		public string Type { get; set; } = ItemType.Product;
		public string Title { get; set; }
		public string Description { get; set; }
		public string Price { get; set; }
		public long Price_Amount_Micros { get; set; }
		public string Price_Currency_Code { get; set; }
	}

	public class Purchase
	{
		public string OrderId { get; set; }
		public string PackageName { get; set; }
		public string ProductId { get; set; }
		public long PurchaseTime { get; set; }
		public int PurchaseState { get; set; }
		public string PurchaseToken { get; set; }
		public string DeveloperPayload { get; set; }
	}

	/// <summary>The store as the device sees it: nothing for sale, nothing bought. Only a test's own call adds either.</summary>
	public static class TestStore
	{
		internal static readonly List<Product> Products = new List<Product>();
		internal static readonly List<Purchase> Purchases = new List<Purchase>();
		public static void AddProduct(Product product) { lock (Products) Products.Add(product); }
		public static void AddPurchase(Purchase purchase) { lock (Purchases) Purchases.Add(purchase); }
		public static void Clear() { lock (Products) Products.Clear(); lock (Purchases) Purchases.Clear(); }
	}

	public delegate void OnConnectedDelegate();
	public delegate void OnProductPurchasedDelegate(int response, Purchase purchase, string purchaseData, string purchaseSignature);
	public delegate void OnPurchaseFailedDelegate(int responseCode, string sku);

	public class InAppBillingHandler
	{
		/// <summary>The products of the test store that have the given ids.</summary>
		public Task<IList<Product>> QueryInventory(IList<string> skuList, string itemType)
		{
			lock (TestStore.Products)
				return Task.FromResult<IList<Product>>(TestStore.Products.Where(p => skuList.Contains(p.ProductId) && p.Type == itemType).ToList());
		}

		public IList<Purchase> GetPurchases(string itemType)
		{
			lock (TestStore.Purchases) return TestStore.Purchases.ToList();
		}

		/// <summary>No purchase goes through on this device: the buy fails as billing unavailable.</summary>
		public void BuyProduct(Product product)
		{
			var h = OnPurchaseFailed;
			ActivityHost.Post(() => { if (h != null) h(BillingResult.BillingUnavailable, product.ProductId); });
		}

		public bool ConsumePurchase(Purchase purchase) { lock (TestStore.Purchases) return TestStore.Purchases.Remove(purchase); }

		public event OnProductPurchasedDelegate OnProductPurchased;
		public event OnPurchaseFailedDelegate OnPurchaseFailed;
		internal void Unused() { OnProductPurchased?.Invoke(0, null, null, null); }
	}

	public class InAppBillingServiceConnection
	{
		public InAppBillingServiceConnection(Context activity, string publicKey) { Activity = activity; PublicKey = publicKey; }
		public Context Activity { get; }
		public string PublicKey { get; }
		public bool Connected { get; private set; }
		public InAppBillingHandler BillingHandler { get; private set; }
		public event OnConnectedDelegate OnConnected;

		public void Connect()
		{
			ActivityHost.Post(() =>
			{
				Connected = true;
				BillingHandler = new InAppBillingHandler();
				OnConnected?.Invoke();
			});
		}

		public void Disconnect() { Connected = false; BillingHandler = null; }
	}
}
