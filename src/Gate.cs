using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The gate's type is fixed in Awake. An enemy gate stays closed until every object in
/// typeCheckList is inactive.
/// </summary>
public class Gate : MonoBehaviour {

	// 게이트의 타입에 따라 현재 모양이 달라진다. 
	// 예를 들어, 게이트가 일반 게이트라면(normal) 출구 모양을 가지고 있는다. 
	public enum GateType {
		normal,
		enemy,
	}
	
	// 게이트 타입 정보 얻기
	public GateType GetGateType()
	{
		return type;
	}
	public bool inGameMode = true;
	List<SpriteRenderer> keyHelperList = new List<SpriteRenderer>();
	List<TextMesh> keyTextList = new List<TextMesh>();
	float epsilon = 0.00000011921f;

	/// <summary>
	/// Places the helper above the gate at the height of its sprite, or of its collider, and starts
	/// every sprite and text in it fully transparent.
	/// </summary>
	public void SetHelper(GameObject helper)
	{
		if(helper != null)
		{
			keyHelper = GameObject.Instantiate(helper);
			keyHelper.transform.parent = transform;

			float height = 0f;
			if(gateSp != null)
			{
				height = gateSp.bounds.max.y - gateSp.bounds.min.y;
			}
			else
			{
				Collider col = GetComponent<Collider>();
				height = col.bounds.max.y - col.bounds.min.y;
			}

			// Example: bounds from y=1 to y=3 give a height of 2, so the helper sits 2 units up in
			// local space.
			keyHelper.transform.localPosition = new Vector3(0f, height, 0f);

			keyHelperList.Clear();
			SpriteRenderer spriteRenderer = keyHelper.GetComponent<SpriteRenderer>();
			if(spriteRenderer != null)
				keyHelperList.Add(spriteRenderer);

			TextMesh txtMesh = keyHelper.GetComponent<TextMesh>();
			if(txtMesh != null)
				keyTextList.Add(txtMesh);

			GetKeyHelperAll(keyHelper.transform);

			for(int i = 0; i < keyHelperList.Count; ++i)
			{
				SpriteRenderer spRend = keyHelperList[i];
				spRend.color = new Color(spRend.color.r,
					spRend.color.g,
					spRend.color.b,
					0f);
			}

			for(int i = 0; i < keyTextList.Count; ++i)
			{
				TextMesh txt = keyTextList[i];
				txt.color = new Color(txt.color.r,
					txt.color.g,
					txt.color.b,
					0f);
			}
		}
	}

	/// <summary>
	/// Walks all descendants depth first. The root itself is added by the caller.
	/// </summary>
	void GetKeyHelperAll(Transform obj)
	{
		for(int i = 0; i < obj.transform.childCount; ++i)
		{
			Transform child = obj.transform.GetChild(i);
			SpriteRenderer spriteRenderer = child.gameObject.GetComponent<SpriteRenderer>();
			if(spriteRenderer != null)
				keyHelperList.Add(spriteRenderer);

			TextMesh txtMesh = child.gameObject.GetComponent<TextMesh>();
			if(txtMesh != null)
				keyTextList.Add(txtMesh);

			GetKeyHelperAll(child);
		}
	}

	// Use this for initialization
	void Awake () {
		// enemy가 없는 게이트는 일반 게이트
		if (typeCheckList != null && typeCheckList.Length > 0) {
			// Any entry in typeCheckList makes this an enemy gate.
			type = GateType.enemy;
		}
		else {
			type = GateType.normal;
		}

		// z축 위치 보정
		Vector3 pos = transform.position;
		pos.z = 0.0f;
		transform.position = pos;
		if ( !menuMode ) {
			GameObject spObj = GameObject.Find("StartPoint");
			if (spObj != null)
				startPoint = spObj.GetComponent<StartPoint>();
		}
		else {
			startPoint = null;
			// In menu mode the animations stay frozen until the player enters the trigger.
			SetActiveAnimator( transform, false );
		}
		pcScr = SceneMgr.GetPlayerScr();
		if (pcScr != null)
			activeMenuBackup = pcScr.isActiveMenu();

		if ( gateSp == null )
			gateSp = GetComponent<SpriteRenderer>();
		if ( gateSp != null ) {
			if ( type == GateType.normal ) {
				gateSp.sprite = opned;
			}
			else if ( type == GateType.enemy ) {
				gateSp.sprite = closed;
			}
			else {
				gateSp.sprite = opned;
			}
		}
		// An enemy gate whose listed objects are already inactive opens at once, with its sound.
		UpdateGateState();
	} // Awake ()
	
