// Stands in for the Adjust SDK (Com.Adjust.Sdk).
using Android.App;

namespace Com.Adjust.Sdk
{
	/// <summary>Sends nothing.</summary>
	public static class Adjust
	{
		public static void OnResume(Activity activity) { }
		public static void OnPause() { }
		public static void TrackRevenue(double amountInCents, string eventToken) { }
	}
}
