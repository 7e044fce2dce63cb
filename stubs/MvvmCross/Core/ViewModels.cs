// Stand-in for MvvmCross 3 view models (Cirrious.MvvmCross.ViewModels / Views): property change, commands, navigation by request, app start.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.ViewModels
{
	public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
	{
	}

	public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			if (Equals(storage, value))
				return false;
			storage = value;
			RaisePropertyChanged(propertyName);
			return true;
		}

		protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			var body = property.Body as MemberExpression ?? (property.Body as UnaryExpression)?.Operand as MemberExpression;
			RaisePropertyChanged(body.Member.Name);
		}

		protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		protected void RaisePropertyChanged(PropertyChangedEventArgs args)
		{
			// Handlers run on whichever thread raised the change in this stub, unlike MvvmCross,
			// which by default marshals PropertyChanged onto the UI thread; the binding stub
			// compensates by posting its target updates to the UI thread.
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, args);
		}

		/// <summary>An empty property name tells listeners that every property may have changed.</summary>
		protected void RaiseAllPropertiesChanged()
		{
			RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
		}
	}

	public interface IMvxBundle
	{
		IDictionary<string, string> Data { get; }
	}

	public class MvxBundle : IMvxBundle
	{
		public MvxBundle(IDictionary<string, string> data = null)
		{
			Data = data ?? new Dictionary<string, string>();
		}

		public IDictionary<string, string> Data { get; private set; }

		/// <summary>The public properties of an anonymous (or any) object, as text.</summary>
		public static MvxBundle FromObject(object values)
		{
			var bundle = new MvxBundle();
			if (values == null)
				return bundle;
			var dictionary = values as IDictionary<string, string>;
			if (dictionary != null)
				return new MvxBundle(new Dictionary<string, string>(dictionary));
			foreach (var property in values.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				var value = property.GetValue(values);
				bundle.Data[property.Name] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return bundle;
		}

		/// <summary>Calls every public method of the target named methodName, its parameters filled by name from the bundle.</summary>
		public void CallBundleMethods(object target, string methodName)
		{
			foreach (var method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == methodName))
			{
				var parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(IMvxBundle))
					continue;
				method.Invoke(target, parameters.Select(ReadParameter).ToArray());
			}
		}

		private object ReadParameter(ParameterInfo parameter)
		{
			string text;
			if (!Data.TryGetValue(parameter.Name, out text) || text == null)
				return parameter.HasDefaultValue ? parameter.DefaultValue : (parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null);
			var type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}

	public enum MvxRequestedBy
	{
		Unknown,
		UserAction,
		Bookmark,
		Other
	}

	public class MvxViewModelRequest
	{
		/// <summary>
		/// The presentation bundle and requestedBy are accepted but dropped in this stub, unlike
		/// MvvmCross, whose request keeps them as PresentationValues and RequestedBy.
		/// </summary>
		public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterValues, IMvxBundle presentationValues, MvxRequestedBy requestedBy)
		{
			ViewModelType = viewModelType;
			ParameterValues = parameterValues ?? new MvxBundle();
		}

		public Type ViewModelType { get; set; }
		public IMvxBundle ParameterValues { get; set; }
	}

	public interface IMvxViewModel
	{
		void Init(IMvxBundle parameters);
		void Start();
	}

	public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
	{
		protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = MvxRequestedBy.UserAction) where TViewModel : IMvxViewModel
		{
			return ShowViewModel(typeof(TViewModel), parameterValuesObject, presentationBundle, requestedBy);
		}

		protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = MvxRequestedBy.UserAction)
		{
			return ShowViewModel(viewModelType, MvxBundle.FromObject(parameterValuesObject), presentationBundle, requestedBy);
		}

		protected bool ShowViewModel(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = MvxRequestedBy.UserAction)
		{
			return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(viewModelType, parameterBundle, presentationBundle, requestedBy));
		}

		protected bool Close(IMvxViewModel viewModel)
		{
			return Mvx.Resolve<IMvxViewDispatcher>().ChangePresentation(new MvxClosePresentationHint(viewModel));
		}
	}

	public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
	{
		/// <summary>Called once the view model is built: the bundle's values go to every public Init by parameter name, then InitFromBundle.</summary>
		public void Init(IMvxBundle parameters)
		{
			var bundle = parameters as MvxBundle ?? new MvxBundle(parameters == null ? null : parameters.Data);
			bundle.CallBundleMethods(this, "Init");
			InitFromBundle(bundle);
		}

		protected virtual void InitFromBundle(IMvxBundle parameters)
		{
		}

		public virtual void Start()
		{
		}
	}

	public interface IMvxViewModelLoader
	{
		IMvxViewModel LoadViewModel(MvxViewModelRequest request);
	}

	/// <summary>Builds a requested view model through IoC, hands it its parameters and starts it.</summary>
	public class MvxViewModelLoader : IMvxViewModelLoader
	{
		public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
		{
			var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
			viewModel.Init(request.ParameterValues);
			viewModel.Start();
			return viewModel;
		}
	}

	public class MvxPresentationHint
	{
	}

	public class MvxClosePresentationHint : MvxPresentationHint
	{
		public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
		{
			ViewModelToClose = viewModelToClose;
		}

		public IMvxViewModel ViewModelToClose { get; private set; }
	}

	public interface IMvxAppStart
	{
		void Start(object hint = null);
	}

	public interface IMvxApplication
	{
		void Initialize();
	}

	public abstract class MvxApplication : IMvxApplication
	{
		public virtual void Initialize()
		{
		}

		protected IEnumerable<Type> CreatableTypes()
		{
			return GetType().Assembly.CreatableTypes();
		}

		protected void RegisterAppStart(IMvxAppStart appStart)
		{
			Mvx.RegisterSingleton(appStart);
		}
	}

	public class MvxCommand : ICommand
	{
		private readonly Action _execute;
		private readonly Func<bool> _canExecute;

		public MvxCommand(Action execute, Func<bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		/// <summary>
		/// Nothing in this stub ever raises CanExecuteChanged, unlike MvvmCross, whose commands
		/// offer RaiseCanExecuteChanged, so a bound button's enabled state is only set when the
		/// command is first bound.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute();
		}

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
				_execute();
		}
	}

	public class MvxCommand<T> : ICommand
	{
		private readonly Action<T> _execute;
		private readonly Func<T, bool> _canExecute;

		public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute(parameter is T ? (T)parameter : default(T));
		}

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
				_execute(parameter is T ? (T)parameter : default(T));
		}
	}
}

namespace Cirrious.MvvmCross.Views
{
	using Cirrious.MvvmCross.ViewModels;

	public interface IMvxViewDispatcher
	{
		bool ShowViewModel(MvxViewModelRequest request);
		bool ChangePresentation(MvxPresentationHint hint);
	}

	public interface IMvxView
	{
		IMvxViewModel ViewModel { get; set; }
	}

	public static class MvxViewExtensionMethods
	{
		/// <summary>The view model of a view, also where a view hides ViewModel under a more specific type.</summary>
		public static IMvxViewModel ReflectionGetViewModel(this IMvxView view)
		{
			if (view == null)
				return null;
			var property = view.GetType().GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			return property != null ? property.GetValue(view) as IMvxViewModel : view.ViewModel;
		}
	}
}

namespace Cirrious.MvvmCross.Localization
{
	public interface IMvxTextProvider
	{
		string GetText(string namespaceKey, string typeKey, string name);
		string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);
	}

	public interface IMvxLanguageBinder { }
}
