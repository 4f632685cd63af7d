/*
 * Sets up a level when it loads, then times and scores the run. Awake records the stage and
 * chapter, hooks into achievement and Steam objects found by name, and snaps itself to the ground
 * to place the player. It also applies the colour set to the camera and scene, and shows or hides
 * the timer and panels according to stageMode. Update counts scaled play time and colours the
 * timer, while collected coins gather in coinData. UpdateScore writes the time, coins, chapter and
 * achievements to GameDB, and the static rank helpers turn a time ratio into one to five stars.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartPoint : MonoBehaviour {

	private const float maxSec = 999.999f; //ゲーム内でカウントされる上限
	private const float epsSec = 1100f; //リーダーボードの上限

	private static float goodRankTime = 2.2f;  //２段階目のランクまでの時間 (標準タイムに対する時間)
	public const float timePerOfSRank = 1.0000001f; //５段階目のランクまでの時間 (標準タイムに対するタイム)

	public bool playerRight = true;

	public int colorIndex = 3;
	public Color[] Colors;

	public bool stageMode = true;

	public LayerMask whatIsGround;

	private Color badRankColor = new Color (1.0f, 68.0f/255.0f, 68.0f/255.0f);

	public float currentSec;
	/// <summary>
	/// Created in Awake. AddItem keeps one entry per id-and-type pair and ignores repeats.
	/// </summary>
	public ArrayList coinData;

	public SceneMgr.StageInfo stageInfo;
	private GameDB.stageScore stageScr;

	public Text timerChecker;
	private bool newHighScore;

	private GameDB gameDB;

	private Achievements achievements;
	private SteamSys steamSys;

	private void ResetScore() {
		currentSec = 0;
	}
	
	public bool CheckNewHighScore() {
		return newHighScore;
	}
	
	public void AddItem(GameDB.coinData data) {
		for (int i = 0; i < coinData.Count; i++) {
			if (((GameDB.coinData)coinData[i]).id == data.id &&
				((GameDB.coinData)coinData[i]).type == data.type) {
				return;
			}
		}
		
		coinData.Add(data);
	}

	public int GetEpsSec() {
		// Converts to milliseconds rounded to the nearest value: 1100 s gives 1100000, and
		// GetMaxSec turns 999.999 into 999999.
		return (int)Mathf.Floor(epsSec*1000.0f+0.5f);
	}

	public int GetMaxSec() {
		return (int)Mathf.Floor(maxSec*1000.0f+0.5f);
	}

	public int GetCoinCnt() {
		return coinData.Count;
	}
		
	/// <summary>
	/// Ratio of run time to the stage's standard time. A zero stdSec yields infinity, or NaN at
	/// zero time, and both rank as one star below.
	/// </summary>
	public static float GetFinishedTime(float currentSec, float stdSec) {
		return currentSec / stdSec;
	}

	public static string GetScoreString(float currentSec, float stdSec) {
		float rate = GetFinishedTime (currentSec, stdSec);
		string rankStr = "★";
		// Bands on the ratio: five stars up to just over 1.0, then four up to 1.3, three up to
		// 1.7, two up to 2.2, and one above that. For example, 24 s on a 20 s stage is 1.2, which
		// gives four stars.
		if (rate <= timePerOfSRank) {
			rankStr = "★★★★★";
		} else if (rate <= 1.3f) {
			rankStr = "★★★★";
		} else if (rate <= 1.7f) {
			rankStr = "★★★";
		} else if (rate <= goodRankTime) {
			rankStr = "★★";
		} else {
			rankStr = "★";
		}

		return rankStr;
	}

	/// <summary>
	/// Uses the same bands as GetScoreString, returned as a number.
	/// </summary>
	public static int GetScore(float currentSec, float stdSec) {
		float rate = GetFinishedTime (currentSec, stdSec);
		int rank = 1;
		if (rate <= timePerOfSRank) {
			rank = 5;
		} else if (rate <= 1.3f) {
			rank = 4;
		} else if (rate <= 1.7f) {
			rank = 3;
		} else if (rate <= goodRankTime) {
			rank = 2;
		}
		
		return rank;
	}

	public bool UpdateScore() {
		if (gameDB == null) {
			return false;
		}

		newHighScore = false;
		// No saved record means a first clear. The record is created with this time, every coin is
		// added, and the run counts as a new best.
		if (stageScr == null) {
			stageScr = new GameDB.stageScore();
			stageScr.isPlayed = true;
			// The hash of the level name keys the record.
			stageScr.stageHashCode = Utility.generateHash (SceneMgr.GetLevelName ());
			stageScr.minSec = currentSec;

			for (int i = 0; i < coinData.Count; i++) {
				gameDB.AddItem ((GameDB.coinData)coinData [i]);
			}

			gameDB.setStageScore (stageScr);

			gameDB.SetRecentlyPlayedChapter (SceneMgr.GetChapterName ());

			if (achievements != null)
				achievements.UpdateAchievements (false, true, SceneManager.GetActiveScene ().name);

			// A first clear always saves.
			gameDB.save ();

			newHighScore = true;
		} else {
			// Later clears save only if something changed: a faster time, any coins this run, a
			// death-count update, a different recent chapter, or achievements reporting a change.
			bool save = false;

			bool backupScore = false;
			//保存されているスコアより良い時は更新
			if (stageScr.minSec > currentSec) {
				stageScr.minSec = currentSec;

				backupScore = true;
				newHighScore = true;
			}

			//所持しているコインより新しく取得したコインデータが多い場合に更新
			if (coinData.Count > 0) {
				for (int i = 0; i < coinData.Count; i++) {
					gameDB.AddItem ((GameDB.coinData)coinData [i]);
				}

				save = true;
			}

			if (backupScore ) {
				gameDB.setStageScore (stageScr);
				save = true;
			}

			//死亡数更新
			if (gameDB.updateDeadCount) {
				save = true;
			}

			//プレイ章更新
			string chapterName = SceneMgr.GetChapterName ();
			// Empty chapter names are not recorded.
			if (chapterName != string.Empty && gameDB.savData.recentlyChHashCode != Utility.generateHash (chapterName)) {
				gameDB.SetRecentlyPlayedChapter (SceneMgr.GetChapterName ());
				save = true;
			}

			if (achievements != null && achievements.UpdateAchievements (false, true, SceneManager.GetActiveScene ().name)) {
				save = true;
			}

			//保存
			if (save) {
				gameDB.save ();
			}

		}

		// The flag stays readable through CheckNewHighScore until the next call.
		return newHighScore;
	}

	void OnDestroy()
	{
		if (steamSys != null) {
			// Hands itself to SteamSys again while being destroyed, as Awake did at start.
			steamSys.setStartPoint (this);
		}
	}

	public int GetScoreForLeaderboards()
	{
		// Returns milliseconds, rounded: 12.3456 s gives 12346.
		return (int)Mathf.Floor (currentSec * 1000.0f + 0.5f);
	}

	// Use this for initialization
	void Awake () {
		if (stageMode) {
			SceneMgr.SetStageName (SceneManager.GetActiveScene ().name);
		}

		// stageInfo is looked up by the scene-name hash whether or not stageMode is set; Update
		// relies on it for the timer colours.
		stageInfo = SceneMgr.GetStageInfo (Utility.generateHash (SceneManager.GetActiveScene ().name));

		if (stageMode) {
			string currentChapterName = SceneMgr.GetChapterName (stageInfo.chapterID);
			SceneMgr.SetChapterName (currentChapterName);

			//BGM未設定ならステージ指定のBGMを再生
			if (GameObject.Find ("BGMSelector") == null) {
				SceneMgr.BGMPlayForTheStage (currentChapterName);
			}
		}


		{
			GameObject achvObj = GameObject.Find ("Achievements");
			if (achvObj != null) {
				achievements = achvObj.GetComponent<Achievements> ();
				if (achievements != null) {
					// Called with (true, false) at load; UpdateScore calls it with (false, true).
					achievements.UpdateAchievements (true, false, SceneManager.GetActiveScene ().name);
				}
			}
		}

		{
			GameObject steamObj = GameObject.Find ("SteamSys");
			if (steamObj != null) {
				steamSys = steamObj.GetComponent<SteamSys> ();
				if (steamSys != null) {
					steamSys.setStartPoint (this);
				}
			}
		}

		SceneMgr.CalcBoundaryOfMap ();

		// Reset on every load, so coins never carry over. It must exist before any AddItem call.
		coinData = new ArrayList ();

		gameDB = SceneMgr.GetGameDB ();
		if (gameDB != null) {
			// stageScr stays null when no record exists, which UpdateScore treats as a first
			// clear.
			stageScr = gameDB.getStageScore (SceneMgr.GetLevelName ());
		}


		// Stays black unless the colour set supplies an entry at a valid colorIndex.
		Color bgColor = Color.black;
		CoreValues coreValues = SceneMgr.GetCoreValues();
		if (coreValues != null) {
			Colors = coreValues.GetColorSet ();
			if (Colors != null && colorIndex >= 0 && colorIndex < Colors.Length) {
				bgColor = Colors [colorIndex];
			}
		}

		GameObject playerObj = SceneMgr.GetPlayerObj ();
		if (playerObj != null) {
            // ApplyObjsByTheColor below reads this background colour, so it must be set first.
            Camera.main.backgroundColor = bgColor;
			
			Player3D playerScr = SceneMgr.GetPlayerScr();

			if( playerScr != null)
			{
				playerScr.setGameMenu(Player3D.eGameMenu.inGame);
				playerScr.UpdateColorSet();

				RaycastHit hit;
				// Snaps this point to just above the first ground hit straight below; with no hit
				// it stays put. The player is then placed here with z forced to 0.
				if (Physics.Raycast (transform.position, -Vector3.up, out hit, Mathf.Infinity, whatIsGround)) {
					transform.position = hit.point + new Vector3(0, 0.0002f,0);
				}
				playerScr.controller.transform.position = new Vector3 (transform.position.x, transform.position.y, 0);

				SceneMgr.ApplyObjsByTheColor (Camera.main.backgroundColor);

				playerScr.ResetPlayerState ();
				playerScr.Flip (playerRight);
			}

			{
				CameraCtrl cameraScript = Camera.main.GetComponent<CameraCtrl>();
				if(cameraScript != null)
				{
					cameraScript.UpdateCameraPos(false);
				}
			}
		}

		{
			GameObject timeObj = GameObject.Find ("PlayTime");
			if (timeObj != null) {
				timerChecker = timeObj.GetComponent<Text> ();
				if( timerChecker != null)
				{
					timerChecker.gameObject.SetActive(stageMode);
				}
			}
		}
		{
			GameObject panelObj = GameObject.Find ("Panel");
			
			if (panelObj != null) {
				panelObj.SetActive(stageMode);
			}

			GameObject panelTitleObj = GameObject.Find ("Title Panel");
			
			if (panelTitleObj != null) {
				panelTitleObj.SetActive(stageMode);
			}
		}

		if (stageMode) {
			GameObject titleObj = GameObject.Find ("Stage Title");

			if (titleObj != null) {
				Text uiText = titleObj.GetComponent<Text> ();
				if (uiText != null) {
					uiText.text = stageInfo.stageTitle;
				}
			}
		}

		// Forces a garbage collection after the setup allocations.
		System.GC.Collect();
	}
	
	// Update is called once per frame
	void Update () {
		// No time is counted while paused (timeScale 0) or outside stage mode. The clamp caps the
		// count at 999.999 s.
		if (Time.timeScale > 0 && stageMode) {
			currentSec += Time.deltaTime;
			currentSec = Mathf.Clamp (currentSec, 0, maxSec);
			
			if (timerChecker != null) {
				// Green while at or under the best time, white within the standard time, yellow
				// within 2.2 times standard, otherwise the bad-rank red. With a 20 s standard, 30
				// s is yellow and 50 s is red.
				if( stageScr != null && stageScr.minSec >= currentSec)
				{
					timerChecker.color = Color.green;
				} else if  (currentSec <= stageInfo.standardSec) {
					timerChecker.color = Color.white;
				} else if (currentSec <= stageInfo.standardSec * goodRankTime) {
					timerChecker.color = Color.yellow;
				} else {
					timerChecker.color = badRankColor;
				}
				
				// Shows three decimals, so 12.5 appears as 12.500.
				timerChecker.text = "" + currentSec.ToString ("#,#0.000");
			}
		}
	}
}
