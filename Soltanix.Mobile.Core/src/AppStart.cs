/*
 * Chooses the first screen at launch: it counts the start in settings, then opens the intro when
 * no token is stored and the main screen otherwise.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Core
{
    public class AppStart
        : MvxNavigatingObject, IMvxAppStart
    {
        public AppStart()
        {
        }

        public void Start(object hint = null)
        {
            var settings = Mvx.Resolve<ISettings>();
            settings.StartCount++;

            if (string.IsNullOrWhiteSpace(settings.Token))
                ShowViewModel<IntroViewModel>();
            else
                ShowViewModel<MainViewModel>();
        }
    }
}
