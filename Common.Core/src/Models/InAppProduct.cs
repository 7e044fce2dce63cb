/*
 * Plain data holder for a purchasable product's identifier, display text, price and currency.
 */
namespace Common.Core.Models
{
    public class InAppProduct
    {
        public string Identifier { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public decimal Price { get; set; }

        public string Currency { get; set; }
    }
}
