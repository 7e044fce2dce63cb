// Stands in for the Google Play services SDK (Android.Gms.Common) and the Google Analytics v3 SDK (Google.Analytics.Tracking).
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0, ServiceMissing = 1, ServiceVersionUpdateRequired = 2, ServiceDisabled = 3;
	}

	public static class GooglePlayServicesUtil
	{
		/// <summary>What the check answers; Success unless a test says otherwise.</summary>
		public static int Status { get; set; } = ConnectionResult.Success;
		public static int IsGooglePlayServicesAvailable(Context context) { return Status; }
	}
}

namespace Google.Analytics.Tracking
{
	/// <summary>Builds hits as measurement-protocol parameter maps.</summary>
	public class MapBuilder
	{
		readonly Dictionary<string, string> _map = new Dictionary<string, string>();
		MapBuilder Set(string key, object value) { if (value != null) _map[key] = value.ToString(); return this; }

		public static MapBuilder CreateAppView() { return new MapBuilder().Set("&t", "appview"); }
		public static MapBuilder CreateEvent(string category, string action, string label, Java.Lang.Long value)
		{
			return new MapBuilder().Set("&t", "event").Set("&ec", category).Set("&ea", action).Set("&el", label).Set("&ev", value);
		}
		public static MapBuilder CreateTransaction(string transactionId, string affiliation, Java.Lang.Double revenue, Java.Lang.Double tax, Java.Lang.Double shipping, string currencyCode)
		{
			return new MapBuilder().Set("&t", "transaction").Set("&ti", transactionId).Set("&ta", affiliation).Set("&tr", revenue).Set("&tt", tax).Set("&ts", shipping).Set("&cu", currencyCode);
		}
		public static MapBuilder CreateItem(string transactionId, string name, string sku, string category, Java.Lang.Double price, Java.Lang.Long quantity, string currencyCode)
		{
			return new MapBuilder().Set("&t", "item").Set("&ti", transactionId).Set("&in", name).Set("&ic", sku).Set("&iv", category).Set("&ip", price).Set("&iq", quantity).Set("&cu", currencyCode);
		}
		public IDictionary<string, string> Build() { return new Dictionary<string, string>(_map); }
	}

	/// <summary>Keeps the hits it is sent (no network).</summary>
	public class Tracker
	{
		readonly Dictionary<string, string> _fields = new Dictionary<string, string>();
		public List<IDictionary<string, string>> Hits { get; } = new List<IDictionary<string, string>>();
		public string Get(string key) { string v; return _fields.TryGetValue(key, out v) ? v : null; }
		public void Set(string key, string value) { _fields[key] = value; }
		public void Send(IDictionary<string, string> parameters)
		{
			var hit = new Dictionary<string, string>(_fields);
			foreach (var kv in parameters) hit[kv.Key] = kv.Value;
			lock (Hits) Hits.Add(hit);
		}
	}

	public static class EasyTracker
	{
		static readonly Tracker _tracker = new Tracker();
		public static Tracker GetInstance(Context context) { return _tracker; }
	}
}
