/*
 * Adds editing state to the shared composition data: newness, price, coin cost, and payment and
 * conversion flags.
 */
namespace Soltanix.Mobile.Core.Models
{
	public abstract class CompositionEditModel : CompositionBaseModel
	{
		protected CompositionEditModel ()
		{
		}

		public bool IsNew { get; set; }

		public double Price { get; set; }

		public int Coins { get; set; }

		public bool IsPayed { get; set; }

		public bool IsConverted { get; set; }
	}
}
