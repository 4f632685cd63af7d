/*
 * Wires menu buttons to scene loads and sets their starting state. Awake hashes the active scene's
 * name and picks one setup routine by scene kind; each adds onClick listeners that capture that
 * entry's scene name. Start then runs the matching Select routine to give one button focus. Awake
 * picks chapter setup by the chapterSelectMenu flag, while Start uses SceneMgr's chapter-scene
 * test. Chapter and stage names live in SceneMgr between scenes: LoadStage stores them before
 * opening the loading scene, and SelectStageBtn reads the stage name and then resets it. The
 * static Ex methods load without an instance, and the name "Quit" flushes the game DB and quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ClickToTheScene : MonoBehaviour {
	
	/// <summary>
	/// Each entry pairs a button with the scene name it loads; every loop over this array skips
	/// entries whose name is empty or whose button is null.
	/// </summary>
	public ClickToTheSceneTypes[] sceneList;
	GameDB gameDB;

	/// <summary>
	/// Set in Awake and read again in Start. Unity runs Awake before Start, so the value is ready
	/// there.
	/// </summary>
	uint currentStageHashCode;
	/// <summary>
	/// Consulted only when the active scene is not a stage select scene, and it then makes Awake
	/// run SetChapterMenu.
	/// </summary>
	public bool chapterSelectMenu;
	/// <summary>
	/// LoadStage always opens this scene; the stage to play is passed on through
	/// SceneMgr.SetStageName.
	/// </summary>
	public string loadingSceneName = "StageLoading";

	// Use this for initialization
	public void Awake () {
		currentStageHashCode = Utility.generateHash(SceneManager.GetActiveScene ().name);
		
		gameDB = SceneMgr.GetGameDB ();
		
		// The stage select test comes first, so a stage select scene never gets chapter setup,
		// even when chapterSelectMenu is set.
		if (SceneMgr.IsStageSelectScene (currentStageHashCode))
			SetStageMenuUI ();
		else if (chapterSelectMenu) // Chapter Select
			SetChapterMenu ();
		else if (SceneMgr.IsMainMenuScene ())
			SetMainMenuScene ();
		else if( SceneMgr.IsAchievementsScene () )
			SetAchievementsScene ();
	}

	public void Start () {
		if (SceneMgr.IsStageSelectScene (currentStageHashCode))
			SelectStageBtn ();
		else if (SceneMgr.IsChapterSelectScene ())
			SelectChapterBtn ();
		else if (SceneMgr.IsMainMenuScene ())
			SelectMainMenuBtn ();
		else if (SceneMgr.IsAchievementsScene ())
			SelectAchievementsBtn ();
	}

	/// <summary>
	/// Gives each valid button a listener that loads its scene. Buttons whose scene passes the
	/// stage select test become interactable only if SceneMgr reports that chapter unlocked; other
	/// buttons keep their current interactable state.
	/// </summary>
	public void SetChapterMenu()
	{
		if (sceneList != null) {
			for (int i = 0; i < sceneList.Length; i++)
			{			
				if (string.IsNullOrEmpty(sceneList[i].sceneName) || sceneList[i].sceneBtn == null) 
					continue;

				// Copied into a local so that each lambda captures its own name. Capturing the
				// loop variable i would leave every listener reading i after the loop, which
				// equals sceneList.Length.
				string sceneName = sceneList[i].sceneName;
				uint sceneHashCode = Utility.generateHash( sceneName );
				
				// set events
				sceneList [i].sceneBtn.onClick.AddListener (() => {LoadLevel(sceneName);});				

				// set button state
				if( SceneMgr.IsStageSelectScene (sceneHashCode) ) //checking for chapter (not exactly, but)
					sceneList [i].sceneBtn.interactable = SceneMgr.CheckUnlockedChapter (sceneHashCode);
			}
		}
	}

	/// <summary>
	/// Only adds load listeners; no button state is changed.
	/// </summary>
	public void SetAchievementsScene()
	{
		if (sceneList != null) {
			for (int i = 0; i < sceneList.Length; i++)
			{			
				if (string.IsNullOrEmpty(sceneList[i].sceneName) || sceneList[i].sceneBtn == null) 
					continue;
				
				string sceneName = sceneList[i].sceneName;
				
				// set events
				sceneList [i].sceneBtn.onClick.AddListener (() => {LoadLevel(sceneName);});				
			}
		}
	}

	public void SetMainMenuScene()
	{
		if (sceneList != null) {
			for (int i = 0; i < sceneList.Length; i++)
			{			
				if (string.IsNullOrEmpty(sceneList[i].sceneName) || sceneList[i].sceneBtn == null) 
					continue;
				
				string sceneName = sceneList[i].sceneName;
				
				// Buttons are told apart by their exact GameObject name, "New Game" or
				// "Countinue"; any other name gets a plain load listener.
				if( sceneList[i].sceneBtn.name == "New Game" ) {
					// Clears listeners added from script earlier, so the button gets only one of
					// the two actions below.
					sceneList [i].sceneBtn.onClick.RemoveAllListeners();
					
					// With no saved data, New Game starts at once. Otherwise it opens the popup on
					// the "Popup" object; if that object or its Popup component is missing, the
					// button gets no listener at all.
					if( ! gameDB.isInit () ) { // no played data
						sceneList[i].sceneBtn.onClick.AddListener (() => {NewGame(sceneName);});
					}
					else { // continue from a prior
						GameObject popupObj = GameObject.Find("Popup");
						if(popupObj != null)
						{
							Popup popupScr = popupObj.GetComponent<Popup>();
							if( popupScr != null )
								sceneList[i].sceneBtn.onClick.AddListener(() => {popupScr.ShowPopup (true);});
						}
					}
				}
				else if(sceneList[i].sceneBtn.name == "Countinue")
					sceneList[i].sceneBtn.onClick.AddListener (() => {LoadStageForCountinue(sceneName);});
				else
					sceneList [i].sceneBtn.onClick.AddListener (() => {LoadLevel(sceneName);});
			}
		}
	}

	/// <summary>
	/// Game data is reset only while checkPlaying reports a game in progress; the scene is loaded
	/// either way.
	/// </summary>
	public void NewGame(string name) {
		if (gameDB.checkPlaying())
			gameDB.resetGameData ();

		LoadLevel (name);
	}

	public void SetStageMenuUI() {
		// Stores this scene's level name as the chapter name. SelectChapterBtn later hashes it to
		// focus this chapter's button, and BackToChapterMenuEx loads it.
		SceneMgr.SetChapterName(SceneMgr.GetLevelName());

		if (sceneList != null) {
			for (int i = 0; i < sceneList.Length; i++)
			{			
				if (! string.IsNullOrEmpty(sceneList[i].sceneName) && sceneList[i].sceneBtn != null) {
					string sceneName = sceneList[i].sceneName;
					
					// set events
					sceneList [i].sceneBtn.onClick.AddListener (() => {LoadStage(sceneName);});

					// set info by db
					GameDB.stageScore score = gameDB.getStageScore( sceneName );
					// Supplies the stage's standard time, item target and unlock requirement for
					// the child texts below.
					SceneMgr.StageInfo stageInfo = SceneMgr.GetStageInfo( Utility.generateHash( sceneName ) );
					
					// ColorBlock is a struct, so the changes below affect only this copy until it
					// is assigned back to the button after the child loop.
					UnityEngine.UI.ColorBlock btnColorSet = sceneList[i].sceneBtn.GetComponent<Button>().colors;
					// Unplayed stages get a grey normal colour; a stage with a score marked
					// isPlayed switches to white.
					btnColorSet.normalColor = new Color(0.5f, 0.5f, 0.5f, 1f);
					
					if( score != null && score.isPlayed )
						btnColorSet.normalColor = Color.white;

					// Only children named "Rank", "Item" and "Stage" are filled; any other child
					// is left alone.
					for(int j=0;j<sceneList[i].sceneBtn.gameObject.transform.childCount;j++) {
						GameObject childObj = sceneList[i].sceneBtn.gameObject.transform.GetChild(j).gameObject;
						
						if(childObj.name == "Rank") {
							Text text = childObj.GetComponent<Text>();
							if(text != null && score != null) {
								// Filled only when a score exists; the text compares the best time
								// minSec with the stage's standardSec.
								text.text = StartPoint.GetScoreString( score.minSec, stageInfo.standardSec );
							}
						}
						else if(childObj.name == "Item") {
							Text text = childObj.GetComponent<Text>();
							if(text != null)
							{
								// With an item target of 0 or less the text is left unchanged;
								// otherwise a count of 3 against a target of 5 shows "3/5".
								if( stageInfo.unlockItemNum > 0 ) {
									// The player's collected hats over the total from stage info.
									text.text = SceneMgr.GetCoinCntByType(GameDB.normalType) + "/" + stageInfo.unlockItemNum;
								}
							}
						}
						else if(childObj.name == "Stage") {
							// Stages with no unlock requirement get no status text and keep their
							// interactable state.
							if (stageInfo.unlockStageName != null && stageInfo.unlockStageName.Length > 0) {
								bool unlockStatus = SceneMgr.CheckUnlockedStage (stageInfo.stageHashCode);

								Text text = childObj.GetComponent<Text>();
								if(text != null)
								{
									if( unlockStatus ) {
										text.text = "open";
									}
									else {
										text.text = "locked";
									}
								}
								
								// A locked stage's button is disabled, except in debug mode, where
								// it is set interactable.
								if(! unlockStatus) // locked
									sceneList[i].sceneBtn.interactable = ! SceneMgr.IsDebugMode() ? false : true;
							}
						}
					}

					// post-setting
					sceneList [i].sceneBtn.GetComponent<Button>().colors = btnColorSet;
				}
			}
		}
	}

	/// <summary>
	/// Focuses the button named "Prev". The selection is cleared first, so the second call always
	/// changes it; if several entries are named "Prev", the last one keeps focus.
	/// </summary>
	public void SelectAchievementsBtn() {
		if (sceneList != null) {
			for (int i = 0; i < sceneList.Length; i++)
			{			
				if (! string.IsNullOrEmpty(sceneList[i].sceneName) && sceneList[i].sceneBtn != null) {
					if( sceneList[i].sceneBtn.name == "Prev" ) {
						EventSystem.current.SetSelectedGameObject(null);
						EventSystem.current.SetSelectedGameObject(sceneList[i].sceneBtn.gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// New Game gets focus when no game is in progress. Countinue is made interactable and gets
	/// focus only when one is.
	/// </summary>
	public void SelectMainMenuBtn() {
		if (sceneList != null) {
			for (int i = 0; i < sceneList.Length; i++)
			{			
				if (! string.IsNullOrEmpty(sceneList[i].sceneName) && sceneList[i].sceneBtn != null) {					
					if(sceneList[i].sceneBtn.name == "New Game") {
						if(! gameDB.checkPlaying())
						{
							EventSystem.current.SetSelectedGameObject(null);
							EventSystem.current.SetSelectedGameObject(sceneList[i].sceneBtn.gameObject);
						}
					}
					else if(sceneList[i].sceneBtn.name == "Countinue") {
						sceneList [i].sceneBtn.interactable = gameDB.checkPlaying () ? true : false;
						
						if(gameDB.checkPlaying()) {
							EventSystem.current.SetSelectedGameObject(null);
							EventSystem.current.SetSelectedGameObject(sceneList[i].sceneBtn.gameObject);
						}
					}
				}
			}
		}
	}

	public void SelectChapterBtn() {
		// Falls back to the most recently played chapter's hash when no chapter name is stored; a
		// hash of 0 means no button is focused.
		string curLevelName = SceneMgr.GetChapterName();
		uint chapterHashCode = string.IsNullOrEmpty(curLevelName) ? 
			gameDB.GetRecentlyPlayedChHashCode () : Utility.generateHash(curLevelName);

		if (sceneList != null && chapterHashCode != 0) {
			// Focuses the first entry whose hashed scene name equals the chapter hash, then stops.
			for (int i = 0; i < sceneList.Length; i++)
			{			
				if (string.IsNullOrEmpty(sceneList[i].sceneName) || sceneList[i].sceneBtn == null || 
				    chapterHashCode != Utility.generateHash(sceneList[i].sceneName)) 
					continue;

				EventSystem.current.SetSelectedGameObject(null);
				EventSystem.current.SetSelectedGameObject(sceneList[i].sceneBtn.gameObject);
				
				break;
			}
		}
	}

	/// <summary>
	/// Focuses the button of the stage recorded in SceneMgr, if any.
	/// </summary>
	public void SelectStageBtn() {
		string curLevelName = SceneMgr.GetStageName();

		if (sceneList != null && ! string.IsNullOrEmpty(curLevelName)) {
			for (int i = 0; i < sceneList.Length; i++)
			{			
				if (string.IsNullOrEmpty(sceneList[i].sceneName) || sceneList[i].sceneBtn == null || 
				    curLevelName != sceneList[i].sceneName) 
					continue;

				EventSystem.current.SetSelectedGameObject(null);
				EventSystem.current.SetSelectedGameObject(sceneList[i].sceneBtn.gameObject);
				
				break;
			}
		}
		
		// The stored stage name is cleared whether or not a button matched, so a later visit does
		// not reuse it.
		SceneMgr.ResetStageName();
	}

	public void LoadLevel (string levelName) {
		LoadLevelEx (levelName);
	}

	/// <summary>
	/// "Quit" is a reserved name: it flushes the game DB with true and quits instead of loading a
	/// scene. Every other name goes to SceneMgr.LoadLevel.
	/// </summary>
	public static void LoadLevelEx(string levelName) {
		if (levelName == "Quit") {
			if(SceneMgr.GetGameDB() != null)
				SceneMgr.GetGameDB().flush(true);

			Application.Quit(); // does not work at editor
		}
		else
		{
			SceneMgr.LoadLevel(levelName);
		}
	}

	/// <summary>
	/// Sets the stage name to the chapter menu's scene name. LoadStage leaves the stored names
	/// alone on the main menu, so that value stays, and the loading scene opens; levelName is not
	/// used on that path.
	/// </summary>
	public void LoadStageForCountinue( string levelName ) {
		SceneMgr.SetStageName (SceneMgr.GetSceneNameOfChapterMenu ());
		LoadStage (levelName);
	}

	/// <summary>
	/// Always loads loadingSceneName. Outside the main menu, it first stores the current level as
	/// the chapter name and levelName as the stage to load.
	/// </summary>
	public void LoadStage( string levelName ) {
		if( ! SceneMgr.IsMainMenuScene() ) {
			SceneMgr.SetChapterName(SceneMgr.GetLevelName());
			SceneMgr.SetStageName(levelName);
		}

		LoadLevel(loadingSceneName);
	}

	/// <summary>
	/// Updates the dead count before leaving, then loads the stored chapter scene.
	/// </summary>
	public void BackToChapterMenu() {
		SceneMgr.UpdateDeadCount ();

		BackToChapterMenuEx ();
	}

	/// <summary>
	/// Asks for the menu scene first, then passes the DontDestroyList found in the scene, if there
	/// is one, to SceneMgr.
	/// </summary>
	public static void GoToTheMenuWithDestroyEx(string menuName) {
		LoadLevelEx (menuName);		

		GameObject obj = GameObject.Find("DontDestroyList");
		if (obj != null) {
			DontDestroyList list = obj.GetComponent<DontDestroyList> ();
			if(list != null)
				SceneMgr.SetDestroyList(list);
		}
	}

	/// <summary>
	/// Same as the static version, but updates the dead count first.
	/// </summary>
	public void GoToTheMenuWithDestroy( string menuName ) {
		SceneMgr.UpdateDeadCount ();

		GoToTheMenuWithDestroyEx (menuName);
	}

	/// <summary>
	/// Updates the dead count, then loads the menu without passing a destroy list.
	/// </summary>
	public void GoToTheMenu( string menuName ) {
		SceneMgr.UpdateDeadCount ();

		LoadLevelEx (menuName);
	}

	/// <summary>
	/// Loads whatever chapter name SceneMgr last stored.
	/// </summary>
	public static void BackToChapterMenuEx() {
		LoadLevelEx (SceneMgr.GetChapterName ());
	}
}

/// <summary>
/// Serializable so the button and scene name pairs can be edited in the Inspector array.
/// </summary>
[Serializable]
public class ClickToTheSceneTypes {	
	public Button sceneBtn;
	public string sceneName;
}
