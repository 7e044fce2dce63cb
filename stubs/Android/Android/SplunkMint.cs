// Stands in for the Splunk MINT SDK (Splunk.Mint).
using System;
using Android.Content;

namespace Splunk.Mint
{
	/// <summary>Reports nothing.</summary>
	public static class Mint
	{
		/// <summary>
		/// Every method is a no-op, while the SDK starts a session and sends crash reports.
		/// </summary>
		public static void InitAndStartXamarinSession(Context context, string apiKey) { }
		public static void CloseSession(Context context) { }
		public static void SetUserIdentifier(string userIdentifier) { }
		public static void AddExtraData(string key, string value) { }
		public static void LogException(Java.Lang.Exception exception) { }
	}

	public static class ExceptionExtensions
	{
		public static Java.Lang.Exception ToJavaException(this Exception exception)
		{
			return exception as Java.Lang.Exception ?? new Java.Lang.Exception(exception.GetType().FullName + ": " + exception.Message, exception);
		}
	}
}
