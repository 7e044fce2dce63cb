// Stands in for the Xamarin GCM client component (namespace Gcm): registration and delivery of push messages.
using System;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;

namespace Gcm
{
	/// <summary>The app's push service: GCM tells it registrations and messages.</summary>
	public abstract class GcmServiceBase : Java.Lang.Object
	{
		protected GcmServiceBase(params string[] senderIds) { }
		protected internal abstract void OnRegistered(Context context, string registrationId);
		protected internal abstract void OnUnRegistered(Context context, string registrationId);
		protected internal abstract void OnMessage(Context context, Intent intent);
		protected internal abstract void OnError(Context context, string errorId);
	}

	/// <summary>Registration ids are kept in the "gcm" preferences; the device delivers pushes through DeliverMessage.</summary>
	public static class GcmClient
	{
		const string Key = "registration_id";
		static GcmServiceBase _service;

		/// <summary>
		/// Both checks do nothing here, while the real client throws when the device cannot use GCM
		/// or the manifest lacks the required entries.
		/// </summary>
		public static void CheckDevice(Context context) { }
		public static void CheckManifest(Context context) { }
		public static bool IsRegistered(Context context) { return !string.IsNullOrEmpty(GetRegistrationId(context)); }
		public static string GetRegistrationId(Context context) { return context.GetSharedPreferences("gcm", FileCreationMode.Private).GetString(Key, ""); }

		public static void Register(Context context, params string[] senderIds)
		{
			// The id is made up locally and the sender ids are ignored, while the real client asks
			// the GCM servers for a registration.
			var id = "APA91b" + Guid.NewGuid().ToString("N");
			context.GetSharedPreferences("gcm", FileCreationMode.Private).Edit().PutString(Key, id).Commit();
			ActivityHost.Post(() => Service.OnRegistered(ActivityHost.Application, id));
		}

		public static void UnRegister(Context context)
		{
			var id = GetRegistrationId(context);
			context.GetSharedPreferences("gcm", FileCreationMode.Private).Edit().Remove(Key).Commit();
			ActivityHost.Post(() => Service.OnUnRegistered(ActivityHost.Application, id));
		}

		/// <summary>A push message arrives: a JSON object whose properties become the intent's extras.</summary>
		public static void DeliverMessage(string json)
		{
			var intent = new Intent("com.google.android.c2dm.intent.RECEIVE");
			using (var doc = JsonDocument.Parse(json))
				foreach (var p in doc.RootElement.EnumerateObject())
					intent.PutExtra(p.Name, p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
			ActivityHost.Post(() => Service.OnMessage(ActivityHost.Application, intent));
		}

		static GcmServiceBase Service
		{
			get
			{
				if (_service != null) return _service;
				var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(ActivityHost.SafeTypes)
					.SingleOrDefault(t => typeof(GcmServiceBase).IsAssignableFrom(t) && !t.IsAbstract);
				if (type == null) throw new InvalidOperationException("No GcmServiceBase in the app");
				return _service = (GcmServiceBase)Activator.CreateInstance(type, true);
			}
		}
	}
}
