// Stands in for the Xamarin.InAppBilling component: a store that sells nothing.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.InAppBilling
{
	public static class ItemType { public const string Product = "inapp"; }

	public static class BillingResult { public const int BillingUnavailable = 3; }

	public class Product
	{
		public string ProductId { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public long Price_Amount_Micros { get; set; }
		public string Price_Currency_Code { get; set; }
	}

	public class Purchase
	{
		public string OrderId { get; set; }
		public string ProductId { get; set; }
		public long PurchaseTime { get; set; }
	}

	public delegate void OnConnectedDelegate();
	public delegate void OnProductPurchasedDelegate(int response, Purchase purchase, string purchaseData, string purchaseSignature);
	public delegate void OnPurchaseFailedDelegate(int responseCode, string sku);

	public class InAppBillingHandler
	{
		/// <summary>Nothing is for sale on this device.</summary>
		public Task<IList<Product>> QueryInventory(IList<string> skuList, string itemType) { return Task.FromResult<IList<Product>>(new List<Product>()); }

		/// <summary>No purchase goes through on this device: the buy fails as billing unavailable.</summary>
		public void BuyProduct(Product product)
		{
			var h = OnPurchaseFailed;
			// The failure is posted, not raised during the call, and OnProductPurchased is never
			// raised here; the component would open the Google Play purchase flow instead.
			ActivityHost.Post(() => { if (h != null) h(BillingResult.BillingUnavailable, product.ProductId); });
		}

		public event OnProductPurchasedDelegate OnProductPurchased;
		public event OnPurchaseFailedDelegate OnPurchaseFailed;
	}

	public class InAppBillingServiceConnection
	{
		/// <summary>
		/// Both arguments are ignored in this stub, while the component uses the context to bind
		/// the billing service and the key to verify purchase signatures.
		/// </summary>
		public InAppBillingServiceConnection(Context activity, string publicKey) { }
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
	}
}
