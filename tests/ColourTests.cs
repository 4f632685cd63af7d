// Colour switching (ColorSwitch, ColorSelector, SceneMgr.ApplyObjsByTheColor).
using UnityEngine;
using Xunit;

public class ColourTests
{
	static Color[] Palette { get { return SceneMgr.GetCoreValues().GetColorSet(); } }
	/// <summary>
	/// A block counts as shown only when both its sprite and its collider are on, so it is visible
	/// and solid at once.
	/// </summary>
	static bool Shown(string block)
	{
		GameObject go = GameObject.Find(block);
		return go.GetComponent<SpriteRenderer>().enabled && go.GetComponent<Collider>().enabled;
	}

	/// <summary>
	/// Placing the player on a switch and waiting 3 frames lets the switch react before the asserts
	/// run.
	/// </summary>
	static void StepOn(float x)
	{
		Game.Place(x, 0.01f);
		Game.Frames(3);
	}

	[Fact]
	public void ASwitchHidesTheBlocksOfItsColourAndTheModesBehave()
	{
		Game.ToStage01();
		Assert.Equal(Palette[3], Camera.main.backgroundColor);
		Assert.True(Shown("RedWall"));

		// The switch at x 3 sets Palette[0], hides the red wall and moves it to the InactiveObject
		// layer.
		StepOn(3f);
		Assert.Equal(Palette[0], Camera.main.backgroundColor);
		Assert.False(Shown("RedWall"));
		Assert.Equal(LayerMask.NameToLayer("InactiveObject"), GameObject.Find("RedWall").layer);
		// A second of walking right must carry the player past x 6.5 while the red wall is hidden.
		Host.PressKey(KeyCode.D);
		Game.Frames(60);
		Host.ReleaseKey(KeyCode.D);
		Assert.True(Game.Player.transform.position.x > 6.5f);

		StepOn(24f);
		Assert.Equal(Palette[2], Camera.main.backgroundColor);
		Assert.False(Shown("BlueWall"));
		Assert.True(Shown("RedWall"));
		Assert.True(GameObject.Find("BlueDisposableSwitch") == null);

		StepOn(22f);
		Assert.Equal(Palette[0], Camera.main.backgroundColor);
		// The disable switch fades to alpha 0 after one use; stepping on it again after the timer
		// switch at 17 leaves the colour at Palette[1].
		Assert.Equal(0f, GameObject.Find("RedDisableSwitch").GetComponent<SpriteRenderer>().color.a);
		StepOn(17f);
		StepOn(22f);
		Assert.Equal(Palette[1], Camera.main.backgroundColor);
		Game.NoErrors();
	}

	[Fact]
	public void ATimerSwitchGoesBackAndABlockReappearingOnThePlayerKillsIt()
	{
		Game.ToStage01();
		ColorSwitch timer = Game.Find<ColorSwitch>("YellowTimerSwitch");
		StepOn(17f);
		Assert.Equal(Palette[1], Camera.main.backgroundColor);
		Assert.True(timer.isDuringOperation);
		// Moved off the timer switch to x 15.5, 200 frames (about 3.3 s) let the timer run out,
		// restoring Palette[3] and the yellow wall.
		Game.Place(15.5f, 0.01f);
		Game.Frames(200);
		Assert.Equal(Palette[3], Camera.main.backgroundColor);
		Assert.False(timer.isDuringOperation);
		Assert.True(Shown("YellowWall"));

		StepOn(17f);
		// This time the player stands at x 19 when the timer runs out, so the reappearing wall
		// kills them.
		Game.Place(19f, 0.01f);
		Assert.False(Game.Player.IsDead());
		Game.Frames(200);
		Assert.True(Game.Player.IsDead());
	}

	[Fact]
	public void ColoursChosenInACombinationStayHidden()
	{
		Game.ToStage01();
		Game.Player.startCombo = true;
		// With startCombo set, each applied colour joins the hidden ones instead of replacing
		// them.
		SceneMgr.ApplyObjsByTheColor(Palette[0]);
		SceneMgr.ApplyObjsByTheColor(Palette[2]);
		Assert.False(Shown("RedWall"));
		Assert.False(Shown("BlueWall"));
		Assert.True(Shown("YellowWall"));
		Assert.True(SceneMgr.checkInvisibleTheColor(Palette[0]));
		Assert.True(SceneMgr.CheckComboTheColor(Palette[2]));
		Assert.False(Game.Player.CheckOverlapObjs(Palette[3]));

		Game.Player.startCombo = false;
		SceneMgr.ClearComboColors();
		SceneMgr.ApplyObjsByTheColor(Palette[1]);
		Assert.True(Shown("RedWall"));
		Assert.False(Shown("YellowWall"));

		// A coloured object that corrects its rotation stays upright on a turned parent.
		Transform wall = GameObject.Find("RedWall").transform;
		wall.parent = new GameObject("Turned").transform;
		wall.parent.rotation = Quaternion.Euler(0, 0, 90);
		wall.GetComponent<ColorSelector>().rotationCorrect = true;
		Game.Frames(1);
		// Compares the quaternion's z component: 0 when upright, about 0.707 had the wall kept its
		// parent's 90° turn.
		Assert.Equal(0f, wall.rotation.z, 3);
	}

	[Fact]
	public void TheMenuBackgroundAndThePaletteFollowTheChosenSet()
	{
		Game.ToMenu();
		Assert.Equal(new Color(0.1f, 0.1f, 0.25f), Camera.main.backgroundColor);
		CoreValues.SetColorSetID(2);
		Assert.Equal(GameScenes.Palette(2)[0], SceneMgr.GetCoreValues().GetColorSet()[0]);
		// An id of 9 gives the colours of set 0; the id is put back to 0 for the tests that
		// follow.
		Assert.Equal(GameScenes.Palette(0)[0], SceneMgr.GetCoreValues().GetColorSet(9)[0]);
		CoreValues.SetColorSetID(0);
	}
}
