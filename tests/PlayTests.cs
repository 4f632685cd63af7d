// Playing a stage with Player3D; the jump, dash and death rules.
using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests
{
	/// <summary>
	/// Reads Game.Player afresh on each use, so asserts after a reload see the current player.
	/// </summary>
	static Player3D P { get { return Game.Player; } }


	[Fact]
	public void RunJumpPauseRestartAndDieOnATrap()
	{
		Game.ToStage01();
		Assert.True(P.isGroundedBySelf());
		Host.PressKey(KeyCode.D);
		Game.Frames(30);
		Host.ReleaseKey(KeyCode.D);
		// 30 frames of D carry the player from 0 to between 1.5 and 2.1.
		Assert.InRange(P.transform.position.x, 1.5f, 2.1f);
		// The camera keeps its view inside the map, then follows the player.
		Camera cam = Camera.main;
		// orthographicSize times aspect is half the view's width, so at the map's left edge the
		// camera centre sits that far right of min.x.
		Assert.Equal(SceneMgr.GetBoundOfMap().min.x + cam.orthographicSize * cam.aspect, cam.transform.position.x, 1);
		Game.Place(15f, 0.01f);
		// After placing the player at 15 and waiting 90 frames, the camera has caught up to 15 in
		// whole units.
		Game.Frames(90);
		Assert.Equal(15f, cam.transform.position.x, 0);

		Game.Tap(KeyCode.Space);
		Game.Frames(8);
		Assert.True(P.transform.position.y > 0.5f);
		Game.WaitFor(() => P.isGroundedBySelf() && !P.jump);

		// Pause stops time and opens the menu, and Resume Game sets timeScale back to 1.
		Game.Tap(KeyCode.Escape);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(P.isActiveMenu());
		Game.Click("Resume Game");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(P.isActiveMenu());

		// R restarts through a fade. The player is back at x 0 and the dead count stays 0, since a
		// restart is not a death.
		Game.Tap(KeyCode.R);
		Game.WaitFor(() => SceneMgr.IsFading());
		Game.WaitScene("Stage01");
		Assert.Equal(0f, P.transform.position.x, 2);
		Assert.Equal(0u, SceneMgr.GetGameDB().savData.deadCount);

		// From 12.8, walking right runs into the trap within 60 frames. The stage reloads with a
		// live player, and the dead count and its counter both read 1.
		Game.Place(12.8f, 0.01f);
		Host.PressKey(KeyCode.D);
		Game.WaitFor(() => P.IsDead(), 60);
		Host.ReleaseKey(KeyCode.D);
		Game.WaitFor(() => SceneMgr.IsFading());
		Game.WaitScene("Stage01");
		Assert.False(P.IsDead());
		Assert.Equal(1u, SceneMgr.GetGameDB().savData.deadCount);
		Assert.Equal("1", Game.Find<TextMesh>("DeadCounter").text);
		Game.NoErrors();
	}

	[Fact]
	public void ARestartAfterRidingAMovingPlatformKeepsThePlayer()
	{
		Game.ToStage("Stage02");
		// Dropped at (4, 2), the player lands on the moving platform and becomes its child. After
		// the restart the player must still be active and back at x 0.
		Game.Place(4f, 2f);
		Game.WaitFor(() => P.transform.parent != null, 60);
		Game.Tap(KeyCode.R);
		Game.WaitFor(() => SceneMgr.IsFading());
		Game.WaitScene("Stage02");
		Game.Frames(5);
		Assert.True(P != null && P.gameObject.activeInHierarchy);
		Assert.Equal(0f, P.transform.position.x, 2);
		Game.NoErrors();
	}

	[Fact]
	public void ARestartReloadsTheLevelLoadedLastByNameOrByIndex()
	{
		Game.ToStage("Stage01");
		// Stage02 is loaded by its index in the scene order and then Stage01 by name, so the
		// restart must reload Stage01, the one loaded last.
		SceneMgr.LoadLevel(System.Array.IndexOf(GameScenes.Order, "Stage02"));
		Game.WaitScene("Stage02");
		SceneMgr.LoadLevel("Stage01");
		Game.WaitScene("Stage01");
		SceneMgr.RestartLevel();
		Game.WaitFor(() => SceneMgr.IsFading());
		Game.WaitFor(() => !SceneMgr.IsFading());
		Assert.Equal("Stage01", Game.Scene);
	}

	[Fact]
	public void ShowOnlyReadsAPlayerThatDashedOffAMovingPlatform()
	{
		Game.ToStage("Stage02");
		Game.Place(4f, 2f);
		Game.WaitFor(() => P.transform.parent != null, 60);
		// Aiming three units right and committing the dash sends the player off the platform into
		// the air.
		Game.Aim(P.transform.position + new Vector3(3, 0.5f, 0));
		Game.Tap(KeyCode.E);
		Game.Tap(KeyCode.E);
		Game.Frames(10);
		StringWriter shown = new StringWriter();
		// show writes the player's state into the writer. The player's parent is still set
		// afterwards, so the read left it unchanged.
		Program.Run("show", shown);
		Assert.Contains("dashing, in the air", shown.ToString());
		Assert.NotNull(P.transform.parent);
	}

	[Fact]
	public void TheDoubleJumpComesOnceAndAWallJumpGivesItBack()
	{
		Game.ToStage01();
		Game.Tap(KeyCode.Space);
		Game.Frames(3);
		// The second Space in the air is the double jump. A third must give no further boost, so
		// the vertical speed after it is lower than before.
		Game.Tap(KeyCode.Space);
		Assert.True(P.doubleJump);
		float vy = P.velocity.y;
		Game.Tap(KeyCode.Space);
		Assert.True(P.velocity.y < vy);
		Game.WaitFor(() => P.isGroundedBySelf() && !P.jump);

		// Airborne against the left wall, facing it.
		P.Flip(false);
		// At x -3.699 and y 1.5 the player touches the left wall in the air and rides it. A wall
		// jump clears doubleJump, so one more Space in the air gives the double jump again.
		Game.Place(-3.699f, 1.5f);
		Assert.True(P.wallRiding);
		Game.Tap(KeyCode.Space);
		Assert.True(P.jump);
		Assert.False(P.doubleJump);
		Game.Frames(2);
		Game.Tap(KeyCode.Space);
		Assert.True(P.doubleJump);
	}

	[Fact]
	public void ADashCostsComboGaugeAndIsRefusedWhenTheGaugeOrChargesRunOut()
	{
		Game.ToStage01();
		Game.Aim(P.transform.position + new Vector3(3, 0.5f, 0));
		// The first E enters dash mode at no cost, and the second spends 40, taking the gauge from
		// 100 to 60.
		Game.Tap(KeyCode.E);
		Assert.True(P.IsDashMode());
		Assert.Equal(100, P.currentComboGauge);
		Game.Tap(KeyCode.E);
		Assert.Equal(60, P.currentComboGauge);
		Game.Frames(10);
		Assert.True(P.transform.position.x > 1.5f);

		// In the air the dash charges are not given back: two stays, then a refusal.
		Game.Place(2f, 3f);
		Game.WaitFor(() => !P.IsDashMode());
		Game.Place(2f, 4f);
		// A second dash in the air takes the gauge from 60 to 20. The third try at 20 can't pay
		// 40, so dash mode is refused and the cancel sound plays.
		Game.Tap(KeyCode.E);
		Game.Tap(KeyCode.E);
		Assert.Equal(20, P.currentComboGauge);
		Game.WaitFor(() => !P.IsDashMode());
		Game.Tap(KeyCode.E);
		Assert.False(P.IsDashMode());
		Assert.Equal("cancelSfx", P.audioSrc.lastOneShot.name);
	}

	[Fact]
	public void FallingOutOfTheMapOrBeingCrushedKills()
	{
		Game.ToStage01();
		// y -30 is below the map, so the player dies at once.
		Game.Place(5f, -30f);
		Assert.True(P.IsDead());
		Game.WaitFor(() => SceneMgr.IsFading());
		Game.WaitScene("Stage01");

		Game.Boot(keepSave: true);
		Game.WaitScene("MainMenu");
		// Stage02 is reached through the StageLoading scene with the stage name set first. With
		// the boss off, standing at 39.69 lets the crusher kill the player within 300 frames, and
		// by then the crusher is past x 38.5.
		SceneMgr.SetStageName("Stage02");
		SceneMgr.LoadLevel("StageLoading");
		Game.WaitScene("Stage02");
		GameObject.Find("Boss").SetActive(false);
		Game.Place(39.69f, 0.01f);
		Game.WaitFor(() => P.IsDead(), 300);
		Assert.True(GameObject.Find("Crusher").transform.position.x > 38.5f);
	}
}
