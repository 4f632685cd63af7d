// Menus, loader, fades and unlocks.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Looks through the button's children by name and returns that child's Text, or null when no
	/// child has the name.
	/// </summary>
	static Text Label(Button b, string child)
	{
		for (int i = 0; i < b.transform.childCount; i++)
			if (b.transform.GetChild(i).name == child) return b.transform.GetChild(i).GetComponent<Text>();
		return null;
	}

	[Fact]
	public void NewGameLeadsToTheChaptersAndStagesWithTheirLocks()
	{
		Game.ToMenu();
		// On a fresh save the menu starts on New Game, and Countinue is not interactable.
		Assert.Equal("New Game", EventSystem.current.currentSelectedGameObject.name);
		Assert.False(Game.Button("Countinue").interactable);

		// Return is held for one frame so that the selected New Game fires through key input, not
		// a click.
		Host.PressKey(KeyCode.Return);
		Game.Frames(1);
		Host.ReleaseKey(KeyCode.Return);
		Game.WaitScene("ChSelMenu");
		Assert.True(Game.Button("Ch01").interactable);
		// Only the first chapter is open at the start.
		Assert.False(Game.Button("Ch02").interactable);

		Game.Click("Ch01");
		Game.WaitScene("Ch01");
		Button stage2 = Game.Button("Stage02");
		Assert.False(stage2.interactable);
		// A locked stage shows "locked" in its Stage label, and an open but unplayed stage shows
		// an empty Rank.
		Assert.Equal("locked", Label(stage2, "Stage").text);
		Assert.Equal(string.Empty, Label(Game.Button("Stage01"), "Rank").text);

		Game.Click("Back");
		Game.WaitScene("ChSelMenu");
		Game.Click("Back");
		Game.WaitScene("MainMenu");
		Game.Click("Quit");
		// Quit must raise the host's QuitRequested flag.
		Assert.True(Host.QuitRequested);
		Game.NoErrors();
	}

	[Fact]
	public void ClearingAStageOpensTheNextStageAndThenTheNextChapter()
	{
		Game.Boot();
		GameDB db = SceneMgr.GetGameDB();
		// Stages and chapters are looked up by the hash of their name.
		uint stage2 = Utility.generateHash("Stage02");
		Assert.True(SceneMgr.CheckUnlockedStage(Utility.generateHash("Stage01")));
		Assert.False(SceneMgr.CheckUnlockedStage(stage2));
		Assert.False(SceneMgr.CheckUnlockedChapter(Utility.generateHash("Ch02")));

		// A played score for Stage01 opens Stage02 but not Ch02. Once Stage02 also has one, Ch02
		// opens.
		db.setStageScore(new GameDB.stageScore { stageHashCode = Utility.generateHash("Stage01"), minSec = 30, isPlayed = true });
		Assert.True(SceneMgr.CheckUnlockedStage(stage2));
		Assert.False(SceneMgr.CheckUnlockedChapter(Utility.generateHash("Ch02")));

		db.setStageScore(new GameDB.stageScore { stageHashCode = stage2, minSec = 30, isPlayed = true });
		Assert.True(SceneMgr.CheckUnlockedChapter(Utility.generateHash("Ch02")));
		// Stage03 also needs a hat.
		uint stage3 = Utility.generateHash("Stage03");
		Assert.False(SceneMgr.CheckUnlockedStage(stage3));
		// A coin record from Stage01 with id 0 and type 0 is what opens Stage03 here.
		db.savData.coinData.Add(new GameDB.coinData { stageHashCode = Utility.generateHash("Stage01"), id = 0, type = 0 });
		Assert.True(SceneMgr.CheckUnlockedStage(stage3));
		// An unknown chapter hash reads as locked and does not throw.
		Assert.False(SceneMgr.CheckUnlockedChapter(Utility.generateHash("NoSuchChapter")));
		// The two scores give two cleared stages in Ch01.
		Assert.Equal(2, db.GetClearStageCnt(Utility.generateHash("Ch01")));
	}

	[Fact]
	public void ContinueTakesASavedGameBackToTheChapters()
	{
		// The score is saved, so the boot that keeps the save starts from a played game and the
		// menu selects Countinue.
		Game.Boot();
		SceneMgr.GetGameDB().setStageScore(new GameDB.stageScore { stageHashCode = Utility.generateHash("Stage01"), minSec = 30, isPlayed = true });
		SceneMgr.GetGameDB().save();
		Game.Boot(keepSave: true);
		Game.WaitScene("MainMenu");
		Assert.Equal("Countinue", EventSystem.current.currentSelectedGameObject.name);

		Game.Click("Countinue");
		Game.WaitScene("ChSelMenu");
		// The chapter select has a grounded player, and 120 frames later the scene has not moved
		// on.
		Assert.NotNull(Game.Player);
		Assert.True(Game.Player.isGroundedBySelf());
		Game.Frames(120);
		Assert.Equal("ChSelMenu", Game.Scene);
		Game.NoErrors();
	}

	[Fact]
	public void NewGameOverASavedGameAsksFirstThenWipesIt()
	{
		Game.Boot();
		// With a played score, New Game asks in a popup first, and Yes wipes the progress, so
		// checkPlaying is false in the chapter select.
		SceneMgr.GetGameDB().setStageScore(new GameDB.stageScore { stageHashCode = Utility.generateHash("Stage01"), minSec = 30, isPlayed = true });
		Game.WaitScene("MainMenu");
		Assert.True(GameObject.Find("Popup") == null);
		Game.Click("New Game");
		Assert.NotNull(GameObject.Find("Popup"));
		Game.Click("Yes");
		Game.WaitScene("ChSelMenu");
		Assert.False(SceneMgr.GetGameDB().checkPlaying());
	}

	[Fact]
	public void LeavingAStageForTheChapterAndComingBackKeepsOnePlayer()
	{
		Game.ToStage01();
		// Leaving through the pause menu and entering the stage again must not duplicate the kept
		// player or camera.
		Game.Tap(KeyCode.Escape);
		Game.Click("Back to Chapter");
		Game.WaitScene("Ch01");
		Assert.True(Game.Player.isGroundedBySelf());
		Game.Click("Stage01");
		Game.WaitScene("Stage01");
		Assert.Single(Object.FindObjectsOfType(typeof(Player3D)));
		Assert.Single(Object.FindObjectsOfType(typeof(Camera)));
		DontDestroyList kept = Game.Find<DontDestroyList>("DontDestroyList");
		// After the reload, the canvas of the third kept object points at the current main camera.
		Assert.True(kept.objList[2].GetComponent<Canvas>().worldCamera == Camera.main);
		Game.Tap(KeyCode.Escape);
		Game.Click("Back to Chapter");
		Game.WaitScene("Ch01");
		Game.Click("Back");
		Game.WaitScene("ChSelMenu");
		// Going back to the chapter select removes the player altogether.
		Assert.Empty(Object.FindObjectsOfType(typeof(Player3D)));
		Game.NoErrors();
	}

	[Fact]
	public void ASecondLoadDuringAFadeIsIgnored()
	{
		Game.ToMenu();
		// Two frames into the fade to Achievements, a second load of ChSelMenu is dropped, and 30
		// frames after arriving the scene is still Achievements.
		SceneMgr.LoadLevel("Achievements");
		Game.Frames(2);
		Assert.True(SceneMgr.IsFading());
		SceneMgr.LoadLevel("ChSelMenu");
		Game.WaitScene("Achievements");
		Game.Frames(30);
		Assert.Equal("Achievements", Game.Scene);
	}
}
