using Common.Core.Utils;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Core.ViewModels
{
	public class VoiceTypeItem
	{
		public VoiceTypeItem ()
		{
		}

		public VoiceTypes VoiceType { get; set; }

		/// <summary>
		/// Value and Caption compute the same text on each read, from VoiceType looked up against
		/// CoreResources.
		/// </summary>
		public string Value {
			get { 
				return VoiceType.GetLocalizedText (typeof(CoreResources));
			}
		}

		public string Caption {
			get {
				return VoiceType.GetLocalizedText (typeof(CoreResources)); 
			}
				
		}

		/// <summary>
		/// Anything that shows this item through ToString gets that text instead of the type name.
		/// </summary>
		public override string ToString ()
		{
			return this.Caption;
		}
	}
}
