// Stand-in for the Unity 4 engine's device and service classes (Time, Screen, Input, Application, Debug,
// PlayerPrefs, Resources, WWW, AndroidJavaClass, GUIUtility) and the enums the scripts use. The device's
// values (screen, touch, platform) are set by the host; scripts only read them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Time moves only when the host advances it, prefs are kept as typed strings in a JSON file,
	/// and Java classes are looked up as C# classes by reflection. RuntimePlatform defines only
	/// Android here, where Unity's defines many platforms.
	/// </summary>
	public enum RuntimePlatform { Android }

	public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight }

	public enum CameraClearFlags { SolidColor }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum TextAlignment { Left, Center, Right }

	public enum FontStyle { Normal, Bold }

	public static class Time
	{
		public static float deltaTime { get; private set; }

		public static float time { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		internal static void Advance(float seconds)
		{
			deltaTime = seconds;
			time += seconds;
			// realtimeSinceStartup moves only with the host's steps here, unlike Unity, where it
			// follows the real clock whatever the frames do.
			realtimeSinceStartup += seconds;
		}

		internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0; }
	}

	/// <summary>The device's screen: the host sets it.</summary>
	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 480;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool autorotateToLandscapeLeft;
		public static bool autorotateToLandscapeRight;

		/// <summary>The autorotation switches start from the build's settings at each start.</summary>
		internal static void Reset() { autorotateToLandscapeLeft = autorotateToLandscapeRight = false; }
	}

	/// <summary>The device's touch, as a mouse: the host sets it.</summary>
	public static class Input
	{
		static readonly bool[] buttons = new bool[3];

		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;

		public static bool GetMouseButton(int button) { return buttons[button]; }

		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }

		internal static void Reset() { Array.Clear(buttons, 0, buttons.Length); }
	}

	public static class GUIUtility
	{
		public static int hotControl;
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;

		/// <summary>Where PlayerPrefs and the services' stand-ins keep their files.</summary>
		public static string persistentDataPath = Environment.GetEnvironmentVariable("TUNNEL_DATA")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tunnel");

		/// <summary>
		/// Only prints the address, unlike Unity, which opens it in the device's browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Print("open url: " + url); }
	}

	public static class Debug
	{
		/// <summary>This stand-in plays a release build.</summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Engine.Print("log: " + message); }

		public static void LogWarning(object message) { Engine.Print("warning: " + message); }

		public static void LogError(object message) { Engine.Print("error: " + message); }
	}

	/// <summary>Kept in playerprefs.json under Application.persistentDataPath; Save writes the file.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		internal static void Reload() { prefs = null; }

		static string Get(string key, string type)
		{
			string value;
			return Prefs.TryGetValue(key, out value) && value.StartsWith(type + ":") ? value.Substring(type.Length + 1) : null;
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue)
		{
			string value = Get(key, "int");
			return value != null ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string value = Get(key, "float");
			return value != null ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }

		public static void SetInt(string key, int value) { Prefs[key] = "int:" + value.ToString(CultureInfo.InvariantCulture); }

		public static void SetFloat(string key, float value) { Prefs[key] = "float:" + value.ToString("R", CultureInfo.InvariantCulture); }

		public static void SetString(string key, string value) { Prefs[key] = "string:" + value; }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
			Save();
		}
	}

	/// <summary>The host stands in for the asset database and registers what Load returns.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static void Register(string path, Object asset) { assets[path] = asset; }

		public static Object Load(string path)
		{
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset : null;
		}
	}

	/// <summary>A real HTTP GET.</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly Task task;

		public WWW(string url)
		{
			task = Fetch(url);
		}

		async Task Fetch(string url)
		{
			try
			{
				HttpResponseMessage response = await client.GetAsync(url);
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
				{
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public string text { get; private set; }

		public string error { get; private set; }

		internal bool WaitUntilDone()
		{
			task.Wait();
			return true;
		}
	}

	public class AndroidJavaObject
	{
		/// <summary>
		/// Ignores its arguments and creates nothing, unlike Unity, which builds a Java object from
		/// them.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { }
	}

	/// <summary>Reaches the Java class's stand-in: the C# class in stubs/Plugins whose full name is the Java name.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly Type type;

		public AndroidJavaClass(string className) : base(className)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = type ?? assembly.GetType(className);
			}
			if (type == null)
			{
				throw new Exception("java.lang.ClassNotFoundException: " + className);
			}
		}

		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }

		public T GetStatic<T>(string fieldName)
		{
			FieldInfo field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			return (T)(field != null ? field.GetValue(null) : type.GetProperty(fieldName).GetValue(null));
		}

		object Invoke(string methodName, object[] args)
		{
			args = args ?? new object[] { null };
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				// Takes the first public static method with this name and argument count, whatever
				// the argument types. Unity's bridge picks the Java method whose signature matches
				// those types.
				if (m.Name == methodName && m.GetParameters().Length == args.Length)
				{
					return m.Invoke(null, args);
				}
			}
			throw new Exception("java.lang.NoSuchMethodError: " + methodName);
		}
	}
}
