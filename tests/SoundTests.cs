// Music per chapter, BGMSelector, sound effects and volumes.
using UnityEngine;
using Xunit;

public class SoundTests
{
	[Fact]
	public void EachPlacePlaysItsMusicAndEffectsPlayAtTheSavedVolume()
	{
		Game.ToMenu();
		AudioSource bgm = SceneMgr.GetBGMMgr();
		Assert.Equal("Menu Theme", bgm.clip.name);
		Assert.True(bgm.isPlaying);

		BGMSelector selector = Game.Find<BGMSelector>("BGMSelector");
		// Track03 switches the music to the ending theme, and None stops playback and clears the
		// clip.
		selector.Play(BGMSelector.BGMTrack.Track03);
		Assert.Equal("Ending Theme", bgm.clip.name);
		selector.Volume(0.4f);
		Assert.Equal(0.4f, bgm.volume);
		selector.Play(BGMSelector.BGMTrack.None);
		Assert.False(bgm.isPlaying);
		Assert.Null(bgm.clip);

		// The effect volume is stored in the options and set on the effect source, and Cancel
		// plays the clip named cancel.
		SceneMgr.SetSfxVolume(0.3f);
		Assert.Equal(0.3f, SceneMgr.GetGameDB().savData.options.sfxVolume);
		SceneMgr.SfxPlay(SfxList.Sfx.Cancel);
		Assert.Equal("cancel", SceneMgr.GetSfxMgr().lastOneShot.name);
		Assert.Equal(0.3f, SceneMgr.GetSfxMgr().volume);

		// Stage03 plays the chapter 2 theme.
		Game.ToStage("Stage03");
		Assert.Equal("Chapter 2 Theme", SceneMgr.GetBGMMgr().clip.name);
		Game.NoErrors();
	}
}
