/*
 * Reports exceptions through Splunk Mint. The constructor starts a Mint session for the current
 * top activity using the BugsenseKey from settings, and Stop closes a session for the activity
 * that is on top when it is called.
 */
using System;
using Common.Core.Services;
using Splunk.Mint;
using Android.Content;
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Services;
using Cirrious.CrossCore.Droid.Platform;

namespace Soltanix.Mobile.Droid.Services
{
    public class Bugsense : IBugsense
    {
        public Bugsense()
        {
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            var bugsenseKey = Mvx.Resolve<ISettings>().BugsenseKey;
            Mint.InitAndStartXamarinSession(context, bugsenseKey);
        }

        public void Log(Exception e, string message, string userEmail)
        {
            // The user's email and the message are attached before the exception is logged, so
            // this report carries them.
            Mint.SetUserIdentifier(userEmail);

            Mint.AddExtraData("Message", message);
            Mint.LogException(e.ToJavaException());
        }

        /// <summary>
        /// Logs the exception without setting a user or extra data.
        /// </summary>
        public void Send(Exception e)
        {
            Mint.LogException(e.ToJavaException());
        }

        public void Stop()
        {
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            Mint.CloseSession(context);
        }
    }
}
