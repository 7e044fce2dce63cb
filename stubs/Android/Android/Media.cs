// Stands in for the Android SDK's media, camera, GL, OS, Net, Provider and Database types (plain, harmless stand-ins).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Hardware;
using Android.Views;

namespace Android.Media
{
	public enum MediaError { Unknown = 1, ServerDied = 100 }
	public enum AudioSource { Default = 0, Mic = 1, Camcorder = 5 }
	public enum VideoSource { Default = 0, Camera = 1 }
	public enum CamcorderQuality { Low = 0, High = 1 }

	/// <summary>Plays nothing; prepares on the main thread.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		public bool IsPlaying { get; private set; }
		public bool IsReleased { get; private set; }
		public event EventHandler Prepared;
		public event EventHandler Completion;

		public void SetDataSource(string path) { }
		/// <summary>
		/// Prepared is posted even when no data source was set; the platform player throws
		/// IllegalStateException in that state.
		/// </summary>
		public void PrepareAsync() { ActivityHost.Post(() => { if (!IsReleased) Prepared?.Invoke(this, EventArgs.Empty); }); }
		/// <summary>
		/// Start and Pause only flip IsPlaying and check no state, whereas the platform player
		/// throws IllegalStateException before preparing or after release; nothing plays, so
		/// Completion is never raised.
		/// </summary>
		public void Start() { IsPlaying = true; }
		public void Pause() { IsPlaying = false; }
		public void Release() { IsPlaying = false; IsReleased = true; }
		public void SetVolume(float left, float right) { }

		public interface IOnErrorListener { bool OnError(MediaPlayer mp, MediaError what, int extra); }
		public interface IOnPreparedListener { void OnPrepared(MediaPlayer mp); }
	}

	public class CamcorderProfile : Java.Lang.Object
	{
		/// <summary>
		/// Both overloads ignore their arguments and return an empty profile, where the platform
		/// fills in the frame size, bit rates and codecs for that quality.
		/// </summary>
		public static CamcorderProfile Get(CamcorderQuality quality) { return new CamcorderProfile(); }
		public static CamcorderProfile Get(int cameraId, CamcorderQuality quality) { return new CamcorderProfile(); }
	}

	/// <summary>Records nothing: Start writes a small placeholder file at the output path.</summary>
	public class MediaRecorder : Java.Lang.Object
	{
		string _output;
		bool _prepared, _started;
		public void SetCamera(Camera c) { }
		public void SetAudioSource(AudioSource s) { }
		public void SetVideoSource(VideoSource s) { }
		public void SetProfile(CamcorderProfile p) { }
		public void SetOutputFile(string path) { _output = path; }
		public void Prepare()
		{
			if (_output == null) throw new Java.Lang.IllegalStateException("No output file");
			_prepared = true;
		}
		public void Start()
		{
			if (!_prepared) throw new Java.Lang.IllegalStateException("Not prepared");
			// A line of text with the current UTC time is written in place of video, so the output
			// file exists as soon as recording starts.
			File.WriteAllText(_output, "placeholder video recorded " + DateTime.UtcNow.ToString("o") + "\n");
			_started = true;
		}
		public void Stop()
		{
			if (!_started) throw new Java.Lang.RuntimeException("stop failed.");
			_started = false;
		}
		public void Reset() { _prepared = _started = false; _output = null; }
		public void Release() { Reset(); }
	}

	public class MediaMetadataRetriever : Java.Lang.Object
	{
		string _source;
		public void SetDataSource(string path)
		{
			// A missing file throws System.ArgumentException, which is not the
			// Java.Lang.IllegalArgumentException the platform raises, so catch clauses written for
			// the Java type will not match.
			if (!File.Exists(path)) throw new ArgumentException("No such file: " + path);
			_source = path;
		}
		/// <summary>A blank frame.</summary>
		public Bitmap GetFrameAtTime() { return _source == null ? null : Bitmap.CreateBitmap(640, 360, Bitmap.Config.Argb8888); }
		public void Release() { _source = null; }
	}
}

namespace Android.Media.Effect
{
	public class EffectContext : Java.Lang.Object
	{
		public static EffectContext CreateWithCurrentGlContext() { return new EffectContext(); }
		public EffectFactory Factory { get; } = new EffectFactory();
	}

	public class EffectFactory : Java.Lang.Object
	{
		public Effect CreateEffect(string effectName) { return new Effect(effectName); }
	}

	/// <summary>Applies nothing.</summary>
	public class Effect : Java.Lang.Object
	{
		public Effect(string name) { }
		public void SetParameter(string parameterKey, Java.Lang.Object value) { }
		public void Apply(int inputTexId, int width, int height, int outputTexId) { }
		public void Release() { }
	}
}

