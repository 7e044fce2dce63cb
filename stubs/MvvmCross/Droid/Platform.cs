// Stand-in for MvvmCross 3 Android (Cirrious.MvvmCross.Droid): setup, activities, the view presenter and the current top activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.CrossCore.Droid.Platform
{
	public interface IMvxAndroidCurrentTopActivity
	{
		Activity Activity { get; }
	}
}

namespace Cirrious.MvvmCross.Droid
{
	/// <summary>Converters for Visibility bindings: true (or a non-null, non-empty, non-zero value) is Visible, else Gone.</summary>
	public class MvxVisibilityValueConverter : IMvxValueConverter
	{
		readonly bool _inverted;
		public MvxVisibilityValueConverter(bool inverted = false) { _inverted = inverted; }
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool visible = value is bool b ? b : value is string s ? s.Length > 0 : value is int i ? i != 0 : value != null;
			return visible != _inverted ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { throw new NotImplementedException(); }
	}
}

namespace Cirrious.MvvmCross.Droid.Platform
{
	/// <summary>The activity last created or resumed (a tab's own activity too), else the top of the back stack; main-thread work goes to the device's main thread.</summary>
	public class MvxAndroidPlatform : IMvxAndroidCurrentTopActivity, IMvxMainThreadDispatcher, IMvxViewDispatcher
	{
		private Activity _current;

		public MvxAndroidPlatform()
		{
			ActivityHost.Lifecycle += (activity, step) =>
			{
				if (step == "create" || step == "resume") _current = activity;
				else if (step == "destroy" && activity == _current) _current = null;
			};
		}

		public Activity Activity { get { return _current ?? ActivityHost.Top; } }
		public bool RequestMainThreadAction(Action action) { ActivityHost.RunOnUiThread(action); return true; }

		public bool ShowViewModel(MvxViewModelRequest request)
		{
			ActivityHost.RunOnUiThread(() => Mvx.Resolve<IMvxAndroidViewPresenter>().Show(request));
			return true;
		}

		public bool ChangePresentation(MvxPresentationHint hint)
		{
			ActivityHost.RunOnUiThread(() => Mvx.Resolve<IMvxAndroidViewPresenter>().ChangePresentation(hint));
			return true;
		}
	}

	class MvxAndroidTrace : IMvxTrace
	{
		public void Trace(MvxTraceLevel level, string tag, string message) { Android.Util.Log.Info(tag, level + ": " + message); }
		public void Trace(MvxTraceLevel level, string tag, string message, params object[] args) { Trace(level, tag, args.Length == 0 ? message : string.Format(message, args)); }
	}

	/// <summary>Starts MvvmCross for the app: trace, IoC services, presenter, plugins, the app, converters.</summary>
	public abstract class MvxAndroidSetup
	{
		IMvxApplication _app;

		protected MvxAndroidSetup(Context applicationContext) { ApplicationContext = applicationContext; }

		protected Context ApplicationContext { get; }
		/// <summary>The setup that ran, once one has.</summary>
		public static MvxAndroidSetup Instance { get; private set; }
		public bool IsInitialized { get; private set; }

