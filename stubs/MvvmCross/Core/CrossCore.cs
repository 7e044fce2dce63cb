// Stand-in for MvvmCross 3 CrossCore (Cirrious.CrossCore): IoC with constructor injection, trace, converters, plugins.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Cirrious.CrossCore
{
	public static class Mvx
	{
		private static readonly ConcurrentDictionary<Type, Func<object>> Registry = new ConcurrentDictionary<Type, Func<object>>();

		/// <summary>Forgets every registration (a new app start).</summary>
		public static void Reset()
		{
			Registry.Clear();
		}

		public static bool CanResolve<T>() where T : class
		{
			return CanResolve(typeof(T));
		}

		public static bool CanResolve(Type type)
		{
			return Registry.ContainsKey(type);
		}

		public static T Resolve<T>() where T : class
		{
			return (T)Resolve(typeof(T));
		}

		/// <summary>
		/// An unregistered type throws InvalidOperationException in this stub, where MvvmCross
		/// throws its own MvxIoCResolveException with the same "Failed to resolve type" message.
		/// </summary>
		public static object Resolve(Type type)
		{
			Func<object> factory;
			if (Registry.TryGetValue(type, out factory))
				return factory();
			throw new InvalidOperationException("Failed to resolve type " + type.FullName);
		}

		public static bool TryResolve<T>(out T service) where T : class
		{
			Func<object> factory;
			service = Registry.TryGetValue(typeof(T), out factory) ? (T)factory() : null;
			return service != null;
		}

		public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
		{
			Registry[typeof(TInterface)] = () => instance;
		}

		// One lazily built instance may stand behind several interfaces.
		internal static void RegisterLazy(Type service, Lazy<object> lazy)
		{
			Registry[service] = () => lazy.Value;
		}

		public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
		{
			RegisterType(typeof(TInterface), typeof(TType));
		}

		public static void RegisterType(Type service, Type implementation)
		{
			Registry[service] = () => IocConstruct(implementation);
		}

		public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
		{
			LazyConstructAndRegisterSingleton(typeof(TInterface), typeof(TType));
		}

		public static void LazyConstructAndRegisterSingleton(Type service, Type implementation)
		{
			var lazy = new Lazy<object>(() => IocConstruct(implementation));
			Registry[service] = () => lazy.Value;
		}

		public static T IocConstruct<T>()
		{
			return (T)IocConstruct(typeof(T));
		}

		/// <summary>Builds the type through its public constructor with the most parameters that can all be resolved.</summary>
		public static object IocConstruct(Type type)
		{
			foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
			{
				var parameters = ctor.GetParameters();
				if (parameters.All(p => Registry.ContainsKey(p.ParameterType) || p.HasDefaultValue))
					return ctor.Invoke(parameters.Select(p => Registry.ContainsKey(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray());
			}
			throw new InvalidOperationException("Failed to construct " + type.FullName + ": a constructor parameter cannot be resolved");
		}
	}
}

namespace Cirrious.CrossCore.IoC
{
	public static class MvxTypeExtensions
	{
		public class ServiceTypeAndImplementationTypePair
		{
			public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
			{
				ServiceTypes = serviceTypes;
				ImplementationType = implementationType;
			}

			public List<Type> ServiceTypes { get; private set; }
			public Type ImplementationType { get; private set; }
		}

		public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
		{
			return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any());
		}

		public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
		{
			return types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));
		}

		public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
		{
			return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
		}

		public static void RegisterAsDynamic(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
		{
			foreach (var pair in pairs)
				foreach (var service in pair.ServiceTypes)
					Mvx.RegisterType(service, pair.ImplementationType);
		}

		public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
		{
			foreach (var pair in pairs)
			{
				var implementation = pair.ImplementationType;
				var lazy = new Lazy<object>(() => Mvx.IocConstruct(implementation));
				foreach (var service in pair.ServiceTypes)
					Mvx.RegisterLazy(service, lazy);
			}
		}
	}
}

namespace Cirrious.CrossCore.Platform
{
	public enum MvxTraceLevel
	{
		Diagnostic,
		Warning,
		Error
	}

	public interface IMvxTrace
	{
		void Trace(MvxTraceLevel level, string tag, string message);
		void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
	}

	public static class MvxTrace
	{
		public static void Trace(MvxTraceLevel level, string message, params object[] args)
		{
			IMvxTrace trace;
			if (Mvx.TryResolve(out trace))
				trace.Trace(level, "mvx", message, args);
		}
	}
}

namespace Cirrious.CrossCore.Converters
{
	public interface IMvxValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public abstract class MvxValueConverter : IMvxValueConverter
	{
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Convert(value is TFrom ? (TFrom)value : default(TFrom), targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ConvertBack(value is TTo ? (TTo)value : default(TTo), targetType, parameter, culture);
		}

		protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public interface IMvxValueConverterLookup
	{
		IMvxValueConverter Find(string name);
	}

	public interface IMvxValueConverterRegistry
	{
		void AddOrOverwrite(string name, IMvxValueConverter converter);
	}

	/// <summary>Converters by name: "XValueConverter" and "XConverter" classes are found as "X".</summary>
	public class MvxValueConverterRegistry : IMvxValueConverterRegistry, IMvxValueConverterLookup
	{
		private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

		public void AddOrOverwrite(string name, IMvxValueConverter converter)
		{
			_converters[name] = converter;
		}

		public IMvxValueConverter Find(string name)
		{
			IMvxValueConverter converter;
			return _converters.TryGetValue(name, out converter) ? converter : null;
		}

		public void Fill(IEnumerable<Assembly> assemblies)
		{
			foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
			{
				if (type.IsAbstract || !typeof(IMvxValueConverter).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
					continue;
				var name = type.Name;
				foreach (var suffix in new[] { "ValueConverter", "Converter" })
					if (name.EndsWith(suffix, StringComparison.Ordinal) && name.Length > suffix.Length)
					{
						name = name.Substring(0, name.Length - suffix.Length);
						break;
					}
				AddOrOverwrite(name, (IMvxValueConverter)Activator.CreateInstance(type));
			}
		}
	}
}

namespace Cirrious.CrossCore.Plugins
{
	public interface IMvxPluginLoader
	{
		void EnsureLoaded();
	}

	public interface IMvxBootstrapAction
	{
		void Run();
	}

	/// <summary>Loads the plugin whose loader is TLoader (found through its static Instance, or built).</summary>
	public class MvxPluginBootstrapAction<TLoader> : IMvxBootstrapAction where TLoader : IMvxPluginLoader
	{
		/// <summary>
		/// This stub calls EnsureLoaded itself, on the loader's public static Instance field or
		/// else on a new loader, where MvvmCross hands the loader type to its plugin manager and
		/// lets the manager load the plugin.
		/// </summary>
		public virtual void Run()
		{
			var instance = typeof(TLoader).GetField("Instance", BindingFlags.Public | BindingFlags.Static);
			var loader = instance != null ? (IMvxPluginLoader)instance.GetValue(null) : (IMvxPluginLoader)Activator.CreateInstance(typeof(TLoader));
			loader.EnsureLoaded();
		}
	}
}

namespace Cirrious.CrossCore.Core
{
	public interface IMvxMainThreadDispatcher
	{
		bool RequestMainThreadAction(Action action);
	}
}

namespace Cirrious.CrossCore.Exceptions
{
	/// <summary>
	/// Only a parameterless constructor exists in this stub, while the MvvmCross class also has
	/// constructors taking a message, a format with arguments, or an inner exception.
	/// </summary>
	public class MvxException : Exception { }
}
