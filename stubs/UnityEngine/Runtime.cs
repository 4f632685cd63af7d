// Stand-in for Unity's Time, Input (keyboard and mouse driven by the host one frame at a time),
// Screen, QualitySettings, Application, Resources and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime;
		public static float unscaledDeltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float time;
		public static float unscaledTime;
		public static int frameCount;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Escape = 27, Space = 32, Quote = 39,
		Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pendingUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> suppressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		static HashSet<KeyCode> up = new HashSet<KeyCode>();

		public static Vector3 mousePosition;

		internal static void Press(KeyCode k) { if (held.Add(k)) pendingDown.Add(k); }
		internal static void Release(KeyCode k) { if (held.Remove(k)) pendingUp.Add(k); }

		internal static void BeginFrame()
		{
			down = new HashSet<KeyCode>(pendingDown);
			up = new HashSet<KeyCode>(pendingUp);
			pendingDown.Clear();
			pendingUp.Clear();
			// A key held through ResetInputAxes counts again once let go, and its key-up is seen.
			suppressed.ExceptWith(up);
		}

		internal static void Clear()
		{
			held.Clear(); pendingDown.Clear(); pendingUp.Clear(); suppressed.Clear(); down.Clear(); up.Clear();
		}

		public static bool GetKey(KeyCode k) { return held.Contains(k) && !suppressed.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }

		/// <summary>Unity's default virtual buttons of the input settings.</summary>
		static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]> {
			{ "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
			{ "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } },
			{ "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2 } },
			{ "Jump", new[] { KeyCode.Space } },
			{ "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space } },
			{ "Cancel", new[] { KeyCode.Escape } },
		};

		public static bool GetButtonDown(string buttonName)
		{
			KeyCode[] keys;
			if (!buttons.TryGetValue(buttonName, out keys)) throw new ArgumentException("Input Button " + buttonName + " is not setup.");
			foreach (KeyCode k in keys)
				if (GetKeyDown(k)) return true;
			return false;
		}

		/// <summary>One entry a pad slot; an empty name is an empty slot.</summary>
		public static string[] GetJoystickNames()
		{
			string[] names = new string[Host.Pads.Length];
			for (int i = 0; i < names.Length; i++) names[i] = Host.Pads[i] ?? string.Empty;
			return names;
		}

		/// <summary>Every held key reads as released until it is let go; this frame's presses are dropped.</summary>
		public static void ResetInputAxes()
		{
			suppressed.UnionWith(held);
			down.Clear();
			up.Clear();
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	/// <summary>A display with a short list of modes.</summary>
	public static class Screen
	{
		static readonly Resolution[] modes = {
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
		/// <summary>The monitor's mode, which a window of another size leaves as it is.</summary>
		public static Resolution currentResolution { get { return modes[modes.Length - 1]; } }
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen;

		static Screen() { Reset(); }

		// Unity keeps the window size among its player prefs; here a file in the save folder.
		static string KeptSize { get { return Path.Combine(Application.persistentDataPath, "screen.txt"); } }

		/// <summary>The display as a program finds it when it starts: the window size set last, else 1280 x 720.</summary>
		internal static void Reset()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
			if (File.Exists(KeptSize))
			{
				string[] kept = File.ReadAllText(KeptSize).Split(' ');
				Set(int.Parse(kept[0]), int.Parse(kept[1]), bool.Parse(kept[2]));
			}
		}

		public static void SetResolution(int w, int h, bool full)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(KeptSize, w + " " + h + " " + full);
			Set(w, h, full);
		}

		static void Set(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	public enum SystemLanguage
	{
		English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Spanish = 34, Unknown = 42
	}

	public static class Application
	{
		/// <summary>From LANG (fr_FR.UTF-8 is French); anything else unknown.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = (Environment.GetEnvironmentVariable("LANG") ?? string.Empty).ToLowerInvariant();
				if (lang.StartsWith("en")) return SystemLanguage.English;
				if (lang.StartsWith("fr")) return SystemLanguage.French;
				if (lang.StartsWith("de")) return SystemLanguage.German;
				if (lang.StartsWith("it")) return SystemLanguage.Italian;
				if (lang.StartsWith("ja")) return SystemLanguage.Japanese;
				if (lang.StartsWith("es")) return SystemLanguage.Spanish;
				return SystemLanguage.Unknown;
			}
		}

		/// <summary>PERSISTENT_DATA_PATH, else ~/.config/cs2.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "cs2");
				return path;
			}
		}

		public static void Quit() { Host.QuitRequested = true; }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
	}

	public static class Resources
	{
		/// <summary>The Resources folder beside the program.</summary>
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>A file of that name with any extension, as a TextAsset; null when none.</summary>
		public static Object Load(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(folder, path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				TextAsset asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = Path.GetFileName(path);
				return asset;
			}
			return null;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		/// <summary>Takes effect after the current frame.</summary>
		public static void LoadScene(string name) { Host.RequestLoad(name); }
		public static void LoadScene(int index) { Host.RequestLoad(index); }
		public static Scene GetActiveScene() { return new Scene { name = Host.sceneName, buildIndex = Host.sceneIndex }; }
	}
}