		public virtual void Initialize()
		{
			Instance = this;
			Mvx.RegisterSingleton<IMvxTrace>(CreateDebugTrace());
			var platform = new MvxAndroidPlatform();
			Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(platform);
			Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(platform);
			Mvx.RegisterSingleton<IMvxViewDispatcher>(platform);
			Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
			InitializeFirstChance();
			Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(CreateViewPresenter());
			MvxAndroidViewPresenter.ViewAssemblies = AndroidViewAssemblies.ToList();
			foreach (var type in GetType().Assembly.GetTypes().Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t) && !t.IsAbstract))
				((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
			_app = CreateApp();
			Mvx.RegisterSingleton(_app);
			_app.Initialize();
			var registry = new MvxValueConverterRegistry();
			registry.AddOrOverwrite("Visibility", new Droid.MvxVisibilityValueConverter());
			registry.AddOrOverwrite("InvertedVisibility", new Droid.MvxVisibilityValueConverter(true));
			registry.Fill(ValueConverterAssemblies.Distinct());
			FillValueConverters(registry);
			Mvx.RegisterSingleton<IMvxValueConverterRegistry>(registry);
			Mvx.RegisterSingleton<IMvxValueConverterLookup>(registry);
			InitializeLastChance();
			IsInitialized = true;
		}

		protected abstract IMvxApplication CreateApp();
		protected virtual IMvxTrace CreateDebugTrace() { return new MvxAndroidTrace(); }
		protected virtual IMvxAndroidViewPresenter CreateViewPresenter() { return new MvxAndroidViewPresenter(); }
		protected virtual void InitializeFirstChance() { }
		protected virtual void InitializeLastChance() { }
		protected virtual void FillValueConverters(IMvxValueConverterRegistry registry) { }

		/// <summary>Where "XValueConverter" classes are looked for: the setup's and the app's assemblies.</summary>
		protected virtual List<Assembly> ValueConverterAssemblies
		{
			get { var list = new List<Assembly> { GetType().Assembly }; if (_app != null) list.Add(_app.GetType().Assembly); return list; }
		}

		/// <summary>Where the activities showing view models are looked for.</summary>
		protected virtual IList<Assembly> AndroidViewAssemblies { get { return new List<Assembly> { GetType().Assembly }; } }

		/// <summary>Runs the Setup class of an app's assembly once.</summary>
		public static void EnsureInitialized(Assembly appAssembly)
		{
			if (Instance != null && Instance.IsInitialized) return;
			var type = appAssembly.GetTypes().FirstOrDefault(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract);
			if (type == null) throw new InvalidOperationException("No MvxAndroidSetup in " + appAssembly.GetName().Name);
			((MvxAndroidSetup)Activator.CreateInstance(type, ActivityHost.Application)).Initialize();
		}
	}
}

namespace Cirrious.MvvmCross.Droid.Views
{
	public interface IMvxAndroidViewPresenter
	{
		void Show(MvxViewModelRequest request);
		void ChangePresentation(MvxPresentationHint hint);
	}

	/// <summary>Shows a view model by starting the activity named like it (XViewModel by XView); Close finishes the activity showing it.</summary>
	public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
	{
		internal const string RequestKey = "MvxLaunchData", SubViewModelKey = "MvxSubViewModel";
		static readonly Dictionary<string, object> _pending = new Dictionary<string, object>();
		internal static List<Assembly> ViewAssemblies = new List<Assembly>();

		protected Activity Activity { get { return Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity; } }

		public virtual void Show(MvxViewModelRequest request)
		{
			var intent = new Intent(ActivityHost.Application, ViewTypeFor(request.ViewModelType));
			intent.PutExtra(RequestKey, Store(request));
			Show(intent);
		}

		protected virtual void Show(Intent intent)
		{
			var activity = Activity;
			if (activity == null) { intent.AddFlags(ActivityFlags.NewTask); ActivityHost.Application.StartActivity(intent); }
			else activity.StartActivity(intent);
		}

		public virtual void ChangePresentation(MvxPresentationHint hint)
		{
			if (hint is MvxClosePresentationHint close) Close(close.ViewModelToClose);
		}

		public virtual void Close(IMvxViewModel viewModel)
		{
			// The whole back stack, tab activities included, is searched for the newest unfinished
			// activity showing this view model. In MvvmCross, Close only finishes the current top
			// activity, and only if that activity shows the view model; otherwise it ignores the
			// request with a warning.
			var activity = ActivityHost.BackStack.SelectMany(Family).LastOrDefault(a => a is IMvxView v && v.ViewModel == viewModel && !a.IsFinishing);
			if (activity == null) { MvxTrace.Trace(MvxTraceLevel.Warning, "Ignoring close for {0}: no activity shows it", viewModel == null ? "null" : viewModel.GetType().Name); return; }
			activity.Finish();
		}

		static IEnumerable<Activity> Family(Activity a)
		{
			yield return a;
			var tabs = a.Decor.FindViewById(ActivityHost.ResolveId("@android:id/tabhost")) as Android.Widget.TabHost;
			if (tabs != null) foreach (var t in tabs.Tabs.Where(t => t.Activity != null)) foreach (var c in Family(t.Activity)) yield return c;
		}

		internal static string Store(object requestOrViewModel)
		{
			// The request or view model object is kept in memory under a fresh GUID, and the
			// intent carries only that key. MvvmCross serializes the request into the
			// MvxLaunchData extra and holds sub view models in a separate child cache.
			var key = Guid.NewGuid().ToString("N");
			lock (_pending) _pending[key] = requestOrViewModel;
			return key;
		}

		internal static object Take(Intent intent, string extra)
		{
			var key = intent == null ? null : intent.GetStringExtra(extra);
			if (key == null) return null;
			lock (_pending) { object v; _pending.TryGetValue(key, out v); return v; }
		}

		/// <summary>The activity for a view model type: one whose ViewModel property has that type, else the one named XView for XViewModel.</summary>
		public static Type ViewTypeFor(Type viewModelType)
		{
			var activities = ViewAssemblies.SelectMany(ActivityHost.SafeTypes).Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract).ToList();
			var name = viewModelType.Name.EndsWith("Model") ? viewModelType.Name.Substring(0, viewModelType.Name.Length - 5) : viewModelType.Name;
			var type = activities.FirstOrDefault(t => t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.PropertyType == viewModelType)
				?? activities.FirstOrDefault(t => t.Name == name);
			if (type == null) throw new InvalidOperationException("No activity shows " + viewModelType.FullName);
			return type;
		}

