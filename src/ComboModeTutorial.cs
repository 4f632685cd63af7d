/*
 * A tutorial overlay that follows the player's combo state every frame. While combo runs, it shows
 * comboModeUI and fades a colour's buttons to 0.3 alpha once SceneMgr reports that colour
 * combined. Otherwise it shows waitingUI, restores full alpha and blinks the shared combo bar
 * tutorial image.
 */
using UnityEngine;

public class ComboModeTutorial : MonoBehaviour {

	public GameObject waitingUI;
	public GameObject comboModeUI;
	public SpriteRenderer[] color1Btns;
	public SpriteRenderer[] color2Btns;
	public SpriteRenderer[] color3Btns;

	GameObject comboBarTutorialImg;		
	/// <summary>
	/// The blink interval in seconds: the image switches state each time comboBarDelay reaches 0.6.
	/// </summary>
	float comboBarTime = 0.6f;
	float comboBarDelay = 0.0f;

	Color[] Colors;

	Player3D player;

	// Use this for initialization
	void Awake () {
		player = SceneMgr.GetPlayerScr ();

		CoreValues cv = SceneMgr.GetCoreValues ();
		if (cv != null) {
			Colors = cv.GetColorSet ();
		}

		comboBarTutorialImg = SceneMgr.GetComboBarTutorialImg ();		

		// Both panels start hidden, so the first non-combo SetUIState call runs the waiting setup
		// branch.
		comboModeUI.SetActive (false);
		waitingUI.SetActive (false);

		SetUIState ();
	}

	/// <summary>
	/// The image is obtained from SceneMgr rather than owned here, so it is hidden when this object
	/// goes away.
	/// </summary>
	void OnDestroy() {
		if (comboBarTutorialImg != null)
						comboBarTutorialImg.SetActive (false);
	}

	// Update is called once per frame
	void Update () {
		SetUIState ();
	}

	void SetUIState() {
		if( player.GetStartCombo() ) {
			if(! comboModeUI.activeSelf)			
			{	
				comboBarTutorialImg.SetActive( false );

				comboModeUI.SetActive( true );
				waitingUI.SetActive( false );
			}

			// Needs more than three colours in the set, although only indices 0 to 2 are checked.
			if(Colors.Length > 3 && SceneMgr.CheckComboTheColor( Colors[0] ))
			{
				for(int i=0;i<color1Btns.Length;i++)
				{
					// The alpha test skips buttons that are already faded, so each fade happens
					// once.
					if( ! (color1Btns[i].color.a >= 0.9999f) ) continue;

					color1Btns[i].color = new Color(color1Btns[i].color.r, color1Btns[i].color.g, color1Btns[i].color.b, 0.3f);
				}
			}
			
			if(Colors.Length > 3 && SceneMgr.CheckComboTheColor( Colors[1] ))
			{
				for(int i=0;i<color2Btns.Length;i++)
				{
					if( ! (color2Btns[i].color.a >= 0.9999f) ) continue;

					color2Btns[i].color = new Color(color2Btns[i].color.r, color2Btns[i].color.g, color2Btns[i].color.b, 0.3f);
				}
			}
			
			if(Colors.Length > 3 && SceneMgr.CheckComboTheColor( Colors[2] ))
			{			
				for(int i=0;i<color3Btns.Length;i++)
				{
					if( ! (color3Btns[i].color.a >= 0.9999f) ) continue;

					color3Btns[i].color = new Color(color3Btns[i].color.r, color3Btns[i].color.g, color3Btns[i].color.b, 0.3f);
				}
			}
		}
		else {
			// The setup branch runs only on the first frame after combo ends, because it activates
			// waitingUI.
			if(!waitingUI.activeSelf)
			{
				for(int i=0;i<color1Btns.Length;i++)
				{
					color1Btns[i].color = new Color(color1Btns[i].color.r, color1Btns[i].color.g, color1Btns[i].color.b, 1.0f);
				}

				for(int i=0;i<color2Btns.Length;i++)
				{
					color2Btns[i].color = new Color(color2Btns[i].color.r, color2Btns[i].color.g, color2Btns[i].color.b, 1.0f);
				}

				for(int i=0;i<color3Btns.Length;i++)
				{
					color3Btns[i].color = new Color(color3Btns[i].color.r, color3Btns[i].color.g, color3Btns[i].color.b, 1.0f);
				}
				
				comboModeUI.SetActive( false );
				waitingUI.SetActive( true );
				
				comboBarTutorialImg.SetActive( true );
				comboBarDelay = 0.0f;
			}
			else {
				// The delay grows by the frame time until it reaches comboBarTime, then the image
				// toggles and the delay restarts at 0.
				if(comboBarDelay >= comboBarTime) {
					comboBarTutorialImg.SetActive( comboBarTutorialImg.activeSelf ? false : true );		
					comboBarDelay = 0.0f;
				}
				else {
					comboBarDelay += Time.deltaTime;
				}
			}
		}
	}
}
