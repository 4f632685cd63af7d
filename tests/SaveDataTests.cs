// Boot and save data (GameDB), and the save and key file rules.
using System.IO;
using InControl;
using UnityEngine;
using Xunit;

public class SaveDataTests
{
	/// <summary>
	/// Fetched on each use, so reads after a boot go to whatever GameDB SceneMgr holds at that
	/// point.
	/// </summary>
	static GameDB DB { get { return SceneMgr.GetGameDB(); } }

	[Fact]
	public void BootMakesTheSaveAndKeyFilesAndKeepsProgressUntilNewGame()
	{
		Game.Boot();
		// A first boot writes game.sav and game.imp and takes the language from the system one.
		// With no progress yet, checkPlaying is false.
		Assert.True(File.Exists(Path.Combine(Game.SaveDir, "game.sav")));
		Assert.True(File.Exists(Path.Combine(Game.SaveDir, "game.imp")));
		Assert.Equal(SceneMgr.GetGameLangID((int)Application.systemLanguage), DB.savData.options.language);
		Assert.False(DB.checkPlaying());

		// One death, a Stage01 time of 12.5, one normal coin and Ch01 as the recent chapter are
		// saved, then read back after a boot.
		DB.AddDeadCount();
		DB.setStageScore(new GameDB.stageScore { stageHashCode = Utility.generateHash("Stage01"), minSec = 12.5f, isPlayed = true });
		DB.AddItem(new GameDB.coinData { id = 0, type = GameDB.normalType, stageHashCode = Utility.generateHash("Stage01") });
		SceneMgr.SetChapterName("Ch01");
		DB.save();

		Game.Boot(keepSave: true);
		Assert.Equal(1u, DB.savData.deadCount);
		Assert.Equal(12.5f, DB.getStageScore("Stage01").minSec);
		Assert.Equal(1, DB.getCoinCnt(GameDB.normalType));
		Assert.Equal(Utility.generateHash("Ch01"), DB.GetRecentlyPlayedChHashCode());
		Assert.True(DB.checkPlaying());

		// After resetGameData and a boot there is no play, no coin, and the recent chapter hash is
		// 0.
		DB.resetGameData();
		Game.Boot(keepSave: true);
		Assert.False(DB.checkPlaying());
		Assert.Equal(0, DB.getCoinCnt(GameDB.normalType));
		Assert.Equal(0u, DB.GetRecentlyPlayedChHashCode());
		Game.NoErrors();
	}

	[Fact]
	public void ADamagedSaveFileIsReplacedWithANewGame()
	{
		Game.Boot();
		string sav = Path.Combine(Game.SaveDir, "game.sav");
		// 64 bytes of filler overwrite the save so that it can't be read as one.
		byte[] junk = new byte[64];
		for (int i = 0; i < junk.Length; i++) junk[i] = (byte)(i * 7);
		File.WriteAllBytes(sav, junk);

		// Booting on the damaged file gives rebuilt options and rewrites the file.
		Game.Boot(keepSave: true);
		Assert.NotNull(DB.savData.options);
		Assert.Equal(779943936, DB.savData.options.param);
		Assert.NotEqual(junk, File.ReadAllBytes(sav));
		Game.NoErrors();
	}

	[Fact]
	public void OptionsThatNoLongerFitTheScreenAreResetAndSaved()
	{
		Game.Boot();
		// Index 99 matches no resolution, so the boot resets it to 0.
		DB.savData.options.resolution = 99;
		DB.save();
		Game.Boot(keepSave: true);
		Assert.Equal(0, DB.savData.options.resolution);
		Assert.False(DB.checkOptions(false));
	}

	[Fact]
	public void TheKeyFileKeepsBindingsAndADamagedOneGivesTheDefaults()
	{
		Game.Boot();
		// saveInput writes the jump binding to the key file alone, and it survives a boot. A key
		// file of plain text gives the default jump instead.
		DB.GetInputData().jump = Key.J;
		DB.saveInput();
		Game.Boot(keepSave: true);
		Assert.Equal(Key.J, DB.GetInputData().jump);

		File.WriteAllText(Path.Combine(Game.SaveDir, "game.imp"), "not a key file");
		Game.Boot(keepSave: true);
		Assert.Equal(DB.GetDefaultInputData().jump, DB.GetInputData().jump);
		Game.NoErrors();
	}
}
