// Stand-in for MvvmCross 3 data binding (Cirrious.MvvmCross.Binding): binding contexts, "Target Source, Converter=X" descriptions, fluent binding sets.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Binders;
using Cirrious.MvvmCross.Binding.Droid.Views;

namespace Cirrious.MvvmCross.Binding
{
	/// <summary>One binding of a target property to a source path of the binding context's data context.</summary>
	public class MvxBindingDescription
	{
		public string TargetName { get; set; }
		public string SourcePath { get; set; }
		public string ConverterName { get; set; }
		public object ConverterParameter { get; set; }
		public object FallbackValue { get; set; }
		public bool HasFallback { get; set; }
	}
}

namespace Cirrious.MvvmCross.Binding.Attributes
{
	/// <summary>Marks a view property that bindings set but never read back.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class MvxSetToNullAfterBindingAttribute : Attribute { }
}

namespace Cirrious.MvvmCross.Binding.Binders
{
	/// <summary>Reads "Text Email; Visibility X, Converter=Visibility, ConverterParameter='p'".</summary>
	public static class MvxBindingDescriptionParser
	{
		public static IList<MvxBindingDescription> Parse(string text)
		{
			var list = new List<MvxBindingDescription>();
			foreach (var part in Split(text, ';'))
			{
				var items = Split(part, ',');
				if (items.Count == 0) continue;
				var head = items[0];
				int space = head.IndexOf(' ');
				var d = new MvxBindingDescription
				{
					TargetName = space < 0 ? head : head.Substring(0, space),
					SourcePath = space < 0 ? "" : head.Substring(space + 1).Trim()
				};
				if (d.SourcePath == ".") d.SourcePath = "";
				foreach (var kv in items.Skip(1))
				{
					int eq = kv.IndexOf('=');
					if (eq < 0) continue;
					var key = kv.Substring(0, eq).Trim();
					var value = Unquote(kv.Substring(eq + 1).Trim());
					// Only Converter and ConverterParameter are read in this stub; any other key,
					// such as Mode, FallbackValue or CommandParameter, is skipped. MvvmCross
					// honours those keys.
					switch (key)
					{
						case "Converter": d.ConverterName = value; break;
						case "ConverterParameter": d.ConverterParameter = value; break;
					}
				}
				list.Add(d);
			}
			return list;
		}

		static string Unquote(string s) { return s.Length >= 2 && (s[0] == '\'' || s[0] == '"') && s[s.Length - 1] == s[0] ? s.Substring(1, s.Length - 2) : s; }

		static List<string> Split(string s, char sep)
		{
			var parts = new List<string>();
			int start = 0;
			char quote = '\0';
			for (int i = 0; i <= s.Length; i++)
			{
				if (i < s.Length && (s[i] == '\'' || s[i] == '"')) quote = quote == '\0' ? s[i] : quote == s[i] ? '\0' : quote;
				if (i == s.Length || (s[i] == sep && quote == '\0'))
				{
					var p = s.Substring(start, i - start).Trim();
					if (p.Length > 0) parts.Add(p);
					start = i + 1;
				}
			}
			return parts;
		}
	}

	/// <summary>Watches a dotted property path from a root object, re-subscribing when a step changes.</summary>
	public class MvxPathObserver : IDisposable
	{
		readonly string[] _parts;
		readonly Action _changed;
		readonly List<Action> _unsubscribe = new List<Action>();
		object _root;

		public MvxPathObserver(string path, Action changed)
		{
			// A path is split on dots only, and later lookups skip indexed properties, so
			// "Items[0]" never resolves in this stub. MvvmCross supports indexer steps in source
			// paths.
			_parts = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.');
			_changed = changed;
		}

		public void SetRoot(object root) { _root = root; Subscribe(); }

		void Subscribe()
		{
			Unsubscribe();
			var current = _root;
			for (int i = 0; i < _parts.Length && current != null; i++)
			{
				var npc = current as INotifyPropertyChanged;
				var name = _parts[i];
				if (npc != null)
				{
					PropertyChangedEventHandler h = (s, e) =>
					{
						if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) { Subscribe(); _changed(); }
					};
					npc.PropertyChanged += h;
					_unsubscribe.Add(() => npc.PropertyChanged -= h);
				}
				var p = Property(current.GetType(), name);
				current = p == null ? null : Read(p, current);
			}
		}

