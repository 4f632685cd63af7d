// Tables, the info pak and texts per language; the CSV reader's rules.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class TablesTests
{
	[Fact]
	public void ThePakGivesChaptersStagesAndTextsInTheChosenLanguage()
	{
		Game.Boot();
		// The pak holds two chapters, and Stage02 belongs to Ch01 with a standard time of 40
		// seconds.
		Assert.Equal(2, SceneMgr.infoPak.chapterInfo.Count);
		Assert.Equal("Ch01", SceneMgr.StageName2ChapterName(Utility.generateHash("Stage02")));
		Assert.Equal(40f, SceneMgr.GetStageInfo(Utility.generateHash("Stage02")).standardSec);

		// GetText reads the language saved in the options, so changing it swaps text 33 from
		// English to German at once.
		SceneMgr.GetGameDB().savData.options.language = (int)SceneMgr.GameLanguage.English;
		Assert.Equal("VSync On", SceneMgr.GetText(33));
		SceneMgr.GetGameDB().savData.options.language = (int)SceneMgr.GameLanguage.German;
		Assert.Equal("VSync an", SceneMgr.GetText(33));
		Assert.Equal("日本語", SceneMgr.GetLanguageName((int)SystemLanguage.Japanese));
		// An unknown text ID gives an empty string.
		Assert.Equal(string.Empty, SceneMgr.GetText(9999));
		Game.NoErrors();
	}

	[Fact]
	public void GameAndUITextsTakeTheLanguagesTextFontAndSpacing()
	{
		Game.ToMenu();
		// Japanese is set before Stage01 is loaded through StageLoading, so the hint gets the
		// Japanese text and the Japanese game font.
		SceneMgr.GetGameDB().savData.options.language = (int)SceneMgr.GameLanguage.Japanese;
		SceneMgr.SetStageName("Stage01");
		SceneMgr.LoadLevel("StageLoading");
		Game.WaitScene("Stage01");
		TextMesh hint = Game.Find<TextMesh>("Hint");
		Assert.Equal("スイッチを踏んで色を変えよう", hint.text);
		Assert.Equal("Game Japanese", hint.font.name);
		// After 30 frames the hint's alpha lies between 0.7 and 1, so it has faded in.
		Game.Frames(30);
		Assert.InRange(hint.GetComponent<Renderer>().material.color.a, 0.7f, 1f);

		SceneMgr.LoadLevel("Achievements");
		Game.WaitScene("Achievements");
		UnityEngine.UI.Text title = GameObject.Find("start").transform.Find("Title").GetComponent<UnityEngine.UI.Text>();
		Assert.Equal("はじめの一歩", title.text);
		// UI texts take the language's UI font and a line spacing of 1.2.
		Assert.Equal("UI Japanese", title.font.name);
		Assert.Equal(1.2f, title.lineSpacing);
	}

	[Fact]
	public void MenuLabelsAndThePopupQuestionAreTextsOfTheSavedLanguage()
	{
		Game.Boot();
		SceneMgr.GetGameDB().savData.options.language = (int)SceneMgr.GameLanguage.French;
		// The played score makes New Game open the popup, whose question and font are in French
		// too.
		SceneMgr.GetGameDB().setStageScore(new GameDB.stageScore { stageHashCode = Utility.generateHash("Stage01"), minSec = 30, isPlayed = true });
		Game.WaitScene("MainMenu");
		string[] labels = Array.ConvertAll(new[] { "New Game", "Countinue", "Achievements", "Quit" },
			n => Game.Button(n).transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(new[] { "Nouvelle partie", "Continuer", "Succès", "Quitter" }, labels);
		Game.Click("New Game");
		UnityEngine.UI.Text question = Game.Find<UnityEngine.UI.Text>("Question");
		Assert.Equal("Effacer la progression et commencer une nouvelle partie ?", question.text);
		Assert.Equal("UI French", question.font.name);
		Game.NoErrors();
	}

	[Fact]
	public void TheShippedPakIsWhatLoadDBMakesFromTheShippedTables()
	{
		Game.Boot();
		SceneMgr.InfoPak shipped = SceneMgr.infoPak;
		// The pak is emptied before LoadDB so the rebuilt tables can be compared field by field
		// with the shipped ones. LoadDB also writes info.bytes.
		SceneMgr.infoPak = new SceneMgr.InfoPak();
		SceneMgr.LoadDB();
		SceneMgr.InfoPak made = SceneMgr.infoPak;
		Assert.Equal(shipped.chapterInfo, made.chapterInfo);
		Assert.Equal(shipped.stageInfo, made.stageInfo);
		Assert.Equal(shipped.textInfo, made.textInfo);
		Assert.Equal(shipped.langMap, made.langMap);
		Assert.True(File.Exists(Path.Combine(Game.SaveDir, "info.bytes")));
	}

	[Fact]
	public async System.Threading.Tasks.Task TheReaderSplitsOnTabsKeepsQuotedTabsAndQuotesAndDropsTheHeader()
	{
		// A fresh temp folder for each run keeps the file apart from other runs.
		string dir = Path.Combine(Path.GetTempPath(), "cs2-csv-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// The file holds a header, then a quoted tab, doubled quotes inside quotes, and a quote
		// closed before y.
		File.WriteAllText(Path.Combine(dir, "t.txt"), "id\tname\r\n1\t\"a\tb\"\r\n2\t\"say \"\"hi\"\"\"\r\n3\t\"x\"y\r\n");
		string old = Resources.folder;
		// Resources.folder points at the temp folder and is restored in finally, so other tests
		// read the real tables even if this one fails.
		Resources.folder = dir;
		// The read runs on the thread pool with a 5 s limit, so a reader that never returns fails
		// the test and doesn't hang it.
		try
		{
			// A quote closed before an ordinary character once left the reader spinning.
			List<List<string>> rows = await System.Threading.Tasks.Task.Run(() => CSVLoader.ReadEx("t", true)).WaitAsync(TimeSpan.FromSeconds(5));
			Assert.Equal(3, rows.Count);
			// The quoted tab stays in the field, "" becomes one quote, and "x"y joins to xy.
			// Without dropping the header there are 4 rows.
			Assert.Equal(new[] { "1", "a\tb" }, rows[0]);
			Assert.Equal(new[] { "2", "say \"hi\"" }, rows[1]);
			Assert.Equal(new[] { "3", "xy" }, rows[2]);
			Assert.Equal(4, CSVLoader.ReadEx("t", false).Count);
		}
		finally { Resources.folder = old; }
	}
}
