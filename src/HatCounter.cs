using UnityEngine;

public class HatCounter : MonoBehaviour {

	UnityEngine.UI.Text textUI;
	// Use this for initialization
	void Awake () {
		GameObject achObj = GameObject.Find("Achievements");
		Achievements ac = null;
		if(achObj != null)
		{
			ac = achObj.GetComponent<Achievements>();
		}

		textUI = GetComponent<UnityEngine.UI.Text>();
		// The coin count is shown only when the Text, the game DB and an Achievements object all
		// exist.
		if(textUI != null && SceneMgr.GetGameDB() != null && ac != null)
		{
			int cnt = SceneMgr.GetGameDB().getCoinCnt(GameDB.normalType);
			textUI.text = cnt.ToString();
		}
	}
}
