// Pads, devices, vibration and the prompts and examples that read them.
using InControl;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

public class ControllerTests
{
	[Fact]
	public void APluggedPadIsConnectedNamesItsButtonsAndVibrates()
	{
		Game.ToMenu();
		// Boot empties Host.Pads, so no pad is connected at first.
		Assert.False(ControllerMgr.IsConnected());
		Assert.False(GamePad.GetState(PlayerIndex.One).IsConnected);

		Host.Pads[0] = "PlayStation Controller";
		Assert.True(ControllerMgr.IsConnected());
		Assert.True(GamePad.GetState(PlayerIndex.One).IsConnected);
		Assert.False(GamePad.GetState(PlayerIndex.Two).IsConnected);
		GamePad.SetVibration(PlayerIndex.One, 0.3f, 0.7f);
		// The right motor's strength of 0.7 lands in slot 0 of the imported motor array.
		Assert.Equal(0.7f, Imports.RightMotor[0]);

		InputDevice pad = new InputDevice("PlayStation Controller");
		InputManager.AttachDevice(pad);
		// Holding Action1 for one frame makes the attached pad the active device, so its
		// PlayStation button names are used.
		pad.SetControl(InputControlType.Action1, 1f);
		Game.Frames(1);
		pad.SetControl(InputControlType.Action1, 0f);
		Assert.Same(pad, InputManager.ActiveDevice);
		Assert.Equal("X", ControllerMgr.GetButtonName("A"));
		Assert.Equal("R1", ControllerMgr.GetButtonName("RB"));

		SceneMgr.GetGameDB().StartCoroutine(ControllerMgr.SetVibration(0, 0.5f, 0.4f, 0.1f));
		// The vibration starts at once at 0.5 and has stopped 10 frames (about 0.17 s) later.
		Assert.Equal(0.5f, pad.LeftMotor);
		Game.Frames(10);
		Assert.Equal(0f, pad.LeftMotor);

		SceneMgr.GetGameDB().savData.options.vibration = false;
		// With vibration off in the options the motor is never started.
		SceneMgr.GetGameDB().StartCoroutine(ControllerMgr.SetVibration(0, 0.5f, 0.4f, 0.1f));
		Assert.Equal(0f, pad.LeftMotor);

		SceneMgr.SetStageName("Stage01");
		SceneMgr.LoadLevel("StageLoading");
		Game.WaitScene("Stage01");
		Assert.Equal("□", Game.Find<TextMesh>("ColourKey").text);
		// About 160 frames (2.7 s) after the stage loads, the colour key prompt switches from "□"
		// to "R1".
		Game.Frames(160);
		Assert.Equal("R1", Game.Find<TextMesh>("ColourKey").text);
		// Boot does not detach devices, so the pad is removed here.
		InputManager.DetachDevice(pad);
		Game.NoErrors();
	}

	[Fact]
	public void TheKeyboardProfileDrivesTheActiveDeviceAndTheExamples()
	{
		Game.ToStage01();
		Assert.Equal("Keyboard/Mouse", InputManager.ActiveDevice.Name);
		Assert.Same(Camera.main, Game.Find<Canvas>("Canvas").worldCamera);
		Assert.Equal("Z", Game.Find<TextMesh>("ColourKey").text);
		GameObject waiting = GameObject.Find("Waiting");
		Assert.NotNull(waiting);
		GameObject hint = SceneMgr.GetComboBarTutorialImg();
		bool before = hint.activeSelf;
		// The tutorial image's active state changes within 40 frames.
		Game.Frames(40);
		Assert.NotEqual(before, hint.activeSelf);

		SceneMgr.LoadLevel("Achievements");
		Game.WaitScene("Achievements");
		Transform trophy = GameObject.Find("Trophy").transform;
		Host.PressKey(KeyCode.D);
		Host.PressKey(KeyCode.Space);
		// Two frames with D and Space held reach the keyboard profile: Action1 pressed, the left
		// stick at 1, and the trophy turned and tinted.
		Game.Frames(2);
		Assert.True(InputManager.ActiveDevice.Action1.IsPressed);
		Assert.Equal(1f, InputManager.ActiveDevice.LeftStickX);
		Assert.NotEqual(0f, trophy.eulerAngles.y);
		Assert.Equal(new Color(1f, 0.5f, 0.5f), trophy.GetComponent<Renderer>().material.color);
		Host.ReleaseKey(KeyCode.D);
		Host.ReleaseKey(KeyCode.Space);
		// The profile's combo keys drive a control that Combo is bound to.
		Host.PressKey(KeyCode.V);
		Game.Frames(1);
		Assert.True(SceneMgr.Input().Combo.IsPressed);
		Host.ReleaseKey(KeyCode.V);
		Game.NoErrors();
	}
}
