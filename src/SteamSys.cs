using UnityEngine;
using Steamworks;

/// <summary>
/// Hands the player's achievements and best times to Steam.
/// </summary>
public class SteamSys : MonoBehaviour
{
	private StartPoint startPoint = null;

	/// <summary>
	/// Copies the achievements held in the save data to Steam.
	/// </summary>
	public void UpdateAchievements()
	{
		if ( !SteamManager.Initialized ) {
			return;
		}

		GameDB gameDB = SceneMgr.GetGameDB();
		if ( gameDB == null || gameDB.savData == null || gameDB.savData.achievements == null ) {
			return;
		}

		for ( int i = 0; i < gameDB.savData.achievements.Count; i++ ) {
			GameDB.achievement ach = (GameDB.achievement)gameDB.savData.achievements[ i ];
			SteamUserStats.SetAchievement( ( (Achievements.achievementsList)ach.id ).ToString() );
		}
		SteamUserStats.StoreStats();
	}

	/// <summary>
	/// Called when a stage starts and when it goes away; a new best time is posted to the stage's
	/// leaderboard.
	/// </summary>
	public void setStartPoint( StartPoint sp )
	{
		if ( sp == null ) {
			return;
		}

		if ( sp.CheckNewHighScore() ) {
			PostScore( sp );
		}
		startPoint = sp;
	}

	void PostScore( StartPoint sp )
	{
		if ( !SteamManager.Initialized ) {
			return;
		}

		GameDB gameDB = SceneMgr.GetGameDB();
		if ( gameDB == null || gameDB.savData == null || !gameDB.savData.options.enableLeaderboards ) {
			return;
		}

		int score = sp.GetScoreForLeaderboards();
		if ( score > sp.GetEpsSec() ) {
			return;
		}

		string board = string.IsNullOrEmpty( sp.stageInfo.stageName ) ? SceneMgr.GetLevelName() : sp.stageInfo.stageName;
		SteamUserStats.UploadLeaderboardScore( board, score );
	}
}
