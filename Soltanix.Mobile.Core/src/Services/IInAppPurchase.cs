/*
 * Declares store purchasing: a payment capability flag, product data lookup by product ids, and
 * purchase by store product id.
 */
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Models;
using System.Collections.Generic;
using Common.Core.Models;

namespace Soltanix.Mobile.Core.Services
{
    public interface IInAppPurchase
    {
        bool CanMakePayments { get; }
        Task<List<InAppProduct>> RequestProductData(List<string> productIds);
        Task<InAppPurchase> PurchaseProduct(string appStoreProductId);
    }
}