		/// <summary>A getter that throws (a view model read before it has loaded) reads as no value, as in MvvmCross.</summary>
		static object Read(PropertyInfo p, object source)
		{
			try { return p.GetValue(source); }
			catch (TargetInvocationException) { return null; }
		}

		void Unsubscribe() { foreach (var u in _unsubscribe) u(); _unsubscribe.Clear(); }
		public void Dispose() { Unsubscribe(); }

		internal static PropertyInfo Property(Type type, string name)
		{
			return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name == name && p.GetIndexParameters().Length == 0)
				.OrderBy(p => Depth(type, p.DeclaringType)).FirstOrDefault();
		}

		static int Depth(Type type, Type declaring) { int d = 0; for (var t = type; t != null && t != declaring; t = t.BaseType) d++; return d; }

		/// <summary>False when a step of the path is null or missing.</summary>
		public bool TryGetValue(out object value)
		{
			value = _root;
			foreach (var name in _parts)
			{
				if (value == null) return false;
				var p = Property(value.GetType(), name);
				if (p == null || !p.CanRead) { value = null; return false; }
				value = Read(p, value);
			}
			return _parts.Length > 0 || _root != null;
		}

		public bool TrySetValue(object value)
		{
			if (_parts.Length == 0) return false;
			object parent = _root;
			foreach (var name in _parts.Take(_parts.Length - 1))
			{
				if (parent == null) return false;
				var p = Property(parent.GetType(), name);
				parent = p == null ? null : p.GetValue(parent);
			}
			if (parent == null) return false;
			var leaf = Property(parent.GetType(), _parts[_parts.Length - 1]);
			if (leaf == null || !leaf.CanWrite || leaf.SetMethod == null || !leaf.SetMethod.IsPublic) return false;
			leaf.SetValue(parent, MvxBinding.ChangeType(value, leaf.PropertyType));
			return true;
		}
	}

	/// <summary>A settable property of a target (view or any object), with its change event for two-way bindings.</summary>
	public class MvxTargetBinding : IDisposable
	{
		protected readonly object Target;
		public Type TargetType { get; protected set; }
		public event Action<object> ValueChanged;
		public bool CanNotify { get; protected set; }
		readonly PropertyInfo _property;
		readonly Action _unsubscribe;

		protected MvxTargetBinding(object target, Type type) { Target = target; TargetType = type; }

		public MvxTargetBinding(object target, PropertyInfo property) : this(target, property.PropertyType)
		{
			_property = property;
			var ev = target.GetType().GetEvent(property.Name + "Changed") ?? (property.Name == "Text" ? target.GetType().GetEvent("TextChanged") : property.Name == "Checked" ? target.GetType().GetEvent("CheckedChange") : null);
			if (ev == null || !(target is EditText || target is CompoundButton || property.Name != "Text" && property.Name != "Checked")) return;
			var handler = Delegate.CreateDelegate(ev.EventHandlerType, this, typeof(MvxTargetBinding).GetMethod(nameof(OnTargetEvent), BindingFlags.NonPublic | BindingFlags.Instance));
			ev.AddEventHandler(target, handler);
			_unsubscribe = () => ev.RemoveEventHandler(target, handler);
			CanNotify = true;
		}

		void OnTargetEvent(object sender, EventArgs e) { FireValueChanged(_property.GetValue(Target)); }
		protected void FireValueChanged(object value) { ValueChanged?.Invoke(value); }
		public virtual void SetValue(object value) { _property.SetValue(Target, value); }
		public virtual void Dispose() { _unsubscribe?.Invoke(); }

		/// <summary>The target of a name on an object: Click on a view runs a command; other names are properties.</summary>
		public static MvxTargetBinding Create(object target, string name)
		{
			if (name == "Click" && target is View) return new MvxClickTargetBinding((View)target);
			if ((name == "Visible" || name == "Hidden") && target is View) return new MvxVisibleTargetBinding((View)target, name == "Hidden");
			var p = MvxPathObserver.Property(target.GetType(), name);
			if (p == null || !p.CanWrite)
			{
				MvxTrace.Trace(MvxTraceLevel.Warning, "No binding target {0} on {1}", name, target.GetType().Name);
				return null;
			}
			return new MvxTargetBinding(target, p);
		}
	}

	/// <summary>A view's click runs the command; the view is enabled while the command can execute.</summary>
	public class MvxClickTargetBinding : MvxTargetBinding
	{
		readonly View _view;
		ICommand _command;

		public MvxClickTargetBinding(View view) : base(view, typeof(ICommand)) { _view = view; view.Click += OnClick; }

		void OnClick(object sender, EventArgs e)
		{
			if (_command != null && _command.CanExecute(null)) _command.Execute(null);
		}

		void OnCanExecuteChanged(object sender, EventArgs e) { ActivityHost.RunOnUiThread(() => _view.Enabled = _command == null || _command.CanExecute(null)); }

		public override void SetValue(object value)
		{
			if (_command != null) _command.CanExecuteChanged -= OnCanExecuteChanged;
			_command = value as ICommand;
			if (_command != null) _command.CanExecuteChanged += OnCanExecuteChanged;
			_view.Enabled = _command == null || _command.CanExecute(null);
		}

		public override void Dispose() { _view.Click -= OnClick; SetValue(null); }
	}

	/// <summary>A view shown (Visible) or gone (Hidden) by a bool.</summary>
	public class MvxVisibleTargetBinding : MvxTargetBinding
	{
		readonly bool _hidden;
		public MvxVisibleTargetBinding(View view, bool hidden) : base(view, typeof(bool)) { _hidden = hidden; }
		public override void SetValue(object value) { ((View)Target).Visibility = (value is bool b && b) != _hidden ? ViewStates.Visible : ViewStates.Gone; }
	}

	/// <summary>Keeps a target property in step with a source path (and the source with the target, two-way).</summary>
	public class MvxBinding : IDisposable
	{
		readonly MvxBindingDescription _d;
		readonly MvxTargetBinding _target;
		readonly MvxPathObserver _source;
		readonly IMvxValueConverter _converter;
		readonly BindingContext.IMvxBindingContext _context;
		bool _updating;

		public MvxBinding(BindingContext.IMvxBindingContext context, object target, MvxBindingDescription d)
		{
			_d = d;
			_context = context;
			_target = MvxTargetBinding.Create(target, d.TargetName);
			if (d.ConverterName != null)
			{
				IMvxValueConverterLookup lookup;
				if (Mvx.TryResolve(out lookup)) _converter = lookup.Find(d.ConverterName);
				if (_converter == null) MvxTrace.Trace(MvxTraceLevel.Warning, "Converter {0} not found", d.ConverterName);
			}
			if (_target == null) return;
			_source = new MvxPathObserver(d.SourcePath, () => ActivityHost.RunOnUiThread(UpdateTarget));
			// The binding becomes two-way whenever the target exposes a change event. There is no
			// binding mode to choose, unlike MvvmCross, where each binding has a mode and a
			// default mode per target.
			if (_target.CanNotify) _target.ValueChanged += UpdateSource;
			context.DataContextChanged += OnDataContextChanged;
			OnDataContextChanged(null, null);
		}

		void OnDataContextChanged(object sender, EventArgs e)
		{
			_source.SetRoot(_context.DataContext);
			UpdateTarget();
		}

		void UpdateTarget()
		{
			object value;
			bool found = _source.TryGetValue(out value);
			if (!found && _d.HasFallback) value = _d.FallbackValue;
			else if (_converter != null)
			{
				try { value = _converter.Convert(value, _target.TargetType, _d.ConverterParameter, CultureInfo.CurrentUICulture); }
				catch (Exception ex) { MvxTrace.Trace(MvxTraceLevel.Error, "Convert failed for {0}: {1}", _d.SourcePath, ex.Message); value = _d.FallbackValue; }
			}
			_updating = true;
			try { _target.SetValue(ChangeType(value, _target.TargetType)); }
			finally { _updating = false; }
		}

		void UpdateSource(object value)
		{
			if (_updating) return;
			if (_converter != null)
			{
				try { value = _converter.ConvertBack(value, typeof(object), _d.ConverterParameter, CultureInfo.CurrentUICulture); }
				catch (NotImplementedException) { return; }
			}
			_source.TrySetValue(value);
		}

		public void Dispose()
		{
			_context.DataContextChanged -= OnDataContextChanged;
			if (_source != null) _source.Dispose();
			if (_target != null) _target.Dispose();
		}

		/// <summary>Makes a value fit a property type (text, numbers, enums, bool to ViewStates).</summary>
		public static object ChangeType(object value, Type type)
		{
			var t = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			if (t == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
			if (t == typeof(ViewStates) && value is bool) return (bool)value ? ViewStates.Visible : ViewStates.Gone;
			if (t.IsEnum) return value is string ? Enum.Parse(t, (string)value, true) : Enum.ToObject(t, value);
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
				try { return Convert.ChangeType(value, t, CultureInfo.InvariantCulture); } catch (FormatException) { return Activator.CreateInstance(t); }
			return value;
		}
	}
}

