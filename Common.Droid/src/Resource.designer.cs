#pragma warning disable 1591

namespace Common.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		public partial class Attribute
		{

			// aapt resource value: 0x7f040000
			public static int customFont = 2130771968;

			// aapt resource value: 0x7f040001
			public static int zoneId = 2130771969;
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}

		public partial class Boolean
		{

			// aapt resource value: 0x7f060000
			public static int ga_reportUncaughtExceptions = 2130968576;

			static Boolean()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Boolean()
			{
			}
		}

		public partial class Id
		{

			// aapt resource value: 0x7f080104
			public static int oauth_account = 2131230980;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public partial class Layout
		{

			// aapt resource value: 0x7f020000
			public static int abstractLayout = 2130837504;

			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public partial class String
		{

			// aapt resource value: 0x7f050000
			public static int ga_trackingId = 2130903040;

			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}

		public partial class Styleable
		{

			// aapt resource value: new int[] { 0x7f040001 }
			public static int[] BmBannerView = new int[] {
        2130771969};

			// aapt resource value: 0
			public static int BmBannerView_zoneId = 0;

			// aapt resource value: new int[] { 0x7f040000 }
			public static int[] CustomFonts = new int[] {
        2130771968};

			// aapt resource value: 0
			public static int CustomFonts_customFont = 0;
			
			static Styleable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable()
			{
			}
		}
	}
}
#pragma warning restore 1591
