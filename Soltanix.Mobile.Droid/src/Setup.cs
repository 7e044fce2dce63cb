/*
 * Configures the MvvmCross Android app: it creates the core App, debug trace and presenter, fills
 * the Mvx container with settings and platform services before the framework's own first-chance
 * setup, then registers messenger clients after last-chance setup. Value converters come from
 * extra assemblies by convention plus four explicitly named ones, and layouts may use view types
 * from the custom controls assembly.
 */
using System.Collections.Generic;
using Android.Content;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Droid.Platform;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using System.Reflection;
using Common.Core.Services;
using Common.Core.Services.OAuth;
using Common.Droid;
using Common.Droid.Services;
using Common.Droid.Services.OAuth;
using Common.Droid.Utils;
using Common.Droid.Views;
using Xamarin.InAppBilling;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Droid.Converter;
using Soltanix.Mobile.Droid.Services;
using Soltanix.Mobile.Touch.Services;
using Common.Core.Converter;
using Soltanix.Mobile.Core.Resources;
using Common.Core.Resources;
using Common.Droid.Controls;
using Soltanix.Mobile.Core.Services.RateMyApp;

namespace Soltanix.Mobile.Droid
{
	public class Setup : MvxAndroidSetup
	{
		public Setup(Context applicationContext) : base(applicationContext)
		{
		}

		#region MvxAndroidSetup
		protected override IMvxApplication CreateApp()
		{
			return new Soltanix.Mobile.Core.App();
		}

		protected override IMvxTrace CreateDebugTrace()
		{
			return new DebugTrace();
		}

		protected override IMvxAndroidViewPresenter CreateViewPresenter()
		{
			return new SoltanixPresenter();
		}
		#endregion

		#region Initialize

		protected override void InitializeFirstChance()
		{
			// Set before base setup so BaseView has the layout resource type before any view is
			// created.
			BaseView.ResourceType = typeof(Resource.Layout);
			// One Settings instance is registered under both interfaces, so ICoreSettings and
			// ISettings resolve to the same object and share its state.
			var settings = new Settings(ApplicationContext);

			Mvx.RegisterSingleton<ICoreSettings>(settings);
			Mvx.RegisterSingleton<ISettings>(settings);

			Mvx.RegisterType<IAnalytics, Common.Droid.Services.Analytics>();
			// Registers IAnalytics a second time; the later registration replaces the first, so
			// resolving IAnalytics yields the Soltanix Analytics type.
			Mvx.RegisterType<IAnalytics, Soltanix.Mobile.Droid.Services.Analytics>();
			// RegisterType builds a new instance on every resolve, unlike the lazy singletons
			// below, which are constructed once, on first resolve.
			Mvx.RegisterType<IOAuthLogin, OAuthLogin>();
			Mvx.RegisterType<IBugsense, Soltanix.Mobile.Droid.Services.Bugsense>();

			Mvx.LazyConstructAndRegisterSingleton<IInAppPurchase, Soltanix.Mobile.Droid.Services.InAppPurchase>();
			Mvx.LazyConstructAndRegisterSingleton<ISoundPreviewService, SoundPreviewService>();
			Mvx.LazyConstructAndRegisterSingleton<IPushNotificationService, PushNotificationService>();
			Mvx.LazyConstructAndRegisterSingleton<IShareVideoService, ShareVideoService>();

			var rateMyAppService = new Soltanix.Mobile.Touch.Services.RateMyAppService(settings, ApplicationContext, false);
			Mvx.RegisterSingleton<IRateMyAppService>(rateMyAppService);

			base.InitializeFirstChance();
		}

		protected override void InitializeLastChance()
		{
			// Base setup runs first; the messenger clients resolve IMvxMessenger in their
			// constructors, so they are created only after it.
			base.InitializeLastChance();

			// Registering each client as a singleton under its concrete type keeps the instance,
			// and with it its subscription, referenced by the container.
			Mvx.RegisterSingleton(new PlayVideoMessengerClient(ApplicationContext));
			Mvx.RegisterSingleton(new ToastMessengerClient(ApplicationContext));
			Mvx.RegisterSingleton(new CompositionMessengerClient());
			// The push service subscribes to trust actions (likes, comments) when it is built.
			Mvx.Resolve<IPushNotificationService>();
		}
		#endregion

		protected override List<Assembly> ValueConverterAssemblies
		{
			get
			{
				// Extends the base list so converters in these assemblies are found alongside the
				// default ones.
				var assemblies = base.ValueConverterAssemblies;
				assemblies.Add(typeof(ResxTextProvider).Assembly);
				assemblies.Add(typeof(CustomFontButton).Assembly);
				return assemblies;
			}
		}

		protected override void FillValueConverters(IMvxValueConverterRegistry registry)
		{
			// AddOrOverwrite replaces any converter already registered under the same name.
			registry.AddOrOverwrite("ValidationResult", new ValidationResultErrorMessageValueConverter());
			registry.AddOrOverwrite("NoNoNo", new NotValueConverter());
			registry.AddOrOverwrite("Dimension", new DimensionConverter());
			registry.AddOrOverwrite("IntOffset", new IntOffsetValueConverter());
		}

		protected override IList<Assembly> AndroidViewAssemblies
		{
			get
			{
				// Lets layouts inflate view types from the custom controls assembly.
				var assemblies = base.AndroidViewAssemblies;
				assemblies.Add(typeof(CustomFontButton).Assembly);
				return assemblies;
			}
		}
	}
}
