// The start: a console program that does the host's part. It registers the scenes, loads Boot
// and runs frames as typed commands ask, printing each scene load and, on `show`, the screen.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Keeps two pieces of state between commands: lastScene, so a scene name is printed only when it
/// changes, and reported, so each error in Host.Errors is printed exactly once.
/// </summary>
public static class Program
{
	/// <summary>
	/// The fixed step given to Host.Step for every frame, so `wait 60` advances the game by one
	/// second.
	/// </summary>
	public const float FrameSec = 1f / 60f;
	/// <summary>
	/// Starts empty, so the first Report after Boot loads always prints Boot's name.
	/// </summary>
	static string lastScene = string.Empty;
	/// <summary>
	/// The index in Host.Errors of the next error still to print; Report moves it up to the list's
	/// count.
	/// </summary>
	static int reported;

	/// <summary>
	/// Loads Boot and reports it before reading any command. It then reads standard input line by
	/// line until input ends, the quit command arrives, or the game itself asks to quit. It returns
	/// 0 in every case.
	/// </summary>
	public static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		// Every scene name in GameScenes.Order is given to the host with its builder before Boot
		// is loaded by name.
		GameScenes.Register();
		Host.LoadNow("Boot");
		Report(Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Run returns false only for the quit command, so the game's own quit request is
			// checked separately after each command.
			if (!Run(line, Console.Out)) break;
			if (Host.QuitRequested) { Console.WriteLine("quit: the game asked to quit"); break; }
		}
		return 0;
	}

	/// <summary>Runs one command; false on quit.</summary>
	public static bool Run(string line, System.IO.TextWriter o)
	{
		// Splits into at most two parts, the command word and the rest, so a name with spaces
		// stays whole: `click New Game` gives {click, New Game}.
		string[] w = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		// The rest is trimmed again because spaces between the command word and its argument can
		// be left at its start.
		string arg = w.Length > 1 ? w[1].Trim() : string.Empty;
		// The command word is matched without regard to case.
		switch (w[0].ToLowerInvariant())
		{
			case "press": if (Key(arg, o, out KeyCode p)) Host.PressKey(p); break;
			case "release": if (Key(arg, o, out KeyCode r)) Host.ReleaseKey(r); break;
			case "tap":
				// Holds the key down for one frame, then runs one more frame with it up, so the
				// game sees both the press and the release.
				if (Key(arg, o, out KeyCode t)) { Host.PressKey(t); Frames(1, o); Host.ReleaseKey(t); Frames(1, o); }
				break;
			case "wait":
				int n;
				// A missing or unreadable count runs one frame; zero or a negative count runs
				// none, because the loop in Frames never starts.
				Frames(int.TryParse(arg, out n) ? n : 1, o);
				break;
			case "mouse":
				string[] xy = arg.Split(' ');
				float x, y;
				// Needs exactly two numbers separated by a single space; anything else prints the
				// usage with the current screen size.
				if (xy.Length == 2 && float.TryParse(xy[0], out x) && float.TryParse(xy[1], out y)) Host.MoveMouse(x, y);
				else o.WriteLine("usage: mouse X Y (screen pixels, " + Screen.width + " x " + Screen.height + ")");
				break;
			case "click": Click(arg, o); break;
			case "select":
				GameObject s = GameObject.Find(arg);
				if (s == null || EventSystem.current == null) o.WriteLine("no active object named " + arg);
				else { EventSystem.current.SetSelectedGameObject(s); Frames(1, o); }
				break;
			case "show": Show(o); break;
			case "loaddb":
				SceneMgr.LoadDB();
				o.WriteLine("info pak written to " + Utility.pathForDocumentsFile("info.bytes"));
				break;
			case "quit": return false;
			default:
				// Any unknown word, help included, prints the command list.
				o.WriteLine("commands: press KEY, release KEY, tap KEY, wait N, mouse X Y, click NAME, select NAME, show, loaddb, quit");
				break;
		}
		return true;
	}

	static bool Key(string name, System.IO.TextWriter o, out KeyCode key)
	{
		// Accepts a KeyCode name in any case. IsDefined rejects numeric strings such as 9999,
		// which Enum.TryParse would otherwise turn into undefined values.
		if (Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(KeyCode), key)) return true;
		o.WriteLine("unknown key " + name + " (Unity key names: A, Space, Return, Escape, LeftArrow, Mouse0...)");
		return false;
	}

	/// <summary>
	/// Steps n frames of FrameSec each and reports after every frame, so a scene change or an error
	/// shows at the frame where it happens. It stops early once the game asks to quit.
	/// </summary>
	public static void Frames(int n, System.IO.TextWriter o)
	{
		for (int i = 0; i < n && !Host.QuitRequested; i++)
		{
			Host.Step(FrameSec);
			Report(o);
		}
	}

	static void Report(System.IO.TextWriter o)
	{
		string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		if (scene != lastScene) { o.WriteLine("scene: " + scene); lastScene = scene; }
		// Prints every error added since the last call, each cut to its first two lines joined by
		// a space.
		for (; reported < Host.Errors.Count; reported++)
		{
			string[] trace = Host.Errors[reported].ToString().Split('\n');
			o.WriteLine("error: " + trace[0].Trim() + (trace.Length > 1 ? " " + trace[1].Trim() : string.Empty));
		}
	}

	/// <summary>
	/// Invokes onClick directly instead of sending pointer events, then runs a frame. A button
	/// whose interactable is false is refused and reported as locked, matching the [locked] mark in
	/// Show.
	/// </summary>
	static void Click(string name, System.IO.TextWriter o)
	{
		Button b = FindButton(name);
		if (b == null) { o.WriteLine("no active button named " + name); return; }
		if (!b.interactable) { o.WriteLine(name + " is locked"); return; }
		b.onClick.Invoke();
		Frames(1, o);
	}

	/// <summary>The active button of that name (other objects may share it).</summary>
	public static Button FindButton(string name)
	{
		// Returns the first match in the order FindObjectsOfType yields, so when names are shared,
		// which button is picked is not controlled here.
		foreach (Button b in (Button[])UnityEngine.Object.FindObjectsOfType(typeof(Button)))
			if (b.name == name) return b;
		return null;
	}

	/// <summary>
	/// Names a colour by its exact index in the current CoreValues colour set, as "colour 4 (grey)"
	/// for the ground colour of Palette(0). A colour outside the set, or no CoreValues, falls back
	/// to Color.ToString.
	/// </summary>
	static string ColorName(Color c)
	{
		CoreValues cv = SceneMgr.GetCoreValues();
		Color[] set = cv == null ? new Color[0] : cv.GetColorSet();
		string[] names = { "red", "yellow", "blue", "white", "grey", "green", "black", "purple", "orange" };
		for (int i = 0; i < set.Length; i++)
			if (set[i] == c) return "colour " + i + " (" + names[i] + ")";
		return c.ToString();
	}

	/// <summary>Under a one-shot animation that has played to its end (the achievement popup), off screen.</summary>
	static bool PlayedOut(Transform t)
	{
		// Walks from t up through every ancestor. Any Animator on the way whose layer 0 state does
		// not loop and has reached normalizedTime 1 hides everything below it.
		for (; t != null; t = t.parent)
		{
			Animator a = t.GetComponent<Animator>();
			if (a != null && !a.GetCurrentAnimatorStateInfo(0).loop && a.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) return true;
		}
		return false;
	}

	/// <summary>What a screen would show.</summary>
	public static void Show(System.IO.TextWriter o)
	{
		o.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + (SceneMgr.IsFading() ? " (fading)" : string.Empty));
		Camera cam = Camera.main;
		if (cam != null) o.WriteLine("background: " + ColorName(cam.backgroundColor));
		List<string> texts = new List<string>();
		foreach (Text t in (Text[])UnityEngine.Object.FindObjectsOfType(typeof(Text)))
		{
			// Empty texts, and texts under a finished one-shot animation, are left out.
			if (string.IsNullOrEmpty(t.text) || PlayedOut(t.transform)) continue;
			// A child named Text is the label that Btn puts in every button, so it is listed under
			// the button's name, for example "New Game: …", with [locked] added when the button is
			// not interactable.
			Transform owner = t.transform.parent != null && t.name == "Text" ? t.transform.parent : t.transform;
			Button b = owner.GetComponent<Button>();
			texts.Add(owner.name + ": " + t.text + (b != null && !b.interactable ? " [locked]" : string.Empty));
		}
		// World-space TextMesh texts are listed after the UI texts, without the played-out or
		// locked checks.
		foreach (TextMesh t in (TextMesh[])UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
			if (!string.IsNullOrEmpty(t.text)) texts.Add(t.name + ": " + t.text);
		o.WriteLine("texts: " + string.Join(" | ", texts));
		GameObject sel = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
		o.WriteLine("selected: " + (sel == null ? "none" : sel.name));
		Player3D p = SceneMgr.GetPlayerScr();
		if (p != null && p.gameObject.activeInHierarchy)
		{
			Vector3 pos = p.transform.position;
			// The player's own ground rays, read only: its check re-parents it and starts crumbling floors.
			bool grounded = false;
			// Five parallel rays at -1, -0.5, 0, 0.5 and 1 times the controller radius from its
			// centre; with radius 0.3 that is -0.3 to 0.3. They reach half the height plus 0.1, or
			// plus 0.3 while the player has a parent. A hit on a trigger collider does not count
			// as ground.
			for (int i = -2; i <= 2; i++)
				grounded |= Physics.Raycast(pos + p.controller.center + Vector3.right * (p.controller.radius * 0.5f * i), Vector3.down, out RaycastHit hit,
					p.controller.height * 0.5f + (p.transform.parent == null ? 0.1f : 0.3f), p.whatIsGround) && !hit.collider.isTrigger;
			// The first match wins, in this order: dead, dashing, wall riding, jumping, normal.
			string state = p.IsDead() ? "dead" : p.IsDashMode() ? "dashing" : p.wallRiding ? "wall riding" : p.isJumping() ? "jumping" : "normal";
			o.WriteLine("player: (" + pos.x.ToString("0.00") + ", " + pos.y.ToString("0.00") + ") " + state
				+ (grounded ? ", grounded" : ", in the air") + ", combo gauge " + p.currentComboGauge
				+ (p.isActiveMenu() ? ", menu open" : string.Empty));
		}
		AudioSource bgm = SceneMgr.GetBGMMgr();
		// Prints "none" unless the music source is playing a clip.
		o.WriteLine("music: " + (bgm != null && bgm.isPlaying && bgm.clip != null ? bgm.clip.name : "none"));
		List<string> blocks = new List<string>();
		foreach (ColorSelector cs in (ColorSelector[])UnityEngine.Object.FindObjectsOfType(typeof(ColorSelector)))
		{
			SpriteRenderer sr = cs.GetSprRend();
			// Blocks with colour index 4, 6 or 8 are not listed. Index 4 is the ground colour, per
			// Palette. The rest show their current colour and whether their renderer is enabled.
			if (sr != null && cs.colorIndex != 4 && cs.colorIndex != 6 && cs.colorIndex != 8)
				blocks.Add(cs.name + " " + ColorName(sr.color) + (sr.enabled ? " shown" : " hidden"));
		}
		// The blocks line is left out entirely when no block qualifies.
		if (blocks.Count > 0) o.WriteLine("blocks: " + string.Join(" | ", blocks));
	}
}
