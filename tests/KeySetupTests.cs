// Key setup (ControllerPopup) and key names in prompts.
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class KeySetupTests
{
	/// <summary>
	/// Each action button shows its key in the Text of its first child.
	/// </summary>
	static Text KeyLabel(string action) { return Game.Button(action).transform.GetChild(0).GetComponent<Text>(); }

	/// <summary>
	/// Clicking an action opens the waiting panel, and the next key tapped is taken and closes it.
	/// The two asserts check that this round trip needs exactly one tap.
	/// </summary>
	static void Rebind(string action, KeyCode key)
	{
		Game.Click(action);
		Assert.True(GameObject.Find("WaitingPanel") != null);
		Game.Tap(key);
		Assert.True(GameObject.Find("WaitingPanel") == null);
	}

	[Fact]
	public void AChangedKeyIsAppliedSavedAndPlaysTheGame()
	{
		Game.ToMenu();
		Assert.True(GameObject.Find("Key Setup Popup") == null);
		Game.Click("Key Setup");
		// Space is the jump key before any change.
		Assert.Equal("Space", KeyLabel("Jump").text);

		Rebind("Jump", KeyCode.J);
		Assert.Equal("J", KeyLabel("Jump").text);
		// The new key shows only in the popup, and the game DB keeps Space until Apply.
		Assert.Equal(Key.Space, SceneMgr.GetGameDB().GetInputData().jump);
		Game.Click("Apply");
		Assert.True(GameObject.Find("Key Setup Popup") == null);
		Assert.Equal(Key.J, SceneMgr.GetGameDB().GetInputData().jump);
		// The prompt glyph ▲ resolves to the jump key's name, so on-screen prompts follow the
		// change.
		Assert.Equal("J", ControllerMgr.GetKeyName("▲"));

		// A boot that keeps the save reads J back from the key file. The path from the menu to
		// Stage01 then checks the stage's key prompt and that J really jumps.
		Game.Boot(keepSave: true);
		Assert.Equal(Key.J, SceneMgr.GetGameDB().GetInputData().jump);
		Game.WaitScene("MainMenu");
		Game.Click("New Game");
		Game.WaitScene("ChSelMenu");
		Game.Click("Ch01");
		Game.WaitScene("Ch01");
		Game.Click("Stage01");
		Game.WaitScene("Stage01");
		Assert.Equal("J", Game.Find<TextMesh>("JumpKey").text);
		Game.Tap(KeyCode.J);
		Game.Frames(5);
		Assert.True(Game.Player.jump);
		Assert.True(Game.Player.transform.position.y > 0.2f);
		Game.NoErrors();
	}

	[Fact]
	public void CancelDropsTheEditsAndDefaultOnlyShowsTheDefaultsUntilApplied()
	{
		Game.ToMenu();
		Game.Click("Key Setup");
		// A rebind followed by Cancel leaves the DB at A, and reopening the popup shows A again.
		Rebind("Left", KeyCode.K);
		Game.Click("Cancel");
		Assert.Equal(Key.A, SceneMgr.GetGameDB().GetInputData().left);

		Game.Click("Key Setup");
		Assert.Equal("A", KeyLabel("Left").text);
		Rebind("Left", KeyCode.K);
		Game.Click("Apply");
		Game.Click("Key Setup");
		// Default only fills the popup: the label shows A while the DB keeps K until the second
		// Apply.
		Game.Click("Default");
		Assert.Equal("A", KeyLabel("Left").text);
		Assert.Equal(Key.K, SceneMgr.GetGameDB().GetInputData().left);
		Game.Click("Apply");
		Assert.Equal(Key.A, SceneMgr.GetGameDB().GetInputData().left);
	}

	[Fact]
	public void TheKeyThatOpensTheWaitIsNotCaptured()
	{
		Game.ToMenu();
		Game.Click("Key Setup");
		// The Left button is selected and opened with Return. That Return must not become the new
		// key, so the label stays A until J is tapped.
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(Game.Button("Left").gameObject);
		Game.Tap(KeyCode.Return);
		Assert.Equal("A", KeyLabel("Left").text);
		Assert.True(GameObject.Find("WaitingPanel") != null);
		Game.Tap(KeyCode.J);
		Assert.Equal("J", KeyLabel("Left").text);
		Assert.True(GameObject.Find("WaitingPanel") == null);
	}

	[Fact]
	public void AKeyWithNoInControlNameIsRefused()
	{
		Game.ToMenu();
		Game.Click("Key Setup");
		Game.Click("Combo");
		// A mouse button maps to Key.None, so the tap is refused and Combo keeps E. A digit key
		// maps to Key5, whose name is "5".
		Game.Tap(KeyCode.Mouse0);
		Assert.Equal("E", KeyLabel("Combo").text);
		Assert.Equal(Key.None, ControllerMgr.KeyCode2InControlKey(KeyCode.Mouse0));
		Assert.Equal(Key.Key5, ControllerMgr.KeyCode2InControlKey(KeyCode.Alpha5));
		Assert.Equal("5", ControllerMgr.GetRealKeyName(Key.Key5));
	}
}
