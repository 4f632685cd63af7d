// The option pickers (SimpleListBox presets).
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Xunit;

public class OptionPickerTests
{
	[Fact]
	public void ThePresetsListLanguagesResolutionsVSyncAndColourSetsAndStepOncePerPush()
	{
		Game.ToMenu();
		SimpleListBox lang = Game.Find<SimpleListBox>("Language");
		// Languages are listed in this order, and their index is what options.language holds: 1 is
		// Français and 3 is Italiano.
		Assert.Equal(new[] { "English", "Français", "Deutsch", "Italiano", "日本語", "Español" }, lang.listText);

		SimpleListBox res = Game.Find<SimpleListBox>("Resolution");
		// There is one resolution entry per screen resolution, and the one shown is 1280 x 720
		// @60Hz.
		Assert.Equal(Screen.resolutions.Length, res.Length());
		Assert.Equal("1280 x 720 @60Hz", res.uiText.text);

		SimpleListBox vsync = Game.Find<SimpleListBox>("VSync");
		// The VSync picker's ID is the quality setting's vSyncCount.
		Assert.Equal(QualitySettings.vSyncCount, vsync.GetID());
		Assert.Equal("VSync On", vsync.uiText.text);

		SimpleListBox colours = Game.Find<SimpleListBox>("Colour Set");
		Assert.Equal(6, colours.Length());
		// Each colour set label starts with its number and a rich-text colour tag made from the
		// set's first colour.
		Assert.StartsWith("#1 <color=#" + Utility.ColorToHexStringRGBA(SceneMgr.GetCoreValues().GetColorSet(0)[0]) + ">", colours.uiText.text);

		// D is held for 10 frames, yet the ID moves only from 1 to 2 and vSyncCount follows, so a
		// held key steps once.
		EventSystem.current.SetSelectedGameObject(vsync.gameObject);
		Host.PressKey(KeyCode.D);
		Game.Frames(10);
		Assert.Equal(2, vsync.GetID());
		Assert.Equal("VSync Half", vsync.uiText.text);
		Assert.Equal(2, QualitySettings.vSyncCount);
		Host.ReleaseKey(KeyCode.D);
		Game.Frames(1);
		// From 2 a fresh D wraps to 0, and from 0 an A wraps back to 2.
		Game.Tap(KeyCode.D);
		Assert.Equal(0, vsync.GetID());
		Game.Tap(KeyCode.A);
		Assert.Equal(2, vsync.GetID());
		Game.NoErrors();
	}

	/// <summary>
	/// Selects the named picker and steps it with a single tap.
	/// </summary>
	static void Step(string picker, KeyCode key)
	{
		EventSystem.current.SetSelectedGameObject(GameObject.Find(picker));
		Game.Tap(key);
	}

	[Fact]
	public void AStepIsAppliedAndSaved()
	{
		Game.ToMenu();
		// Language goes from 0 to 1 (Français) and resolution ends at 1 (1600 x 900). Colour set
		// 0, stepped left, wraps to the last of six, which is 5. Each change takes effect at once.
		Step("Language", KeyCode.D);
		Step("Resolution", KeyCode.D);
		Step("Colour Set", KeyCode.A);
		Assert.Equal("VSync activée", Game.Find<SimpleListBox>("VSync").uiText.text);
		Assert.Equal("Marchez sur un interrupteur pour changer la couleur", SceneMgr.GetText(1));
		Assert.Equal("Nouvelle partie", Game.Button("New Game").transform.GetChild(0).GetComponent<Text>().text);
		Assert.Equal(new[] { 1600, 900 }, new[] { Screen.width, Screen.height });
		Assert.Equal(5, CoreValues.GetColorSetID());

		// The colour set is reset to 0 before the boot, so reading 5 afterwards shows that it came
		// from the save.
		CoreValues.SetColorSetID(0);
		Game.Boot(keepSave: true);
		Game.WaitScene("MainMenu");
		GameDB.optionData saved = SceneMgr.GetGameDB().savData.options;
		Assert.Equal(new[] { 1, 1, 5 }, new[] { saved.language, saved.resolution, saved.colorSetID });
		Assert.Equal(new[] { 1600, 900 }, new[] { Screen.width, Screen.height });
		Assert.Equal(5, CoreValues.GetColorSetID());
		Assert.Equal("Français", Game.Find<SimpleListBox>("Language").uiText.text);
		Game.NoErrors();
	}

	[Fact]
	public void ASavedLanguageOverridesTheSystemOneAndABadOneFallsBack()
	{
		Game.Boot();
		SceneMgr.GetGameDB().savData.options.language = 3;
		Game.WaitScene("MainMenu");
		Assert.Equal("Italiano", Game.Find<SimpleListBox>("Language").uiText.text);

		// 42 is past the six languages, so the picker falls back to the ID of the system language.
		SceneMgr.GetGameDB().savData.options.language = 42;
		SceneMgr.LoadLevel("MainMenu");
		Game.WaitScene("MainMenu");
		int expected = SceneMgr.GetGameLangID((int)Application.systemLanguage);
		Assert.Equal(expected, Game.Find<SimpleListBox>("Language").GetID());
	}
}
