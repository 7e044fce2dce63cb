/*
 * Sells products through Google Play billing. A billing connection to the current top activity is
 * opened on first use and reused while it stays connected. Product data is queried and mapped to
 * the app's product model, and a purchase waits for the billing handler's purchase or failure
 * event. An unknown product or a failed purchase yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;
using Common.Core.Models;
using Soltanix.Mobile.Core.Services;
using Xamarin.InAppBilling;

namespace Soltanix.Mobile.Droid.Services
{
    /// <summary>
    /// Google Play in-app billing: products are looked up and bought through the billing service
    /// of the current activity; a failed or cancelled purchase yields null.
    /// </summary>
    public class InAppPurchase : IInAppPurchase
    {
        private const string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        private InAppBillingServiceConnection _connection;

        public bool CanMakePayments
        {
            get { return _connection != null && _connection.Connected; }
        }

        /// <summary>
        /// Returns the connected handler at once; otherwise it creates a new connection and
        /// completes the task only when OnConnected fires. A call made while a connection is still
        /// pending creates another connection, because CanMakePayments requires Connected.
        /// </summary>
        private Task<InAppBillingHandler> Connect()
        {
            if (CanMakePayments)
                return Task.FromResult(_connection.BillingHandler);

            var connected = new TaskCompletionSource<InAppBillingHandler>();
            var connection = new InAppBillingServiceConnection(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity, PublicKey);
            connection.OnConnected += () => connected.TrySetResult(connection.BillingHandler);
            _connection = connection;
            connection.Connect();
            return connected.Task;
        }

        public async Task<List<InAppProduct>> RequestProductData(List<string> productIds)
        {
            var billing = await Connect();
            var products = await billing.QueryInventory(productIds, ItemType.Product);
            // Play reports prices in micros: 1990000 micros divided by 1000000m gives 1.99 as a
            // decimal.
            return products.Select(p => new InAppProduct
            {
                Identifier = p.ProductId,
                Title = p.Title,
                Description = p.Description,
                Price = p.Price_Amount_Micros / 1000000m,
                Currency = p.Price_Currency_Code
            }).ToList();
        }

        public async Task<Core.Models.InAppPurchase> PurchaseProduct(string appStoreProductId)
        {
            var billing = await Connect();
            // The product is queried again so the purchase can copy its price and currency; an id
            // that Play does not return gives null without starting a purchase.
            var product = (await billing.QueryInventory(new List<string> { appStoreProductId }, ItemType.Product)).FirstOrDefault();
            if (product == null)
                return null;

            var purchased = new TaskCompletionSource<Core.Models.InAppPurchase>();
            // Each call adds new handlers to the shared billing handler. Earlier handlers whose
            // tasks are already set do nothing, because TrySetResult ignores a second result.
            // PurchaseTime is read as Unix milliseconds and converted to UTC.
            billing.OnProductPurchased += (response, purchase, purchaseData, purchaseSignature) => purchased.TrySetResult(new Core.Models.InAppPurchase
            {
                InAppProductId = purchase.ProductId,
                TransactionId = purchase.OrderId,
                PurchaseDate = DateTimeOffset.FromUnixTimeMilliseconds(purchase.PurchaseTime).UtcDateTime,
                Price = (double)(product.Price_Amount_Micros / 1000000m),
                Currency = product.Price_Currency_Code
            });
            billing.OnPurchaseFailed += (responseCode, sku) => purchased.TrySetResult(null);
            billing.BuyProduct(product);
            return await purchased.Task;
        }
    }
}
