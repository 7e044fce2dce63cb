/*
 * Sends analytics hits through the Google Analytics EasyTracker obtained for the current top
 * activity, and also reports purchase revenue to Adjust. Each method resolves the top activity at
 * the time it is called.
 */
using System;

using Common.Core.Services;
using Common.Core.Models;
using Cirrious.MvvmCross.ViewModels;

using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;

using Google.Analytics.Tracking;
using Com.Adjust.Sdk;

namespace Soltanix.Mobile.Droid.Services
{
    public class Analytics : AbstractAnalytics
    {
        public Analytics ()
        {
        }

        public override void TrackEvent(string category, string action, string label, long value = 0)
        {
            var tracker = EasyTracker.GetInstance(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            // The value is wrapped in a Java Long because the builder takes a Java object; when no
            // value is passed, 0 is sent.
            var hit = MapBuilder.CreateEvent(category, action, label, new Java.Lang.Long(value)).Build();

            tracker.Send(hit);
        }

        public override void TrackPageView(MvxViewModel viewModel)
        {
            var tracker = EasyTracker.GetInstance(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            // Sets the screen-name field on the tracker, so this app-view hit and any later hits
            // carry the name returned by GetViewName.
            tracker.Set("&cd", GetViewName(viewModel));
            var hit = MapBuilder.CreateAppView().Build();
            tracker.Send(hit);
        }

        public override void TrackTransaction(InAppProduct product, string transactionId)
        {
            Adjust.TrackRevenue((double)product.Price, product.Title);

            //Analytics:
            var tracker = EasyTracker.GetInstance(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);

            //1. Send transaction data
            var transaction = MapBuilder.CreateTransaction(transactionId, "Mobile App", new Java.Lang.Double((double)product.Price), new Java.Lang.Double(0), new Java.Lang.Double(0), product.Currency).Build();
            tracker.Send(transaction);

            //2. Send transaction details
            var item = MapBuilder.CreateItem(transactionId, product.Title, product.Identifier, string.Empty, new Java.Lang.Double((double)product.Price), new Java.Lang.Long(1), product.Currency).Build();
            tracker.Send(item);
        }
    }
}