namespace Android.Media.Audiofx { public class AudioEffect : Java.Lang.Object { } }

namespace Android.Hardware
{
	public enum CameraFacing { Back = 0, Front = 1 }

	/// <summary>One back camera that previews nothing.</summary>
	public class Camera : Java.Lang.Object
	{
		public static int NumberOfCameras { get { return 1; } }
		public static Camera Open() { return new Camera(); }
		public static Camera Open(int cameraId)
		{
			if (cameraId < 0 || cameraId >= NumberOfCameras) throw new Java.Lang.RuntimeException("Fail to connect to camera service");
			return new Camera();
		}
		/// <summary>
		/// The id is not checked and every camera reports as facing back; on a device the facing
		/// comes from the camera with that id.
		/// </summary>
		public static void GetCameraInfo(int cameraId, CameraInfo info) { info.Facing = CameraFacing.Back; }
		public void Unlock() { }
		public void Lock() { }
		public void StartPreview() { }
		public void StopPreview() { }
		public void Release() { }
		public void SetPreviewDisplay(ISurfaceHolder holder) { }

		public class CameraInfo : Java.Lang.Object { public CameraFacing Facing; }
	}
}

namespace Android.Opengl
{
	public enum Rendermode { WhenDirty = 0, Continuously = 1 }

	/// <summary>No GL surface on this device: the renderer is kept but never called.</summary>
	public class GLSurfaceView : SurfaceView
	{
		public GLSurfaceView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
		public Rendermode RenderMode { get; set; }
		public void SetEGLContextClientVersion(int version) { }
		public void SetRenderer(IRenderer renderer) { }
		/// <summary>
		/// Does nothing, as does SetRenderer, so no frame is ever drawn; the platform runs a render
		/// thread that calls the renderer.
		/// </summary>
		public void RequestRender() { }

		public interface IRenderer
		{
			void OnDrawFrame(Javax.Microedition.Khronos.Opengles.IGL10 gl);
			void OnSurfaceChanged(Javax.Microedition.Khronos.Opengles.IGL10 gl, int width, int height);
			void OnSurfaceCreated(Javax.Microedition.Khronos.Opengles.IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config);
		}
	}

	public static class GLES20
	{
		public const int GlTexture2d = 0x0DE1;
		static int _next = 1;
		/// <summary>
		/// Ids come from a static counter starting at 1 and need no GL context, whereas the
		/// platform asks the current GL context for free names.
		/// </summary>
		public static void GlGenTextures(int n, int[] textures, int offset) { for (int i = 0; i < n; i++) textures[offset + i] = _next++; }
		public static void GlBindTexture(int target, int texture) { }
	}

	public static class GLUtils
	{
		public static void TexImage2D(int target, int level, Bitmap bitmap, int border) { }
	}
}

namespace Android.OS
{
	public enum BuildVersionCodes { Gingerbread = 9, Honeycomb = 11, IceCreamSandwich = 14, JellyBean = 16, Kitkat = 19, Lollipop = 21 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Fixed at Lollipop (21), so every version check passes up to that level whatever the
			/// host; a device reports its own level.
			/// </summary>
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.Lollipop; } }
		}
	}

	public interface IBinder { }
	public class Binder : Java.Lang.Object, IBinder { }

	public class Bundle : Java.Lang.Object { }

	/// <summary>External storage is DataDir/sdcard, always mounted.</summary>
	public static class Environment
	{
		public const string MediaMounted = "mounted";
		public static readonly string DirectoryMovies = "Movies";
		public static string ExternalStorageState { get { return MediaMounted; } }
		public static Java.IO.File ExternalStorageDirectory
		{
			// The folder is created on every read, which the platform does not do.
			get { var d = Path.Combine(ActivityHost.DataDir, "sdcard"); Directory.CreateDirectory(d); return new Java.IO.File(d); }
		}
		public static Java.IO.File GetExternalStoragePublicDirectory(string type) { return new Java.IO.File(ExternalStorageDirectory, type); }
	}
}

namespace Android.Net
{
	/// <summary>scheme://authority/path?query#fragment, kept as written.</summary>
	public class Uri : Java.Lang.Object
	{
		readonly string _s;
		Uri(string s) { _s = s; }
		/// <summary>
		/// A null string gives an empty Uri here, while the platform throws NullPointerException.
		/// </summary>
		public static Uri Parse(string uriString) { return new Uri(uriString ?? ""); }
		public static Uri FromFile(Java.IO.File file) { return new Uri("file://" + file.AbsolutePath); }

