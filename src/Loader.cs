using UnityEngine;

public class Loader : MonoBehaviour {

	bool init;
	public GameObject [ ] wakeUpList;
	public string loadTheSceneName;
	public bool stageLoader;
	public bool timerMode;
	public float timerDelay = 2.0f;
	float currentDelay;
	public GameObject player;
	public GameObject comboBarTutorialImg;
	public UnityEngine.UI.Image[] colorBtns;
	public RectTransform[] colorRTMs;
	public bool initInput;
	// Use this for initialization
	void Awake () 
	{
		if ( wakeUpList != null ) {
			for ( int i = 0 ; i < wakeUpList.Length ; ++i ) {
				// Kept inactive until this loader is destroyed, so nothing starts before the
				// camera exists.
				wakeUpList[i].SetActive( false );
			}
		}
		
		currentDelay = 0.0f;
		
		SceneMgr.SetColorBtns(colorBtns, colorRTMs);
		SceneMgr.SetComboBarTutorialImg(comboBarTutorialImg);

		if(initInput)
			SceneMgr.InitInput();
		
	} // Awake()
	
	// Update is called once per frame
	void Update () {
		if ( init == false ) {
			// A key press, or the timer in timerMode, requests the load. init makes that happen
			// only once.
			if ( Input.anyKeyDown == true || ( timerMode == true && currentDelay >= timerDelay ) ) {
				// stageLoader loads the stage name held by SceneMgr instead of loadTheSceneName.
				if ( stageLoader == true ) {
					SceneMgr.LoadLevel( SceneMgr.GetStageName() );
				}
				else {
					SceneMgr.LoadLevel ( loadTheSceneName );
				}				
				init = true;
			}
		}		
		currentDelay += Time.deltaTime;
	} // Update ()
	
	// 게임 씬을 처음으로 로딩되는 씬이기 때문에 카메라가 로딩되기 전에 
	// 로딩되면 안된다. 따라서 모든 오브젝트를 비활성시키고 카메라를 활성시킨 후 
	// 로딩 씬을 제거되면서 나머지 오브젝트들을 활성 
	
	void OnDestroy () {
		if ( wakeUpList != null ) {
			for ( int i = 0 ; i < wakeUpList.Length ; ++i ) {
				if ( wakeUpList [ i ] != null )
					wakeUpList[i].SetActive( true );
			}
		}
		if ( player != null ) {			
			// Shows the player again and registers it with SceneMgr.
			player.GetComponent<Renderer>().enabled = true;
			SceneMgr.SetPlayerObj( player );
		}
	} // ondestroy ()	
}
