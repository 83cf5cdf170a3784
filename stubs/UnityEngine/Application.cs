// Stand-in for Unity's Application, Debug, SystemInfo, LayerMask and device calls (Android Java, clipboard, screenshots), which only log.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		Android = 11,
	}

	public enum SystemLanguage
	{
		English = 10,
		Korean = 23,
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Application
	{
		private static string s_sAssetsDir;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			// Fixed to Android here, while Unity reports the platform the player actually runs on.
			get { return RuntimePlatform.Android; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static string identifier
		{
			get { return "com.example.game"; }
		}

		public static string version
		{
			get { return "1.0"; }
		}

		public static int targetFrameRate { get; set; }

		public static string persistentDataPath
		{
			// Read from GAME_PERSISTENT_DIR or else a folder under the temp path, not Unity's
			// per-platform location, and created if missing.
			get { return Folder("GAME_PERSISTENT_DIR", Path.Combine(Path.GetTempPath(), "game-persistent")); }
		}

		public static string streamingAssetsPath
		{
			get { return Folder("GAME_STREAMING_DIR", Path.Combine(AssetsDir, "StreamingAssets")); }
		}

		public static string dataPath
		{
			get { return AssetsDir; }
		}

		// GAME_ASSETS_DIR, or the Assets folder above the current folder or the assembly's folder.
		internal static string AssetsDir
		{
			get
			{
				string fromEnvironment = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
				if (!string.IsNullOrEmpty(fromEnvironment))
					return Path.GetFullPath(fromEnvironment);
				if (s_sAssetsDir == null)
				{
					foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					{
						for (DirectoryInfo dir = new DirectoryInfo(start); dir != null && s_sAssetsDir == null; dir = dir.Parent)
						{
							if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
								s_sAssetsDir = Path.Combine(dir.FullName, "Assets");
						}
						if (s_sAssetsDir != null)
							break;
					}
					if (s_sAssetsDir == null)
						s_sAssetsDir = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
				}
				return s_sAssetsDir;
			}
		}

		private static string Folder(string _variable, string _default)
		{
			string path = Environment.GetEnvironmentVariable(_variable);
			path = Path.GetFullPath(string.IsNullOrEmpty(path) ? _default : path);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void OpenURL(string _url)
		{
			// Only logs the URL; Unity opens it in the browser or a matching app.
			Debug.Device("open url " + _url);
		}

		public static void Quit()
		{
			// Only logs; Unity would end the application.
			Debug.Device("quit");
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return "Stand-in Device"; }
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object _message)
		{
			Console.WriteLine(_message);
		}

		public static void Log(object _message, Object _context)
		{
			Console.WriteLine(_message);
		}

		public static void LogWarning(object _message)
		{
			Console.WriteLine("[warning] " + _message);
		}

		public static void LogWarning(object _message, Object _context)
		{
			Console.WriteLine("[warning] " + _message);
		}

		public static void LogError(object _message)
		{
			Console.WriteLine("[error] " + _message);
		}

		public static void LogError(object _message, Object _context)
		{
			Console.WriteLine("[error] " + _message);
		}

		/// <summary>
		/// Draws nothing; Unity shows the line in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration, bool _depthTest)
		{
		}

		public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration, bool _depthTest)
		{
		}

		// An exception thrown by a script called from the engine: logged, and the loop goes on.
		internal static void LogEngineException(Exception _exception)
		{
			Console.WriteLine("[error] " + _exception);
		}

		internal static void Device(string _what)
		{
			Console.WriteLine("[device] " + _what);
		}
	}

	public struct LayerMask
	{
		private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string _name)
		{
			return string.IsNullOrEmpty(_name) ? -1 : Array.IndexOf(s_Names, _name);
		}

		public static string LayerToName(int _layer)
		{
			return _layer >= 0 && _layer < s_Names.Length ? s_Names[_layer] : string.Empty;
		}
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string _filename)
		{
			// Only logs; no screenshot file is written, unlike Unity.
			Debug.Device("screen capture " + _filename);
		}
	}

	public class TextEditor
	{
		private static string	s_sClipboard	=	string.Empty;
		private bool			m_bSelected;

		public string text { get; set; } = string.Empty;

		public void OnFocus()
		{
			m_bSelected = true;
		}

		public void Copy()
		{
			if (!m_bSelected)
				return;
			s_sClipboard = text;
			Debug.Device("clipboard copy " + text);
		}

		public void Paste()
		{
			text = s_sClipboard;
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		private readonly string m_sName;

		internal AndroidJavaObject(string _name)
		{
			m_sName = _name;
		}

		public void Call(string _methodName, params object[] _args)
		{
			// Only logs the call; no Java method runs, unlike Unity.
			Debug.Device("android " + m_sName + "." + _methodName + "(" + string.Join(", ", _args.Select(_a => _a == null ? "null" : _a.ToString())) + ")");
		}

		// A Java object field gives a stand-in object whose calls are logged; other types give defaults.
		public T GetStatic<T>(string _fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(_fieldName);
			return default(T);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) : base(_className)
		{
		}
	}
}
