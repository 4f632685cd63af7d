/*
 * Drives a one-line option picker that cycles through strings with horizontal input while its
 * GameObject is selected. Awake fills the strings and the start index from a preset (language,
 * resolution, vsync or colour set), or keeps the inspector text for none, then shows the current
 * entry. Each step plays a sound, wraps the index and updates the label; for presets it also
 * writes the choice into the save options, applies it and saves. listIndex is the cursor every
 * method reads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SimpleListBox : MonoBehaviour {

	public enum preset
	{
		none,
		resolution,
		language,
		vsync,
		colorSet
	};
	
	public string[] listText;
	private int listIndex = 0;
	public Text uiText;

	private bool leftDownBackup = false;
	private bool rightDownBackup = false;

	public preset listPreset = preset.none;

	public SfxList.Sfx changeSnd;

	private GameDB gameDB;

	void Awake () 
	{
		gameDB = SceneMgr.GetGameDB();

		if (listPreset == preset.language) {
			// -1 marks that no system-language match has been found yet, so the English fallback
			// below can detect that case.
			listIndex = -1;
			listText = new string[SceneMgr.infoPak.langMap.Count];

			// The loop looks for the system language only when the saved language is not a valid
			// index.
			bool useDefault = gameDB.savData.options.language < 0 || (gameDB.savData.options.language >= SceneMgr.infoPak.langMap.Count);

			for (int i = 0; i < SceneMgr.infoPak.langMap.Count; i++) {
				if (useDefault && SceneMgr.infoPak.langMap [i].unityID == (int)Application.systemLanguage) {
					listIndex = i;
				}
				
				listText [i] = SceneMgr.GetLanguageName (SceneMgr.infoPak.langMap [i].unityID);
			}
			// A valid saved choice wins over the system match. With neither, the entry SceneMgr
			// gives for English is used.
			if (gameDB.savData.options.language >= 0 && gameDB.savData.options.language < SceneMgr.infoPak.langMap.Count) {
				listIndex = gameDB.savData.options.language;
			} else if (listIndex < 0) { //none
				listIndex = SceneMgr.GetGameLangID ((int)SystemLanguage.English);						
			} 
		} else if(listPreset == preset.resolution) {
			// With no reported resolutions, the inspector strings and the default index are kept.
			if (Screen.resolutions.Length > 0) {
				listText = new string[Screen.resolutions.Length];

				bool useDefault = gameDB.savData.options.resolution < 0 || (gameDB.savData.options.resolution >= Screen.resolutions.Length);

				// Stays 0 if no mode matches both the current screen size and the current refresh
				// rate.
				listIndex = 0;
				for (int i = 0; i < Screen.resolutions.Length; i++) {
					if (useDefault && (Screen.width == Screen.resolutions [i].width && Screen.height == Screen.resolutions [i].height)) {
						if (Screen.currentResolution.refreshRate == Screen.resolutions [i].refreshRate) {
							listIndex = i;
						}
					}

					// For example, "1920 x 1080 @60Hz".
					listText [i] = "" + Screen.resolutions [i].width + " x " + Screen.resolutions [i].height + " @" + Screen.resolutions [i].refreshRate + "Hz";

				}

				if( gameDB.savData.options.resolution >= 0 && 
					gameDB.savData.options.resolution < Screen.resolutions.Length)
				{
					listIndex = gameDB.savData.options.resolution;
				}
			}
		} else if(listPreset == preset.vsync) {
			// The current vSyncCount is the index, so texts 32, 33 and 34 label counts 0, 1 and 2.
			// A count above 2 leaves the label unset until the first step.
			listIndex = QualitySettings.vSyncCount;
			listText = new string[3];
			for (int i = 0; i < listText.Length; i++) {
				listText [i] = SceneMgr.GetText (32+i);
			}
		} else if (listPreset == preset.colorSet) {
			SetColorSetText ();
		} else {
			if (listText == null) {
				listText = new string[1];
				listText [0] = string.Empty;
			}
			listIndex = 0;
		}

		SetID (listIndex);
	}

	/// <summary>
	/// Builds six entries. Each is "#n" followed by three squares and three dots, tinted from
	/// colour slots 0, 1, 2, 3, 5 and 7 of that set with rich-text colour tags.
	/// </summary>
	void SetColorSetText() {
		listIndex = gameDB.savData.options.colorSetID;
		listText = new string[6];

		for (int i = 0; i < 6; i++) {
			Color[] col = SceneMgr.GetCoreValues ().GetColorSet (i);
			listText [i] = "#"+(i+1);
			listText [i] += " <color=#" + Utility.ColorToHexStringRGBA (col [0]) + ">■</color>";
			listText [i] += " <color=#" + Utility.ColorToHexStringRGBA (col [1]) + ">■</color>";
			listText [i] += " <color=#" + Utility.ColorToHexStringRGBA (col [2]) + ">■</color>";
			listText [i] += " <color=#" + Utility.ColorToHexStringRGBA (col [3]) + ">●</color>";
			listText [i] += " <color=#" + Utility.ColorToHexStringRGBA (col [5]) + ">●</color>";
			listText [i] += " <color=#" + Utility.ColorToHexStringRGBA (col [7]) + ">●</color>";
		}
	}

	/// <summary>
	/// Only the vsync preset re-reads its labels, as ApplyPreset does after a language change. For
	/// any other preset this call does nothing.
	/// </summary>
	public void SetText()
	{
		if (listPreset == preset.vsync && listText != null) {
			for (int i = 0; i < listText.Length; i++) {
				listText [i] = SceneMgr.GetText (32+i);
			}
			SetText (listIndex);
		}
	}
	
	void Update () {
		// Input is read only while this object is the EventSystem's selected object.
		if (listText != null && listText.Length > 0 && EventSystem.current.currentSelectedGameObject == this.gameObject) {
            float moveDir = SceneMgr.Input().Move.Value.x;
			
			bool leftDown = false;
			bool rightDown = false;
			// An axis value beyond ±0.6 counts as held. Comparing it with last frame's state below
			// makes one step per push rather than one per frame.
			float threshold = 0.6f;
			if (moveDir < -threshold) {
				leftDown = true;
			} else if (moveDir > threshold) {
				rightDown = true;
			}
						
			if (!leftDownBackup && leftDown) {
				NextList(false);
			} else if (!rightDownBackup && rightDown) {
				NextList(true);
			}
			
			leftDownBackup = leftDown;
			rightDownBackup = rightDown;
		}
	}
	
	public void NextList(bool right)
	{
		SceneMgr.SfxPlay (changeSnd);

		if (right) {
			// Wraps in both directions. With 3 entries, right from 2 gives 0, and left from 0
			// gives (0+3-1)%3 = 2. Adding the length first keeps the C# remainder from going
			// negative.
			listIndex = (listIndex + 1) % listText.Length;
		} else {
			listIndex = (listIndex + listText.Length - 1) % listText.Length;
		}
		
		SetText(listIndex);
		// The label updates before the choice is applied and saved.
		ApplyPreset();
	}

	/// <summary>
	/// A preset's choice goes into its option of the save, is applied as GameDB applies it at
	/// load, and is saved.
	/// </summary>
	void ApplyPreset()
	{
		if (listPreset == preset.none)
			return;

		GameDB.optionData options = gameDB.savData.options;
		if (listPreset == preset.language) {
			options.language = listIndex;
			// The vsync labels are texts of the language.
			foreach (SimpleListBox box in (SimpleListBox[])FindObjectsOfType(typeof(SimpleListBox))) {
				if (box.listPreset == preset.vsync) {
					box.SetText();
				}
			}
			// So are the texts on screen; a hidden one takes the language when it is shown.
			foreach (UIGameText text in (UIGameText[])FindObjectsOfType(typeof(UIGameText)))
				text.SetText(text.textID);
		} else if (listPreset == preset.resolution) {
			options.resolution = listIndex;
			// The index points into Screen.resolutions as listed now, the same array Awake
			// labelled.
			Screen.SetResolution(Screen.resolutions[listIndex].width, Screen.resolutions[listIndex].height, Screen.fullScreen);
		} else if (listPreset == preset.vsync) {
			options.vsync = listIndex;
			QualitySettings.vSyncCount = listIndex;
		} else {
			// Saving applies the colour set (GameDB.ResetSystem).
			options.colorSetID = listIndex;
		}
		gameDB.save();
		gameDB.flush();
	}
	/// <summary>
	/// An out-of-range index or a null entry leaves the label as it was.
	/// </summary>
	void SetText(int idx)
	{
		if (uiText != null && listText != null && 
			idx >= 0 && idx < listText.Length && 
			listText[idx] != null) 
		{
			uiText.text = listText[idx];
		}
	}
	
	/// <summary>
	/// An id at or past the end changes nothing. A negative id passes this check, but SetText
	/// rejects it, so listIndex becomes negative with no label change.
	/// </summary>
	public void SetID(int id) 
	{
		if (listText != null && id < listText.Length) {
			SetText (id);
			listIndex = id;
		}
	}

	public int GetID() 
	{
		return listIndex;
	}

	public int Length() {
		return listText.Length;
	}
}
