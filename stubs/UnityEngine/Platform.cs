// Stand-in for the Unity engine (UnityEngine.dll): time, application, logging, preferences, resources and the
// device classes the game touches. No window, input device, GPU or Android runtime: those answer as an idle desktop player.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float s_Time, s_Delta, s_Real;
		public static float timeScale = 1f;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_Delta; } }
		public static float smoothDeltaTime { get { return s_Delta; } }
		public static float realtimeSinceStartup { get { return s_Real; } }

		internal static void Advance(float step)
		{
			s_Delta = step * timeScale;
			s_Time += s_Delta;
			s_Real += step;
		}

		internal static void Reset() { s_Time = s_Delta = s_Real = 0f; timeScale = 1f; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		internal static string m_LoadedLevelName = "";
		static string s_DataPath;

		// The setting GAME_PLATFORM (e.g. Android) picks the device the game runs on; WindowsPlayer when unset.
		public static RuntimePlatform platform
		{
			get { return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.WindowsPlayer; }
		}
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return m_LoadedLevelName; } }

		// the setting GAME_DATA_PATH, read each time (a test gives its run a folder of its own)
		public static string persistentDataPath
		{
			get
			{
				s_DataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "game-persistent");
				Directory.CreateDirectory(s_DataPath);
				return s_DataPath;
			}
		}

		// Loads an empty scene of that name at the end of the frame (the scenes are engine data the project does not have).
		public static void LoadLevel(string name) { Engine.LoadLevel(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true); }
		// Ends the app at the end of the frame (OnApplicationQuit to every object, the world destroyed; the Player stops).
		public static void Quit() { Engine.Quit(); }
		// No browser: the address is printed.
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { Console.WriteLine("Error: " + message); }
		public static void Break() { }
	}

	// Kept in memory for the life of the process.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { s_Values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetString(string key, string value) { s_Values[key] = value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void DeleteAll() { s_Values.Clear(); }
		public static void Save() { }
	}

	// Text assets come from 001_Assets/Resources (or GAME_RESOURCES_DIR), a sound file there is a blank clip; prefabs
	// and art the project does not have are blank placeholders, holding the scripts a shipped view (<path>.prefab) names.
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static string s_Root;
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", "" };

		internal static string Root
		{
			get
			{
				if (s_Root != null) return s_Root;
				s_Root = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); s_Root == null && d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "001_Assets", "Resources")))
							s_Root = Path.Combine(d.FullName, "001_Assets", "Resources");
				return s_Root ?? (s_Root = "");
			}
		}

		internal static void ClearCache() { s_Cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			if (s_Cache.TryGetValue(key, out Object cached) && cached) return cached;
			Object result = null;
			if (path != null && path.Contains("://")) return null;	// a URL names no resource (the caller downloads it)
			string file = FindFile(path);
			if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			else if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip)) && AudioFile(path))
				result = new AudioClip { name = Path.GetFileName(path) };
			else if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject))
			{
				// a view the project ships, <path>.prefab: the scripts the prefab's root holds (nothing more), one a line
				GameObject prefab = new GameObject(Path.GetFileName(path) ?? "", true) { m_Placeholder = true, m_Given = Ships(path) };
				if (prefab.m_Given)
					foreach (string line in File.ReadAllLines(Path.Combine(Root, path + ".prefab"))) if (line.Trim() != "") prefab.AddComponent(Engine.FindType(line.Trim()));
				result = prefab;
			}
			else if (typeof(Object).IsAssignableFrom(systemTypeInstance) && !typeof(Component).IsAssignableFrom(systemTypeInstance)
				&& systemTypeInstance != typeof(TextAsset) && !systemTypeInstance.IsAbstract)
			{
				result = (Object)Activator.CreateInstance(systemTypeInstance, true);
				result.name = Path.GetFileName(path);
			}
			if (result != null) s_Cache[key] = result;
			return result;
		}

		internal static bool Ships(string path) { return Root != "" && File.Exists(Path.Combine(Root, path + ".prefab")); }

		// a sound file (its samples are art the project does not have: the clip is blank)
		static bool AudioFile(string path)
		{
			return Root != "" && Array.Exists(new[] { ".ogg", ".wav", ".mp3" }, ext => File.Exists(Path.Combine(Root, path + ext)));
		}

		static string FindFile(string path)
		{
			if (Root == "") return null;
			foreach (string ext in s_TextExtensions)
			{
				string f = Path.Combine(Root, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string dir = Root == "" ? null : Path.Combine(Root, path);
			if (dir != null && Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir))
				{
					Object o = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), systemTypeInstance);
					if (o != null) list.Add(o);
				}
			return list.ToArray();
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindSceneObjects(type, true); }
		public static void UnloadAsset(Object assetToUnload) { }
		public static void UnloadUnusedAssets() { }
	}

	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum KeyCode { None = 0, Escape = 27, Q = 113 }

	// No keyboard: no key is ever down.
	public static class Input
	{
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
	}

	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		// The project's layer table is engine data it does not have: a name not seen before gets the next free user layer.
		public static int NameToLayer(string layerName)
		{
			int i = s_Names.IndexOf(layerName);
			if (i >= 0) return i;
			if (s_Names.Count >= 32 || string.IsNullOrEmpty(layerName)) return -1;
			s_Names.Add(layerName);
			return s_Names.Count - 1;
		}

		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Count ? s_Names[layer] : ""; }
	}

	// No physics world: rays hit nothing.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = default(RaycastHit); return false; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Collider collider { get; set; }
	}

	// No immediate-mode GUI is drawn: a button is never pressed.
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	// The Java bridge of an Android device: the engine has no Java side, so calls do nothing; a plugin's Java class is
	// a stand-in of its own that overrides them.
	public class AndroidJavaObject
	{
		public virtual void Call(string methodName, params object[] args) { }
		public virtual T GetStatic<T>(string fieldName) { return default(T); }
	}
}
