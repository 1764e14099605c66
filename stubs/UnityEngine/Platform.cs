// Part of the Unity engine stand-in (stubs/UnityEngine): the device. The stand-in device is an
// Android phone; its settings come from the environment: TENNIS_DATA (the data folder, where
// PlayerPrefs and the device id are kept), TENNIS_VERSION (Application.version, default "1.0").
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static string version => Environment.GetEnvironmentVariable("TENNIS_VERSION") ?? "1.0";
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("TENNIS_DATA");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tennis");
				Directory.CreateDirectory(dir);
				return Path.GetFullPath(dir);
			}
		}
		/// <summary>The stand-in has no Wi-Fi switch: the phone is on the local network.</summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static readonly List<string> OpenedURLs = new List<string>();
		/// <summary>
		/// Unlike Unity, no browser opens: the link is only kept in OpenedURLs and printed.
		/// </summary>
		public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("[device] open URL " + url); }
		/// <summary>
		/// Unlike Unity, nothing stops here: the call only sets EngineHost.QuitRequested and
		/// prints.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; Console.WriteLine("[device] quit"); }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
		public static string deviceModel => "Stand-in Phone";
		public static DeviceType deviceType => DeviceType.Handheld;
		public static string operatingSystem => "Android OS (stand-in)";
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; }
	}

	/// <summary>Kept in a file (playerprefs.json) in the data folder, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
				return values;
			}
		}
		internal static void Reload() => values = null;
		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static string GetString(string key, string defaultValue = "") =>
			Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		/// <summary>
		/// Ints and floats are both stored as JSON numbers. So GetFloat reads a key set by SetInt,
		/// and GetInt reads a float with no fraction; Unity keeps the two types apart and returns
		/// the default.
		/// </summary>
		public static float GetFloat(string key, float defaultValue = 0f) =>
			Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}

	public static class Debug
	{
		static void Write(string line) { Console.WriteLine(line); Reporter.Keep(line); }
		public static void Log(object message) => Write(message?.ToString());
		public static void Log(object message, Object context) => Write(message?.ToString());
		public static void LogWarning(object message) => Write("Warning: " + message);
		public static void LogError(object message) => Write("Error: " + message);
		public static void LogException(Exception e) => EngineHost.Report(e);
		/// <summary>
		/// Unity pauses the editor here; in this stub the call does nothing.
		/// </summary>
		public static void Break() { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] types;
		public RequireComponent(Type type) { types = new[] { type }; }
		public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
	}
}