	void UpdateGateState () {
		if ( gateSp != null ) {
			if ( type == GateType.normal ) {
				gateSp.sprite = opned;
			}
			else if ( type == GateType.enemy ) {
				// Checked only while the sprite is closed, so the opening sound plays on the
				// change from closed to open, not every frame.
				if ( gateSp.sprite == closed ) {
					bool allDead = true;
					for ( int i = 0 ; i < typeCheckList.Length ; ++i ) {
						if ( typeCheckList[i].activeSelf == true ) {
							allDead = false;
							break;
						}
					}
					if ( allDead == true ) {
						SceneMgr.SfxPlay( gateSfx );
						gateSp.sprite = opned;
					}
				}
			}
			else {
				gateSp.sprite = opned;
			}
		}
	}
	
	// 게이트 완료 -> 다음 레벨로 이동
	public void GoToNextLevel () {
		// Runs at most once per gate. In menu mode an empty nextLevelName disables the gate.
		if ( isEnded || ( menuMode == true && nextLevelName == string.Empty ) )
			return;
		
		// 게이트 타입이 enemy 이고 죽지 않은 오브젝트가 있으면 
		// 게이트 통과 불가능
		if ( type == GateType.normal ) { ; }
		else if ( type == GateType.enemy ) {
			for ( int i = 0 ; i < typeCheckList.Length ; ++i ) {
				if ( typeCheckList[i].activeSelf == true ) {
					return;
				}
			}
		}
		
		// Set before any transition starts; OnTriggerStay and OnCollisionStay keep calling this
		// every physics step, and this flag turns those calls into no-ops.
		isEnded = true;

		// 게이트 연 소리 재생
		SceneMgr.SfxPlay( gateSfx );
		if ( startPoint != null || menuMode == true ) {
			bool colorClear = false;
			// 목표 점수와 현재 획득한 점수에 따라 게임 클리어 여부 결정
			// (컬러)			
			if ( startPoint != null )
				colorClear = startPoint.UpdateScore();
			
			// 게임 종료 처리
			GameObject playerObj = SceneMgr.GetPlayerObj();
			if ( playerObj != null ) {
				Player3D player = SceneMgr.GetPlayerScr();
				if ( player != null ) {
					StartCoroutine( ControllerMgr.SetVibration( 0, 0.25f, 0.25f, 0.25f, 0f, 0f ) );
					// In game mode the player's clear menu shows the result and offers the next
					// level. Otherwise the clear menu is closed and the menu scene is loaded.
					if(inGameMode)
						player.SetClearMenu ( true, nextLevelName, colorClear );
					else
					{
						player.SetClearMenu(false, string.Empty, false);
						ClickToTheScene.GoToTheMenuWithDestroyEx(nextLevelName);
					}
				}
			}
		}
	} // GoToNextLevel ()
	
	/// <summary>
	/// Sets speed to 0 so the animation pauses on its current frame, recursing through the whole
	/// hierarchy. Does nothing while the gate is locked.
	/// </summary>
	void SetActiveAnimator ( Transform obj, bool active ) {
		if ( isLock == true )
			return;
		
		Animator animator = obj.GetComponent<Animator>();
		if ( animator != null ) {
			animator.speed = ( active == true ) ? 1.0f : 0.0f;
		}
		for ( int i = 0 ; i < obj.childCount ; ++i ) {
			SetActiveAnimator (obj.GetChild(i), active );
		}
	} // SetActiveAnimator ()
	