		/// <summary>The view model of a starting activity: the one handed over for a tab, else one built from the request.</summary>
		internal static IMvxViewModel LoadViewModel(Activity activity)
		{
			var sub = Take(activity.Intent, SubViewModelKey) as IMvxViewModel;
			if (sub != null) return sub;
			var request = Take(activity.Intent, RequestKey) as MvxViewModelRequest;
			if (request == null)
			{
				var p = activity.GetType().GetProperties().Where(x => x.Name == "ViewModel" && typeof(IMvxViewModel).IsAssignableFrom(x.PropertyType) && !x.PropertyType.IsInterface).FirstOrDefault();
				if (p == null) return null;
				request = new MvxViewModelRequest(p.PropertyType, null, null, MvxRequestedBy.Unknown);
			}
			return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request);
		}
	}

	public abstract class MvxActivity : Activity, IMvxView, IMvxBindingContextOwner
	{
		IMvxViewModel _viewModel;

		protected MvxActivity() { BindingContext = new MvxAndroidBindingContext(this, null); }

		public IMvxBindingContext BindingContext { get; set; }
		public object DataContext { get { return BindingContext.DataContext; } set { BindingContext.DataContext = value; } }

		public IMvxViewModel ViewModel
		{
			get { return _viewModel; }
			set { _viewModel = value; DataContext = value; OnViewModelSet(); }
		}

		protected virtual void OnViewModelSet() { }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			if (_viewModel == null) { var vm = MvxAndroidViewPresenter.LoadViewModel(this); if (vm != null) ViewModel = vm; }
		}

		/// <summary>Binds the layout's local:MvxBind attributes to this activity's binding context, dropping those of the layout it replaces.</summary>
		public override void SetContentView(int layoutResID)
		{
			var context = (MvxAndroidBindingContext)BindingContext;
			if (ContentView != null) context.ClearBindingsUnder(ContentView);
			using (context.MakeCurrent()) base.SetContentView(layoutResID);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			BindingContext.ClearAllBindings();
		}
	}

	/// <summary>An MvxActivity around a TabHost (android:id/tabhost in its layout, or one of its own) whose tabs show sub view models.</summary>
	public abstract class MvxTabActivity : MvxActivity
	{
		public Android.Widget.TabHost TabHost
		{
			get
			{
				var host = FindViewById<Android.Widget.TabHost>(ActivityHost.ResolveId("@android:id/tabhost"));
				if (host == null)
				{
					host = new Android.Widget.TabHost(this) { Id = ActivityHost.ResolveId("@android:id/tabhost") };
					SetContentView(host);
				}
				return host;
			}
		}

		/// <summary>An intent for a tab's activity that shows this (already built) sub view model.</summary>
		public Intent CreateIntentFor(IMvxViewModel subViewModel)
		{
			var intent = new Intent(this, MvxAndroidViewPresenter.ViewTypeFor(subViewModel.GetType()));
			intent.PutExtra(MvxAndroidViewPresenter.SubViewModelKey, MvxAndroidViewPresenter.Store(subViewModel));
			return intent;
		}
	}

	/// <summary>Shows its layout, runs the app's Setup once, then the app's start.</summary>
	public abstract class MvxSplashScreenActivity : MvxActivity
	{
		readonly int _resourceId;
		protected MvxSplashScreenActivity(int resourceId) { _resourceId = resourceId; }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(_resourceId);
			// Setup and the app start run synchronously inside OnCreate in this stub. MvvmCross's
			// splash screen initializes setup in the background and navigates to the first view
			// model only once initialization completes and the activity has resumed.
			Cirrious.MvvmCross.Droid.Platform.MvxAndroidSetup.EnsureInitialized(GetType().Assembly);
			Mvx.Resolve<IMvxAppStart>().Start();
		}
	}
}
