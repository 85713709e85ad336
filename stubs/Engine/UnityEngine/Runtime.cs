// Stand-in for UnityEngine's runtime services (Time, Debug, PlayerPrefs, Application, Screen, SystemInfo, Input, Resources), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime, timeScale = 1f;
		public static int frameCount;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message)
		{
			EngineHost.Errors.Add(message + "");
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory and are cleared by EngineHost.Reset, whereas Unity writes
		/// PlayerPrefs to storage that outlasts the run.
		/// </summary>
		static Dictionary<string, object> sV = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { return sV.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return sV.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { sV[key] = value; }
		public static void SetString(string key, string value) { sV[key] = value; }
		internal static void DeleteAll() { sV.Clear(); }
	}

	public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

	public static class Application
	{
		/// <summary>
		/// Fixed to Android here; Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate;
		public static void Quit() { EngineHost.QuitCalled = true; }
		public static void OpenURL(string url) { EngineHost.Urls.Add(url); }
	}

	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "device-0001"; } }
	}

	public enum KeyCode { Backspace = 8, Escape = 27 }

	public static class Input
	{
		internal static HashSet<KeyCode> sNow = new HashSet<KeyCode>();
		public static bool GetKeyUp(KeyCode key) { return sNow.Contains(key); }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> sC = new Dictionary<string, Object>();
		public static Object Load(string path) { return Load<GameObject>(path); }
		public static T Load<T>(string path) where T : Object
		{
			var k = typeof(T).Name + ":" + path;
			if (!sC.TryGetValue(k, out var o))
			{
				var n = path.Substring(path.LastIndexOf('/') + 1);
				if (typeof(T) == typeof(GameObject))
				{
					var g = new GameObject(n) { mPh = true, mAsset = true };
					EngineHost.sRoots.Remove(g);
					o = g;
				}
				else o = Activator.CreateInstance<T>();
				o.name = n;
				sC[k] = o;
			}
			return (T)o;
		}
	}
}
