/*
 * Portrait activity for choosing a wizard template, bound to WizardTemplateChooserViewModel and
 * kept off the back stack by NoHistory.
 */
using Android.App;
using Android.Content.PM;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
	[Activity (
		ScreenOrientation = ScreenOrientation.Portrait,
		Label = "soltanix",
		NoHistory = true
	)]
	public class WizardTemplateChooserView : SoltanixBaseView<WizardTemplateChooserViewModel>
    {
        public WizardTemplateChooserView ()
        {
        }
    
        public void Preview(CompositionViewModel item)
        {
        }
    }
}
