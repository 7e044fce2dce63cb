/*
 * Extension methods let any view model turn a caught exception into user feedback, resolving every
 * service it needs from the Mvx container on each call. A web failure shows an alert. An
 * unauthorized-access failure either shows an error toast and keeps the session, or logs the
 * error, shows an access toast, clears the stored token and unregisters push notifications. The
 * boolean result tells the caller whether the session was ended.
 */
using System;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Localization;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Messenger;
using Common.Core.Services;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels
{
    public static class ExceptionExtensionMethods
    {
        /// <summary>
        /// The exception is not inspected, so every web failure shows the same no-internet alert.
        /// Because the method is async void, the caller cannot await it and carries on while the
        /// alert is still showing.
        /// </summary>
        public static async void HandleWebException(this IMvxViewModel target, System.Net.WebException we)
        {
            var ui = Mvx.Resolve<IUserInteraction>();
            await ui.AlertAsync(CoreResources.NoInternet, CoreResources.Error, CoreResources.Ok);
        }

        public static bool HandleUnauthorizedAccess(this IMvxViewModel target, UnauthorizedAccessException uae)
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            var trace = Mvx.Resolve<IMvxTrace>();
            // A server error reported as this exception is treated as a server fault. It gets a
            // generic error toast and returns false, so callers do not send the user to login.
            if (uae.Message == "Internal Server Error")
            {
                trace.Trace(MvxTraceLevel.Warning, string.Format("{0}: {1}", target.GetType().Name, uae.Message), uae.ToString());
                messenger.Publish(new ToastMessage(target, ToastMessageType.Error, CoreResources.Error));
                return false;
            }
            
            var settings = Mvx.Resolve<ISettings>();

            //if everything fails, attempt to log to Bugsense for later analysis

            try
            {
                var bugsense = Mvx.Resolve<IBugsense>();
                bugsense.Log(uae, string.Format("{0}: {1}", target.GetType().Name, uae.Message),
                    settings.Email);
            }
            catch (Exception e)
            {
                trace.Trace(MvxTraceLevel.Warning, string.Format("{0}: Bugsense", target.GetType().Name), e.Message);
            }

            trace.Trace(MvxTraceLevel.Error, string.Format("{0}: {1}", target.GetType().Name, uae.Message), uae.ToString());
            messenger.Publish(new ToastMessage(target, ToastMessageType.Error, CoreResources.ErrorUnautorizedAccess));
            // Clearing the token and unregistering push ends the session locally. Returning true
            // tells callers such as NotificationsViewModel to show the login screen.
            settings.Token = string.Empty;
            var pushNotificationService = Mvx.Resolve<IPushNotificationService>();
            pushNotificationService.UnRegisterPushNotifications();
            return true;
        }
    }
}
