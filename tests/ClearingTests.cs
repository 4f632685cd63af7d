// Coins, gates, the clear menu, best times and ranks, the final switch.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ClearingTests
{
	/// <summary>
	/// Reads the Text of the named object's first child, where these clear-menu labels keep their
	/// value.
	/// </summary>
	static string ChildText(string parent)
	{
		return GameObject.Find(parent).transform.GetChild(0).GetComponent<Text>().text;
	}

	[Fact]
	public void ACoinAndTheGateGiveTheClearMenuWithTimeRankAndBest()
	{
		Game.ToStage01();
		StartPoint sp = Game.Find<StartPoint>("StartPoint");
		// Place sets the player on the ground line (y 0.01) and runs a frame; 20 frames of D then
		// walk right for a third of a second, far enough to pick up the coin.
		Game.Place(10.2f, 0.01f);
		Host.PressKey(KeyCode.D);
		Game.Frames(20);
		Host.ReleaseKey(KeyCode.D);
		Assert.True(GameObject.Find("Coin") == null);
		Assert.Equal(1, sp.GetCoinCnt());

		Game.Place(30.9f, 0.01f);
		Host.PressKey(KeyCode.D);
		// Walks right from x 30.9 for up to 120 frames (2 s) until reaching the gate opens the
		// clear menu.
		Game.WaitFor(() => Game.Player.isActiveClearMenu(), 120);
		Host.ReleaseKey(KeyCode.D);
		Assert.Equal(0f, Time.timeScale);
		// Boot sets the invariant culture, so "#,#0.000" turns for example 12.3456 into "12.346",
		// shown against the 20 s par as "12.346/20.000".
		Assert.Equal(sp.currentSec.ToString("#,#0.000") + "/20.000", ChildText("User Clear Time"));
		Assert.Equal("★★★★★", ChildText("User Grade"));
		Assert.NotNull(GameObject.Find("New Best"));
		Assert.NotNull(GameObject.Find("Item"));
		Assert.Equal("Next", EventSystem.current.currentSelectedGameObject.name);

		GameDB db = SceneMgr.GetGameDB();
		// The clear saves the exact best time, the coin under chapter index 0, and the hash of
		// Ch01 as the chapter played last.
		Assert.Equal(sp.currentSec, db.getStageScore("Stage01").minSec);
		Assert.Equal(1, db.getCoinCnt(0));
		Assert.Equal(Utility.generateHash("Ch01"), db.GetRecentlyPlayedChHashCode());

		Game.Click("Next");
		Game.WaitScene("Stage02");
		// The coin taken in Stage01 carries into the next stage's hat counter.
		Assert.Equal("1", Game.Find<Text>("HatCounter").text);
		Assert.Equal("1-2 Hazards", Game.Find<Text>("Stage Title").text);
		Game.NoErrors();
	}

	[Fact]
	public void TheBestTimeIsKeptAndCoinsCountOnce()
	{
		Game.ToStage01();
		StartPoint sp = Game.Find<StartPoint>("StartPoint");
		sp.AddItem(new GameDB.coinData { id = 0, type = 0 });
		sp.AddItem(new GameDB.coinData { id = 0, type = 0 });
		Assert.Equal(1, sp.GetCoinCnt());
		sp.currentSec = 15f;
		Assert.True(sp.UpdateScore());
		// A slower 18 s run is no new best: UpdateScore returns false and the 15 s record stays.
		sp.currentSec = 18f;
		Assert.False(sp.UpdateScore());
		Assert.Equal(15f, SceneMgr.GetGameDB().getStageScore("Stage01").minSec);
		sp.currentSec = 11f;
		Assert.True(sp.UpdateScore());
		Assert.Equal(11f, SceneMgr.GetGameDB().getStageScore("Stage01").minSec);
		// After two saved bests the coin added twice is still counted once in the save.
		Assert.Equal(1, SceneMgr.GetGameDB().getCoinCnt(0));
	}

	[Fact]
	public void AClearIsSavedInAStageWithNoAchievementsObject()
	{
		Game.ToStage("Stage01");
		Object.Destroy(GameObject.Find("Achievements"));
		SceneMgr.RestartLevel();
		// Waits for the fade to begin first; Stage01 is still the active scene and not fading
		// here, so WaitScene alone would return at once.
		Game.WaitFor(() => SceneMgr.IsFading());
		Game.WaitScene("Stage01");
		StartPoint sp = Game.Find<StartPoint>("StartPoint");
		sp.currentSec = 15f;
		Assert.True(sp.UpdateScore());
		sp.currentSec = 11f;
		Assert.True(sp.UpdateScore());
		Assert.Equal(11f, SceneMgr.GetGameDB().getStageScore("Stage01").minSec);
	}

	[Fact]
	public void RanksChangeAtTheirThresholds()
	{
		// With a 20 s par: 20 gives 5 stars, 20.01 to 26 give 4, 26.1 and 34 give 3, 44 gives 2,
		// and 44.1 drops to 1.
		Assert.Equal(5, StartPoint.GetScore(20f, 20f));
		Assert.Equal(4, StartPoint.GetScore(20.01f, 20f));
		Assert.Equal(4, StartPoint.GetScore(26f, 20f));
		Assert.Equal(3, StartPoint.GetScore(26.1f, 20f));
		Assert.Equal(2, StartPoint.GetScore(44f, 20f));
		Assert.Equal(1, StartPoint.GetScore(44.1f, 20f));
		Assert.Equal("★★★", StartPoint.GetScoreString(34f, 20f));
	}

	[Fact]
	public void AStageButtonShowsTheRankAndTheHatsItNeeds()
	{
		Game.Boot();
		GameDB db = SceneMgr.GetGameDB();
		// The scores and coin go into the save right after boot, before the menu and chapter
		// scenes that show them load; stages are keyed by the hash of their name.
		db.setStageScore(new GameDB.stageScore { stageHashCode = Utility.generateHash("Stage01"), minSec = 25f, isPlayed = true });
		db.setStageScore(new GameDB.stageScore { stageHashCode = Utility.generateHash("Stage02"), minSec = 30f, isPlayed = true });
		db.AddItem(new GameDB.coinData { id = 0, type = 0 });
		Game.WaitScene("MainMenu");
		SceneMgr.LoadLevel("Ch01");
		Game.WaitScene("Ch01");
		// 25 s against Stage01's 20 s par falls in the 4-star band checked in
		// RanksChangeAtTheirThresholds.
		Assert.Equal("★★★★", Game.Button("Stage01").transform.Find("Rank").GetComponent<Text>().text);
		SceneMgr.LoadLevel("Ch02");
		Game.WaitScene("Ch02");
		Transform stage3 = Game.Button("Stage03").transform;
		// Stage03 shows the one coin held against the one it needs, and is open.
		Assert.Equal("1/1", stage3.Find("Item").GetComponent<Text>().text);
		Assert.Equal("open", stage3.Find("Stage").GetComponent<Text>().text);
	}

	[Fact]
	public void TheFinalSwitchSavesAndGoesBackToTheChapter()
	{
		Game.ToStage("Stage03");
		Game.Place(9f, 0.01f);
		Host.PressKey(KeyCode.D);
		// The switch at x 9 slows time below 1 within 120 frames; the ending theme plays and the
		// game returns to Ch02 by itself, with the player gone and time back at 1.
		Game.WaitFor(() => Time.timeScale < 1f, 120);
		Host.ReleaseKey(KeyCode.D);
		Assert.Equal("Ending Theme", SceneMgr.GetBGMMgr().clip.name);
		Game.WaitScene("Ch02");
		Assert.NotNull(SceneMgr.GetGameDB().getStageScore("Stage03"));
		Assert.True(GameObject.Find("Player") == null);
		Assert.Equal(1f, Time.timeScale);
		Game.NoErrors();
	}
}