namespace Cirrious.MvvmCross.Binding.BindingContext
{
	public interface IMvxBindingContext
	{
		object DataContext { get; set; }
		event EventHandler DataContextChanged;
		void RegisterBinding(object target, IDisposable binding);
		void ClearAllBindings();
	}

	public interface IMvxBindingContextOwner
	{
		IMvxBindingContext BindingContext { get; set; }
	}

	public class MvxBindingContext : IMvxBindingContext
	{
		object _dataContext;
		readonly List<KeyValuePair<object, IDisposable>> _bindings = new List<KeyValuePair<object, IDisposable>>();

		public MvxBindingContext(object dataContext = null) { _dataContext = dataContext; }

		public object DataContext
		{
			get { return _dataContext; }
			set { if (ReferenceEquals(_dataContext, value)) return; _dataContext = value; DataContextChanged?.Invoke(this, EventArgs.Empty); }
		}
		public event EventHandler DataContextChanged;

		public void RegisterBinding(object target, IDisposable binding) { _bindings.Add(new KeyValuePair<object, IDisposable>(target, binding)); }

		/// <summary>Drops the bindings whose target matches (e.g. views of a replaced layout).</summary>
		public void ClearBindings(Func<object, bool> whichTargets)
		{
			foreach (var b in _bindings.Where(b => whichTargets(b.Key)).ToList()) { b.Value.Dispose(); _bindings.Remove(b); }
		}
		public void ClearAllBindings() { ClearBindings(t => true); }
	}

