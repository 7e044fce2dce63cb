// Stands in for the Android SDK's Android.Runtime binding support.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	/// <summary>The Java name of a class; layouts may name a view by it.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	/// <summary>Marks the app's generated Resource class.</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
		public string FullName { get; }
		public bool IsApplication { get; set; }
	}

	public static class ResourceIdManager
	{
		static bool _done;

		/// <summary>Runs the app Resource class's static UpdateIdValues once, which copies the app's ids into the libraries' Resource classes.</summary>
		public static void UpdateIdValues()
		{
			if (_done) return;
			var type = Android.App.ActivityHost.ResourceType;
			if (type == null)
			{
				var attr = AppDomain.CurrentDomain.GetAssemblies()
					.SelectMany(a => a.GetCustomAttributes<ResourceDesignerAttribute>().Where(d => d.IsApplication).Select(d => a.GetType(d.FullName)))
					.FirstOrDefault(t => t != null);
				type = attr;
			}
			if (type == null) return;
			_done = true;
			var m = type.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			if (m != null && m.GetParameters().Length == 0) m.Invoke(null, null);
		}
	}
}
