/*
 * Sends screen views and events to Google Analytics through the application-wide EasyTracker.
 */
using Android.App;
using Common.Core.Services;
using Google.Analytics.Tracking;
using Java.Lang;

namespace Common.Droid.Services {
	public class Analytics : AbstractAnalytics {
		private Tracker GetTracker() {
			return EasyTracker.GetInstance (Application.Context);
		}

		public override void TrackPageView(Cirrious.MvvmCross.ViewModels.MvxViewModel viewModel) {
			var tracker = GetTracker ();
			// Sets the screen-name parameter to the view model's view name so that the next
			// app-view hit is recorded under it.
			tracker.Set ("&cd", GetViewName (viewModel));
			tracker.Send (MapBuilder.CreateAppView ().Build ());
		}

		public override void TrackEvent(string category, string action, string label, long value = 0) {
			var tracker = GetTracker ();
			var eventHit = MapBuilder.CreateEvent(category, action, label, new Long(value)).Build();
			tracker.Send (eventHit);
		}
	}
}
