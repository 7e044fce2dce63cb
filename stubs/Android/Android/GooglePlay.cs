// Stands in for the Google Play services SDK (Android.Gms.Common) and the Google Analytics v3 SDK (Google.Analytics.Tracking).
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0;
	}

	public static class GooglePlayServicesUtil
	{
		/// <summary>Play services are always there on this device.</summary>
		public static int IsGooglePlayServicesAvailable(Context context) { return ConnectionResult.Success; }
	}
}

namespace Google.Analytics.Tracking
{
	/// <summary>Builds empty hits, as the tracker sends nothing.</summary>
	public class MapBuilder
	{
		public static MapBuilder CreateAppView() { return new MapBuilder(); }
		public static MapBuilder CreateEvent(string category, string action, string label, Java.Lang.Long value) { return new MapBuilder(); }
		public static MapBuilder CreateTransaction(string transactionId, string affiliation, Java.Lang.Double revenue, Java.Lang.Double tax, Java.Lang.Double shipping, string currencyCode) { return new MapBuilder(); }
		public static MapBuilder CreateItem(string transactionId, string name, string sku, string category, Java.Lang.Double price, Java.Lang.Long quantity, string currencyCode) { return new MapBuilder(); }
		public IDictionary<string, string> Build() { return new Dictionary<string, string>(); }
	}

	/// <summary>Sends nothing.</summary>
	public class Tracker
	{
		public void Set(string key, string value) { }
		public void Send(IDictionary<string, string> parameters) { }
	}

	public static class EasyTracker
	{
		static readonly Tracker _tracker = new Tracker();
		public static Tracker GetInstance(Context context) { return _tracker; }
	}
}
