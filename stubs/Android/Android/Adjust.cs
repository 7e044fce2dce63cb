// Stands in for the Adjust SDK (Com.Adjust.Sdk).
using System;
using System.Collections.Generic;
using Android.App;

namespace Com.Adjust.Sdk
{
	/// <summary>Keeps what it is told (no network).</summary>
	public static class Adjust
	{
		public static bool Resumed { get; private set; }
		public static List<Tuple<double, string>> Revenues { get; } = new List<Tuple<double, string>>();
		public static void OnResume(Activity activity) { Resumed = true; }
		public static void OnPause() { Resumed = false; }
		public static void TrackRevenue(double amountInCents, string eventToken) { lock (Revenues) Revenues.Add(Tuple.Create(amountInCents, eventToken)); }
	}
}