		public string Scheme { get { int i = _s.IndexOf(':'); return i > 0 && _s.Substring(0, i).All(c => char.IsLetterOrDigit(c) || c == '+' || c == '-' || c == '.') ? _s.Substring(0, i) : null; } }
		string Rest { get { var r = Scheme == null ? _s : _s.Substring(Scheme.Length + 1); int q = r.IndexOfAny(new[] { '?', '#' }); return q >= 0 ? r.Substring(0, q) : r; } }
		public string Authority { get { var r = Rest; if (!r.StartsWith("//")) return null; r = r.Substring(2); int i = r.IndexOf('/'); return i >= 0 ? r.Substring(0, i) : r; } }
		public string Path { get { var r = Rest; if (!r.StartsWith("//")) return Scheme == null || Scheme == "file" ? System.Uri.UnescapeDataString(r) : null; r = r.Substring(2); int i = r.IndexOf('/'); return i >= 0 ? System.Uri.UnescapeDataString(r.Substring(i)) : ""; } }
		public string LastPathSegment { get { var p = Path; return p == null ? null : p.Split('/').LastOrDefault(s => s.Length > 0); } }
		public override string ToString() { return _s; }
		public override bool Equals(object obj) { return obj is Uri u && u._s == _s; }
		public override int GetHashCode() { return _s.GetHashCode(); }
	}
}

namespace Android.Provider
{
	using Uri = Android.Net.Uri;

	public static class ContactsContract
	{
		public static class Contacts { public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/contacts"); }
		public static class PhoneLookup { public static class InterfaceConsts { public const string Id = "_id"; } }
		public static class CommonDataKinds
		{
			public static class Email
			{
				public static readonly Uri ContentUri = Uri.Parse("content://com.android.contacts/data/emails");
				public static class InterfaceConsts { public const string ContactId = "contact_id", Data = "data1"; }
			}
		}
	}

	public static class MediaStore
	{
		public static class Images { public static class Media { public static readonly Uri ExternalContentUri = Uri.Parse("content://media/external/images/media"); public static class InterfaceConsts { public const string Data = "_data"; } } }
		public static class Video { public static class Media { public static readonly Uri ExternalContentUri = Uri.Parse("content://media/external/video/media"); } }
		public static class Audio { public static class Media { public static readonly Uri ExternalContentUri = Uri.Parse("content://media/external/audio/media"); } }
	}

	public static class DocumentsContract
	{
		public static string GetDocumentId(Uri documentUri)
		{
			var segs = (documentUri.Path ?? "").Split('/');
			int i = Array.IndexOf(segs, "document");
			// Bad URIs throw System.ArgumentException rather than
			// Java.Lang.IllegalArgumentException.
			if (i < 0 || i + 1 >= segs.Length) throw new ArgumentException("Invalid URI: " + documentUri);
			return segs[i + 1];
		}
	}
}

namespace Android.Preferences { public class PreferenceManager : Java.Lang.Object { } }

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		bool MoveToFirst();
		bool MoveToNext();
		int GetColumnIndex(string columnName);
		int GetColumnIndexOrThrow(string columnName);
		string GetString(int columnIndex);
		void Close();
	}

	/// <summary>A cursor over rows held in memory.</summary>
	public class MatrixCursor : Java.Lang.Object, ICursor
	{
		readonly string[] _columns;
		readonly List<object[]> _rows = new List<object[]>();
		int _pos = -1;
		public MatrixCursor(string[] columnNames) { _columns = columnNames; }
		public void AddRow(object[] columnValues) { _rows.Add(columnValues); }
		public bool MoveToFirst() { _pos = 0; return _rows.Count > 0; }
		public bool MoveToNext() { if (_pos < _rows.Count) _pos++; return _pos < _rows.Count; }
		/// <summary>
		/// Matching here is case-sensitive, while Android's AbstractCursor compares column names
		/// ignoring case.
		/// </summary>
		public int GetColumnIndex(string columnName) { return Array.IndexOf(_columns, columnName); }
		public int GetColumnIndexOrThrow(string columnName)
		{
			int i = GetColumnIndex(columnName);
			if (i < 0) throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
			return i;
		}
		public string GetString(int columnIndex)
		{
			// Android throws CursorIndexOutOfBoundsException with this message, not
			// IllegalStateException.
			if (_pos < 0 || _pos >= _rows.Count) throw new Java.Lang.IllegalStateException("Index " + _pos + " requested, with a size of " + _rows.Count);
			var v = _rows[_pos][columnIndex];
			return v == null ? null : v.ToString();
		}
		/// <summary>
		/// Closing does nothing, so the cursor can still be read afterwards; a closed Android
		/// cursor rejects reads.
		/// </summary>
		public void Close() { }
	}
}
