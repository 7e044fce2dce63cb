using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Provider;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Views
{
	/// <summary>
	/// Behavior comes entirely from the base view and the ComposerViewModel.
	/// </summary>
	[Activity]
	public class ComposerView : SoltanixBaseView<ComposerViewModel>
	{
		/// <summary>
		/// What the media library added meanwhile shows when the composer comes back.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			ViewModel.TriggerReloadCompositionCommand.Execute(null);
		}
	}
}
