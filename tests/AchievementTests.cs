// Achievements, their popup queue, the achievements screen and the Steam stand-in.
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementTests
{
	[Fact]
	public void StartingTheFirstStageUnlocksAnAchievementShownInThePopupAndTheScreen()
	{
		Game.ToStage01();
		GameDB db = SceneMgr.GetGameDB();
		Assert.True(db.checkAchievement((short)Achievements.achievementsList.start));
		Assert.Equal("First Steps", Game.Find<Text>("Title").text);
		bool achieved;
		SteamUserStats.GetAchievement("start", out achieved);
		Assert.True(achieved);

		SceneMgr.LoadLevel("Achievements");
		Game.WaitScene("Achievements");
		Assert.Equal("12.50%", Game.Find<Text>("Rate").text);
		Transform start = GameObject.Find("start").transform;
		Assert.Equal("Unlocked", start.Find("State").GetComponent<Text>().text);
		Assert.Equal("Start the first stage", start.Find("Desc").GetComponent<Text>().text);
		Assert.Equal("Locked", GameObject.Find("ending").transform.Find("State").GetComponent<Text>().text);
		// The screen opens with Prev selected, so Return through the input module would also lead
		// back to the menu.
		Assert.Equal("Prev", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
		Game.Click("Prev");
		Game.WaitScene("MainMenu");
		Game.NoErrors();
	}

	[Fact]
	public void ThePopupShowsOneAchievementAtATime()
	{
		Game.ToMenu();
		GameDB db = SceneMgr.GetGameDB();
		Text title = db.achievePopup.titleText;
		Assert.True(db.setAchievement((short)Achievements.achievementsList.ch01Clear));
		// Setting an achievement that is already unlocked returns false, so only the two distinct
		// unlocks reach the popup.
		Assert.False(db.setAchievement((short)Achievements.achievementsList.ch01Clear));
		Assert.True(db.setAchievement((short)Achievements.achievementsList.ending));
		// Each frame advances 1/60 s: after 2 frames the first popup shows, after 32 (about 0.53
		// s) it still shows, and by 72 (1.2 s) the second has replaced it.
		Game.Frames(2);
		Assert.Equal("Chapter 1 Cleared", title.text);
		Game.Frames(30);
		Assert.Equal("Chapter 1 Cleared", title.text);
		Game.Frames(40);
		Assert.Equal("The End", title.text);
	}

	[Fact]
	public void WithoutSteamRunningNothingIsUnlocked()
	{
		Game.ToMenu();
		Object.Destroy(GameObject.Find("SteamManager"));
		// One frame lets the destroyed SteamManager go before the achievement calls, which then
		// neither unlock nor report the achievement.
		Game.Frames(1);
		Assert.False(SceneMgr.GetGameDB().setAchievement((short)Achievements.achievementsList.start));
		Assert.False(SceneMgr.GetGameDB().checkAchievement((short)Achievements.achievementsList.start));
	}

	[Fact]
	public void ANewBestTimeGoesToTheStageLeaderboardWhenAllowed()
	{
		Game.ToStage01();
		StartPoint sp = Game.Find<StartPoint>("StartPoint");
		sp.currentSec = 12.3456f;
		sp.UpdateScore();
		Time.timeScale = 0f;
		SceneMgr.LoadLevel("MainMenu");
		Game.WaitScene("MainMenu");
		int score;
		Assert.True(SteamUserStats.GetLeaderboardScore("Stage01", out score));
		// The 12.3456 s best reaches the Stage01 board once the stage is left, as 12346: the
		// seconds times 1000, rounded from 12345.6.
		Assert.Equal(12346, score);

		Game.ToStage01();
		// With leaderboards off in the options, the 10 s best of this new run is not posted and
		// the board reports no Stage01 score at all.
		SceneMgr.GetGameDB().savData.options.enableLeaderboards = false;
		sp = Game.Find<StartPoint>("StartPoint");
		sp.currentSec = 10f;
		sp.UpdateScore();
		SceneMgr.LoadLevel("MainMenu");
		Game.WaitScene("MainMenu");
		Assert.False(SteamUserStats.GetLeaderboardScore("Stage01", out score));
	}
}
