/*
 * Popup for rebinding keyboard keys to game actions. Each time it is shown or hidden it rebuilds a
 * working input-data object from the game DB and mirrors it into nine pending Key fields and their
 * Text labels. Only Apply writes back; Cancel and closing drop the edits. A rebind starts with
 * ChangeKey, which opens the waiting panel and locks the other buttons. It ends in Update on the
 * next key press, whose KeyCode is converted with ControllerMgr.KeyCode2InControlKey and routed to
 * the right pending field by UpdateKeyInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class ControllerPopup : Popup
{
	private GameDB gameDB;
	/// <summary>
	/// Working object; edits stay here and in the Key fields until Apply passes it to
	/// gameDB.SetInputData.
	/// </summary>
	private GameDB.inputData gameController; 

	public Text left;
	public Text right;
	public Text start;
	public Text back;
	public Text color1;
	public Text color2;
	public Text color3;
	public Text jump;
	public Text combo;
	/// <summary>
	/// Pending bindings, one per label; UpdateKeyInfo sets them during capture and Apply copies
	/// them into gameController.
	/// </summary>
	Key leftKey;
	Key rightKey;
	Key startKey;
	Key backKey;
	Key color1Key;
	Key color2Key;
	Key color3Key;
	Key jumpKey;
	Key comboKey;
	public GameObject WaitingPanel;
	private Text selectedText;
	/// <summary>
	/// Made non-interactable during capture and re-enabled once a key arrives.
	/// </summary>
	public Selectable[] inactiveKeyList;

	private Selectable selectedButton;

	protected override void Awake()
	{
		base.Awake ();
		gameDB = SceneMgr.GetGameDB ();

		if (gameDB != null) {
			gameController = new GameDB.inputData(gameDB.GetInputData ());
		}
	}
	
	public override void ShowPopup(bool active)
	{
		base.ShowPopup (active);

		if (gameDB != null) {
			// Rebuilt on every show and hide, so unapplied edits, including those from Default,
			// are discarded.
			gameController = new GameDB.inputData(gameDB.GetInputData ());
		}
		
		if (active) {
			SetControllerBtns ();
		}
	}

	public void SetControllerBtns()
	{
		// Null when the game DB was missing at Awake; the labels then keep their scene text.
		if (gameController == null)
			return;

		left.text = gameController.left.ToString ();
		right.text = gameController.right.ToString ();
		start.text = gameController.start.ToString ();
		back.text = gameController.back.ToString ();
		color1.text = gameController.color1.ToString ();
		color2.text = gameController.color2.ToString ();
		color3.text = gameController.color3.ToString ();
		jump.text = gameController.jump.ToString ();
		combo.text = gameController.combo.ToString ();

		leftKey = gameController.left;
		rightKey = gameController.right;
		startKey = gameController.start;
		backKey = gameController.back;
		color1Key = gameController.color1;
		color2Key = gameController.color2;
		color3Key = gameController.color3;
		jumpKey = gameController.jump;
		comboKey = gameController.combo;
	}
	
	/// <summary>
	/// Order matters: pending keys go into gameController, then into the game DB, then UpdateInput
	/// and saveInput run. ShowPopup(false) comes last and rebuilds gameController from what was
	/// just stored.
	/// </summary>
	public void Apply(Popup nextPopup)
	{
		gameController.left = leftKey;
		gameController.right = rightKey;
		gameController.start = startKey;
		gameController.back = backKey;
		gameController.color1 = color1Key;
		gameController.color2 = color2Key;
		gameController.color3 = color3Key;
		gameController.jump = jumpKey;
		gameController.combo = comboKey;
		
		gameDB.SetInputData (gameController);
		SceneMgr.UpdateInput ();
		gameDB.saveInput ();
		
		if (nextPopup != null) {
			nextPopup.SetActivie (true);
		}
		
		ShowPopup (false);
	}
	
	/// <summary>
	/// Nothing is written back, and ShowPopup rebuilds gameController, so pending edits are lost.
	/// </summary>
	public void Cancel(Popup nextPopup)
	{
		if (nextPopup != null) {
			nextPopup.SetActivie (true);
		}
		
		ShowPopup (false);
	}
	
	/// <summary>
	/// Resets only gameController and the labels; the defaults reach the game DB and disk only if
	/// Apply follows.
	/// </summary>
	public void Default()
	{
		gameController = gameDB.GetDefaultInputData();
		SetControllerBtns ();
	}

	/// <summary>
	/// Starts capture for one label: Update listens only while WaitingPanel is active and
	/// selectedText is set. The parent Button is remembered so focus can return to it when capture
	/// ends.
	/// </summary>
	public void ChangeKey(Text key)
	{
		if (key == null)
			return;

		if (WaitingPanel != null) {
			WaitingPanel.SetActive(true);
		}
		selectedText = key;

		for (int i = 0; i < inactiveKeyList.Length; i++) {
			inactiveKeyList[i].interactable = false;
		}

		if (key.transform.parent != null) {
			selectedButton = key.transform.parent.GetComponent<Button> ();
		}

		Input.ResetInputAxes ();
	}

	/// <summary>
	/// Scans every KeyCode each frame during capture. A mapped key writes its enum name to the
	/// label, stores the key and plays OK. An unmapped one, such as a mouse button, plays Cancel
	/// and keeps the old binding. Either way capture ends.
	/// </summary>
	public void Update () {
		if (WaitingPanel != null && WaitingPanel.activeSelf == true && selectedText != null) {
			foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode))) {
				// Key-down, so letting go of the key that opened the wait cannot end it; ResetInputAxes
				// dropped that press. The first matching code wins and the loop breaks.
				if(Input.GetKeyDown(kcode)) {
					Key inputKey = ControllerMgr.KeyCode2InControlKey(kcode);
					if(inputKey != Key.None) {
						selectedText.text = inputKey.ToString();
						UpdateKeyInfo(selectedText, inputKey);
						SceneMgr.SfxPlay(SfxList.Sfx.OK);
					} else {
						SceneMgr.SfxPlay(SfxList.Sfx.Cancel);
					}
				
					WaitingPanel.SetActive(false);

					for (int i = 0; i < inactiveKeyList.Length; i++) {
						inactiveKeyList[i].interactable = true;
					}
				
					if (selectedButton != null) {
						selectedButton.Select();
						selectedButton = null;
					}
				
					// Cleared again so the captured press is not seen by other input readers in
					// this frame.
					Input.ResetInputAxes ();
					
					break;
				}
			}
		}
	}

	/// <summary>
	/// Matches by Text reference; a Text that is none of the nine fields leaves every pending key
	/// unchanged.
	/// </summary>
	private void UpdateKeyInfo(Text txt, Key key)
	{
		if (txt == left) {
			leftKey = key;
		} else if (txt == right) {
			rightKey = key;
		} else if (txt == start) {
			startKey = key;
		} else if (txt == back) {
			backKey = key;
		} else if (txt == color1) {
			color1Key = key;
		} else if (txt == color2) {
			color2Key = key;
		} else if (txt == color3) {
			color3Key = key;
		} else if (txt == jump) {
			jumpKey = key;
		} else if (txt == combo) {
			comboKey = key;
		} 
	}
}
