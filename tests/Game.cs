// Test helper: a fresh run of the game through the start's scenes, one frame at a time.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	static bool registered;
	public static string SaveDir;

	/// <summary>Boots the game as the start does; a new save folder unless keepSave.</summary>
	public static void Boot(bool keepSave = false)
	{
		if (!registered) { GameScenes.Register(); registered = true; }
		Host.Reset();
		// SceneMgr's statics outlive a scene; a new run of the program starts without them.
		foreach (FieldInfo f in typeof(SceneMgr).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
		{
			object v = f.GetValue(null);
			if (v is System.Collections.IList) ((System.Collections.IList)v).Clear();
			else if (f.Name == "isLoading") f.SetValue(null, false);
			else if (f.Name == "levelIndex") f.SetValue(null, -1);
			else if (f.FieldType == typeof(string) && f.Name != "infoFileName") f.SetValue(null, string.Empty);
			else if (!f.FieldType.IsValueType && f.FieldType != typeof(string)) f.SetValue(null, null);
		}
		// The tests read English texts and the default keys of an English keyboard.
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		if (!keepSave)
		{
			if (SaveDir != null && Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
			SaveDir = Path.Combine(Path.GetTempPath(), "cs2-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveDir);
			Steamworks.SteamUserStats.ResetAllStats();
			Host.Reset(); // the display starts at the size the new folder keeps
		}
		Array.Clear(Host.Pads, 0, Host.Pads.Length);
		Host.LoadNow("Boot");
	}

	public static string Scene { get { return SceneManager.GetActiveScene().name; } }
	public static Player3D Player { get { return SceneMgr.GetPlayerScr(); } }

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Host.Step(1f / 60f);
	}

	public static void WaitFor(Func<bool> done, int maxFrames = 900)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Frames(1);
		Assert.True(done(), "timed out in " + Scene + "; errors: " + string.Join("; ", Host.Errors));
	}

	public static void WaitScene(string name)
	{
		WaitFor(() => Scene == name && !SceneMgr.IsFading());
	}

	public static void ToMenu()
	{
		Boot();
		WaitScene("MainMenu");
	}

	public static Button Button(string name)
	{
		Button b = Program.FindButton(name);
		Assert.True(b != null, "no active button " + name + " in " + Scene);
		return b;
	}

	public static void Click(string name)
	{
		Button b = Button(name);
		Assert.True(b.interactable, name + " is locked");
		b.onClick.Invoke();
		Frames(1);
	}

	public static void Tap(KeyCode key)
	{
		Host.PressKey(key);
		Frames(1);
		Host.ReleaseKey(key);
		Frames(1);
	}

	/// <summary>Main menu, New Game, the first chapter, then the stage.</summary>
	public static void ToStage01()
	{
		ToMenu();
		Click("New Game");
		WaitScene("ChSelMenu");
		Click("Ch01");
		WaitScene("Ch01");
		Click("Stage01");
		WaitScene("Stage01");
	}

	/// <summary>Straight to a stage through the loading scene, as Continue goes.</summary>
	public static void ToStage(string stage)
	{
		ToMenu();
		SceneMgr.SetStageName(stage);
		SceneMgr.LoadLevel("StageLoading");
		WaitScene(stage);
	}

	public static void Place(float x, float y)
	{
		Player.transform.parent = null;
		Player.controller.transform.position = new Vector3(x, y, 0);
		Frames(1);
	}

	/// <summary>Puts the mouse over a point of the world.</summary>
	public static void Aim(Vector3 world)
	{
		Camera cam = Camera.main;
		Vector3 c = cam.transform.position;
		Host.MoveMouse(((world.x - c.x) / (2f * cam.orthographicSize * cam.aspect) + 0.5f) * Screen.width,
			((world.y - c.y) / (2f * cam.orthographicSize) + 0.5f) * Screen.height);
	}

	public static T Find<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		Assert.True(go != null, "no active " + name + " in " + Scene);
		return go.GetComponent<T>();
	}

	public static void NoErrors()
	{
		Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
	}
}