	/// <summary>
	/// The sprite is swapped only when the renderer and both sprites are set. Locking also stops
	/// the helper fade and animator changes.
	/// </summary>
	public void SetLock ( bool lk ) {
		isLock = lk;
		if ( gateSp != null && closed != null && opned != null ) {
			if ( lk == true ) {
				gateSp.sprite = closed;
			}
			else {
				gateSp.sprite = opned;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		bool down = SceneMgr.Input().Combo.WasPressed;
		
		// enemy 타입이면 enemy 오브젝트 확인 
		if ( type == GateType.enemy && isLock == false ) {
			UpdateGateState();
		}
		
		if ( isLock == false && isCollision == true ) {
			if ( down == true ) {
				if ( pcScr != null ) {
					// Both the current and the previous frame's menu state must be closed, so the
					// combo press that closes a menu cannot also send the player through the gate.
					if ( pcScr.isActiveMenu() == false && activeMenuBackup == false ) {
						// The player must be grounded to use the gate.
						if ( pcScr.isGroundedBySelf() ) {
							GoToNextLevel();
						}
					}
				}
			}
		}

		UpdateKeyHelper();

		// Updated at the end of the frame, so the check above always sees the menu state of the
		// previous frame.
		if(pcScr != null)
			activeMenuBackup = pcScr.isActiveMenu();

	} // Update ()

	void UpdateKeyHelper()
	{
		if(isLock == true)
			return;

		for(int i = 0; i < keyHelperList.Count; ++i)
		{
			SpriteRenderer spRend = keyHelperList[i];
			if(spRend != null)
			{
				float alpha = spRend.color.a;
				// Despite the name, this is a rate. At 2.2 per second a full fade takes about 0.45
				// s, or roughly 27 frames at 60 fps.
				float duration = 2.2f;

				if(isCollision == true)
				{
					// Skips the color write once alpha is within epsilon of full or of zero.
					if(Mathf.Abs(1f - spRend.color.a) > epsilon)
					{
						alpha += Time.deltaTime * duration;
						alpha = Mathf.Min(1f, alpha);

						spRend.color = new Color(spRend.color.r,
							spRend.color.g,
							spRend.color.b,
							alpha);
					}
				}
				else
				{
					if(Mathf.Abs(spRend.color.a) > epsilon)
					{
						alpha -= Time.deltaTime * duration;
						alpha = Mathf.Max(0f, alpha);

						spRend.color = new Color(spRend.color.r,
							spRend.color.g,
							spRend.color.b,
							alpha);
					}
				}
			}
		}

		for(int i = 0; i < keyTextList.Count; ++i)
		{
			TextMesh txt = keyTextList[i];
			if(txt != null)
			{
				float alpha = txt.color.a;
				float duration = 2.2f;

				if(isCollision == true)
				{
					if(Mathf.Abs(1f - txt.color.a) > epsilon)
					{
						alpha += Time.deltaTime * duration;
						alpha = Mathf.Min(1f, alpha);

						txt.color = new Color(txt.color.r,
							txt.color.g,
							txt.color.b,
							alpha);
					}
				}
				else
				{
					if(Mathf.Abs(txt.color.a) > epsilon)
					{
						alpha -= Time.deltaTime * duration;
						alpha = Mathf.Max(0f, alpha);
						
						txt.color = new Color(txt.color.r,
							txt.color.g,
							txt.color.b,
							alpha);
					}
				}
			}
		}
	}

	void OnTriggerEnter (Collider collision) {
		if (SceneMgr.IsPlayer(collision.gameObject) == true) {
			isCollision = true;
			SetActiveAnimator(transform, true);
		}
	} // OnTriggerEnter ()

	void OnTriggerStay (Collider collision) {
		// 캐릭터가 트리거 닿은 상태에서 자동으로 다음 스테이지 이동하는 
		// 현상 막기 (menuMode인 경우는 캐릭터 자동 회전 상태이기 때문에)
		if (menuMode == false && 
			SceneMgr.IsPlayer(collision.gameObject) == true ) {
			GoToNextLevel();
		}
	} // OnTriggerStay ()

	void OnTriggerExit (Collider collision) {
		if (SceneMgr.IsPlayer(collision.gameObject) == true) {
			isCollision = false;
			SetActiveAnimator(transform, false);
		}
	} // OnTriggerExit ()

	void OnCollisionStay ( Collision collision ) {
		// 캐릭터가 트리거 닿은 상태에서 자동으로 다음 스테이지 이동하는 
		// 현상 막기 (menuMode인 경우는 캐릭터 자동 회전 상태이기 때문에)
		if ( menuMode == false && 
			SceneMgr.IsPlayer( collision.gameObject ) == true ) {
			GoToNextLevel();
		}		
	} // OnCollisionStay ()

	// gate 타입 (normal / enemy) 
	GateType type;
	// startPoint 오브젝트 (없는 경우도 있음 - 메뉴 씬)
	StartPoint startPoint;
	// level 로딩 플래그 
	bool isEnded;
	// 메뉴 모드 여부 플래그 
	public bool menuMode;
	// enemy 타입 체크 오브젝트 리스트 
	// (enemy 게이트 오픈 조건인 모든 enemy 오브젝트가 있는 리스트) 
	public GameObject [ ] typeCheckList;
	// 게이트 닫힌 sprite
	public Sprite closed;
	// 게이트 오픈된 sprite
	public Sprite opned;
	// 게이트 그래픽 sprite renderer
	public SpriteRenderer gateSp;
	public string nextLevelName;
	Player3D pcScr;
	public AudioClip gateSfx;
	bool isCollision;
	bool isLock;
	bool activeMenuBackup;
    public GameObject keyHelper;
}