	public static class MvxBindingContextOwnerExtensions
	{
		public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target) where TTarget : class, IMvxBindingContextOwner
		{
			return new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);
		}

		/// <summary>Binds one target from a description text ("Text Name; Click Go").</summary>
		public static void Bind(this IMvxBindingContext context, object target, string descriptions)
		{
			foreach (var d in MvxBindingDescriptionParser.Parse(descriptions)) context.RegisterBinding(target, new MvxBinding(context, target, d));
		}
	}

	public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
	{
		readonly TOwningTarget _owner;
		readonly List<Action<IMvxBindingContext>> _pending = new List<Action<IMvxBindingContext>>();

		public MvxFluentBindingDescriptionSet(TOwningTarget owner) { _owner = owner; }

		public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
		{
			var d = new MvxFluentBindingDescription<TChildTarget, TSource>();
			_pending.Add(c => c.RegisterBinding(childTarget, new MvxBinding(c, childTarget, d.Description)));
			return d;
		}

		public void Apply()
		{
			foreach (var p in _pending) p(_owner.BindingContext);
			_pending.Clear();
		}
	}

	public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
	{
		/// <summary>
		/// Every fluent binding targets Text until For is called in this stub. MvvmCross picks a
		/// default target property per view type instead, for example Click for a Button.
		/// </summary>
		internal readonly MvxBindingDescription Description = new MvxBindingDescription { TargetName = "Text", SourcePath = "" };

		public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty) { Description.TargetName = Path(targetProperty.Body); return this; }
		public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) { Description.SourcePath = Path(sourceProperty.Body); return this; }
		public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath) { Description.SourcePath = sourcePath; return this; }
		/// <summary>
		/// A fallback is the only extra a fluent binding takes here. There is no WithConversion or
		/// mode call as MvvmCross offers, so converters reach a binding only through description
		/// text.
		/// </summary>
		public MvxFluentBindingDescription<TTarget, TSource> WithFallback(object fallback) { Description.FallbackValue = fallback; Description.HasFallback = true; return this; }

		static string Path(Expression e)
		{
			var names = new List<string>();
			while (e is UnaryExpression u) e = u.Operand;
			while (e is MemberExpression m) { names.Insert(0, m.Member.Name); e = m.Expression; }
			if (!(e is ParameterExpression)) throw new ArgumentException("Expected a property path like x => x.A.B");
			return string.Join(".", names);
		}
	}
}
