/*
 * Holds a store product id and a transaction id, purchase and expiration dates, and the price as a
 * double with a separate currency string.
 */
namespace Soltanix.Mobile.Core.Models
{
	using System;

	/// <summary>
	/// Abschluss eines Mediathek-Abonnements via In-App-Kauf. 
	/// </summary>
	public class InAppPurchase : BaseModel
	{
		public InAppPurchase()
			: base() { }

		public string InAppProductId { get; set; }

		public string TransactionId { get; set; }

		public DateTime PurchaseDate { get; set; }

		public DateTime ExpirationDate { get; set; }

		public double Price { get; set; }

		public string Currency { get; set; }
	}
}
