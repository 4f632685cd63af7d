/*
 * Records stage-based achievements in GameDB by matching a stage name against names set in the
 * inspector. UpdateAchievements checks the chapter-clear names when stageClearStep is true, and
 * otherwise the start and ending names. It then asks SteamSys to sync if one was found, and saves
 * only when both an achievement was set and the caller asked for a save. Awake must have run
 * first, since it fetches gameDB and steamSys.
 */
using UnityEngine;

public class Achievements : MonoBehaviour
{
	/// <summary>
	/// Each value cast to short is the stored achievement ID: start is 0, ch01Clear 1 through
	/// ch06Clear 6, ending 7, so reordering these changes saved IDs.
	/// </summary>
	public enum achievementsList : int {
            start,          // スタートステージ
            ch01Clear,
            ch02Clear,
            ch03Clear,
            ch04Clear,
            ch05Clear,
            ch06Clear,
            ending          // エンディングステージ
	}

	private GameDB gameDB;
	private SteamSys steamSys;

	public string levelNameOfStart = string.Empty;
	public string levelNameOfCh01Clear = string.Empty;
	public string levelNameOfCh02Clear = string.Empty;
	public string levelNameOfCh03Clear = string.Empty;
	public string levelNameOfCh04Clear = string.Empty;
	public string levelNameOfCh05Clear = string.Empty;
	public string levelNameOfCh06Clear = string.Empty;
	public string levelNameOfEnding = string.Empty;

	public void Awake()
	{
		gameDB = SceneMgr.GetGameDB ();
		GameObject ssys = GameObject.Find ("SteamSys");
		// steamSys stays null when no object named "SteamSys" exists, and the sync below is then
		// skipped.
		if (ssys != null) steamSys = ssys.GetComponent<SteamSys> ();
	}

	public bool UpdateAchievements( bool save, bool stageClearStep, string stageName )
	{
		bool updated = false;

		// Names are compared in order, so if two fields hold the same stage name only the first
		// match is recorded.
		if (stageClearStep) {
			if (levelNameOfCh01Clear == stageName) {
				// updated takes whatever setAchievement returns; it decides the save below and is
				// the method's result.
				updated = gameDB.setAchievement ((short)achievementsList.ch01Clear);
			} else if (levelNameOfCh02Clear == stageName) {
				updated = gameDB.setAchievement ((short)achievementsList.ch02Clear);
			} else if (levelNameOfCh03Clear == stageName) {
				updated = gameDB.setAchievement ((short)achievementsList.ch03Clear);
			} else if (levelNameOfCh04Clear == stageName) {
				updated = gameDB.setAchievement ((short)achievementsList.ch04Clear);
			} else if (levelNameOfCh05Clear == stageName) {
				updated = gameDB.setAchievement ((short)achievementsList.ch05Clear);
			} else if (levelNameOfCh06Clear == stageName) {
				updated = gameDB.setAchievement ((short)achievementsList.ch06Clear);
			}
		} else {
			if (levelNameOfStart == stageName) {		// スタートステージ
				updated = gameDB.setAchievement ((short)achievementsList.start);
			} else if (levelNameOfEnding == stageName) {	// エンディングステージ
				updated = gameDB.setAchievement ((short)achievementsList.ending);
			}
		}

		// The sync runs on every call, including calls where no name matched.
		if (steamSys != null) steamSys.UpdateAchievements ();

		// Example: a match with save false records the ID in gameDB but leaves writing to the
		// caller.
		if (updated && save) {
			gameDB.save ();
		}

		return updated;
	}
}
