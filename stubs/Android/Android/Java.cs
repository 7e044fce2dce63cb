// Stands in for the Java binding types of the Android SDK (Java.Lang, Java.IO, Java.Interop, Javax.Microedition.Khronos).
using System;
using System.IO;
using System.Linq;

namespace Java.Lang
{
	public interface ICharSequence { }

	/// <summary>Base of every bound type; also wraps a plain value (the implicit conversions).</summary>
	public class Object : IDisposable
	{
		object _value;
		public Object() { }
		public void Dispose() { Dispose(true); }
		protected virtual void Dispose(bool disposing) { }
		public override string ToString() { return _value != null ? _value.ToString() : base.ToString(); }
		public override bool Equals(object obj) { return _value != null ? obj is Object o && Equals(_value, o._value) : base.Equals(obj); }
		public override int GetHashCode() { return _value != null ? _value.GetHashCode() : base.GetHashCode(); }
		public static Object Wrap(object value) { return value as Object ?? (value == null ? null : new Object { _value = value }); }
		/// <summary>
		/// Xamarin.Android converts these to Java.Lang.Integer, Long, Float, Double and Boolean;
		/// here each becomes a plain Object that prints, compares and hashes as the wrapped value.
		/// </summary>
		public static implicit operator Object(int value) { return Wrap(value); }
		public static implicit operator Object(long value) { return Wrap(value); }
		public static implicit operator Object(float value) { return Wrap(value); }
		public static implicit operator Object(double value) { return Wrap(value); }
		public static implicit operator Object(bool value) { return Wrap(value); }
		public static implicit operator Object(string value) { return value == null ? null : new String(value); }
	}

	public class String : Object, ICharSequence
	{
		readonly string _s;
		public String(string s) { _s = s; }
		public override string ToString() { return _s; }
		public override bool Equals(object obj) { return obj is String o && o._s == _s; }
		public override int GetHashCode() { return _s == null ? 0 : _s.GetHashCode(); }
	}

	/// <summary>
	/// The value is dropped, so ToString, Equals and GetHashCode fall back to the base Object,
	/// while the real classes keep and report it.
	/// </summary>
	public class Long : Object { public Long(long value) { } }
	public class Double : Object { public Double(double value) { } }

	public class Exception : System.Exception
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception inner) : base(message, inner) { }
	}

	public class RuntimeException : Exception { public RuntimeException(string message) : base(message) { } }
	public class IllegalStateException : RuntimeException { public IllegalStateException(string message) : base(message) { } }
}

namespace Java.IO
{
	public class IOException : Java.Lang.Exception { public IOException(string message) : base(message) { } }

	/// <summary>A path on the real file system.</summary>
	public class File : Java.Lang.Object
	{
		public File(string path) { Path = path; }
		public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }
		public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }
		public string Path { get; }
		/// <summary>
		/// GetFullPath also resolves "." and ".." segments, which Java's getAbsolutePath leaves in
		/// place.
		/// </summary>
		public string AbsolutePath { get { return System.IO.Path.GetFullPath(Path); } }
		public bool Exists() { return System.IO.File.Exists(Path) || Directory.Exists(Path); }
		public bool Mkdirs() { if (Exists()) return false; Directory.CreateDirectory(Path); return true; }
		public bool Delete()
		{
			if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
			if (Directory.Exists(Path) && !Directory.EnumerateFileSystemEntries(Path).Any()) { Directory.Delete(Path); return true; }
			return false;
		}
		public File[] ListFiles()
		{
			return Directory.Exists(Path) ? Directory.EnumerateFileSystemEntries(Path).OrderBy(p => p).Select(p => new File(p)).ToArray() : null;
		}
		public override string ToString() { return Path; }
	}

	/// <summary>An open file, named by its path.</summary>
	public class FileDescriptor : Java.Lang.Object
	{
		public FileDescriptor(string path) { FilePath = path; }
		public string FilePath { get; }
	}
}

namespace Java.Interop
{
	/// <summary>Exports a method to Java under a name (android:onClick handlers are found by it).</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}

namespace Java.Net
{
	/// <summary>
	/// Empty here, while the real class offers static Encode methods.
	/// </summary>
	public class URLEncoder { }
}

namespace Javax.Microedition.Khronos.Opengles
{
	public interface IGL10 { }
}

namespace Javax.Microedition.Khronos.Egl
{
	public class EGLConfig : Java.Lang.Object { }
}

namespace Java.IO
{
	public class FileNotFoundException : IOException { public FileNotFoundException(string message) : base(message) { } }
}

namespace Java.Lang
{
	public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
}
