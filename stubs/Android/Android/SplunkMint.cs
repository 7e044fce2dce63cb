// Stands in for the Splunk MINT SDK (Splunk.Mint).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Splunk.Mint
{
	/// <summary>Keeps the session, user, extra data and logged exceptions (no network).</summary>
	public static class Mint
	{
		public static string ApiKey { get; private set; }
		public static bool SessionOpen { get; private set; }
		public static string UserIdentifier { get; private set; }
		public static Dictionary<string, string> ExtraData { get; } = new Dictionary<string, string>();
		public static List<Java.Lang.Exception> Exceptions { get; } = new List<Java.Lang.Exception>();

		public static void InitAndStartXamarinSession(Context context, string apiKey) { ApiKey = apiKey; SessionOpen = true; }
		public static void CloseSession(Context context) { SessionOpen = false; }
		public static void SetUserIdentifier(string userIdentifier) { UserIdentifier = userIdentifier; }
		public static void AddExtraData(string key, string value) { lock (ExtraData) ExtraData[key] = value; }
		public static void LogException(Java.Lang.Exception exception) { lock (Exceptions) Exceptions.Add(exception); }
	}

	public static class ExceptionExtensions
	{
		public static Java.Lang.Exception ToJavaException(this Exception exception)
		{
			return exception as Java.Lang.Exception ?? new Java.Lang.Exception(exception.GetType().FullName + ": " + exception.Message, exception);
		}
	}
}
