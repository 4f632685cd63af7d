/*
 * A trigger switch: when an object on a checker layer enters, it applies its colour through
 * SceneMgr by checking player overlap and then recolouring objects. It registers with the player,
 * which calls SetComboMode. SwitchMode decides what happens after use: the switch is destroyed, or
 * hidden at zero alpha until OnEnable, or in TimerMode the previous background colour is saved and
 * restored after operationalSec. The material colour also acts as state, because disableColor
 * (same RGB, alpha 0.5) blocks triggering.
 */
using UnityEngine;

public class ColorSwitch : MonoBehaviour {

	public enum SwitchMode
	{
		NormalMode,
		DisposableMode,
		DisableMode,
		TimerMode
	}
	
	Color[] Colors;
	Color disableColor;
	/// <summary>
	/// Index into the CoreValues colour set; the default is 3.
	/// </summary>
	public int colorIndex= 3;

	public SwitchMode switchMode = SwitchMode.NormalMode;
	public float operationalSec = 3.0f;
	public AudioClip switchSfx;

	public Sprite normalSprite;
	public Sprite disposableSprite;
	public Sprite timerSprite;

	/// <summary>
	/// Timer state: timerTick counts down from operationalSec, and timerColorBackup holds the
	/// background colour to restore.
	/// </summary>
	public bool isDuringOperation;
	public float timerTick;
	public Color timerColorBackup;

	/// <summary>
	/// Only objects on these layers trigger, dim or undim the switch.
	/// </summary>
	public LayerMask whatIsChecker;
	Player3D player;
	public SphereCollider SphereCollider;
	
	ProgressBar switchBar;
	Renderer rendererComp;
	SpriteRenderer sprRendComp;

	void Awake() {
		rendererComp = GetComponent<Renderer> ();
		sprRendComp = GetComponent<SpriteRenderer> ();
		
		player = SceneMgr.GetPlayerScr ();
        if(player != null)
            player.AddColorSwitch(this);

		switchBar = player.GetComboBarScr ();

		Colors = SceneMgr.GetCoreValues ().GetColorSet ();
		if (Colors != null && colorIndex >= 0 && colorIndex < Colors.Length) {
			rendererComp.material.color = Colors [colorIndex];

			// The same colour at half alpha, so it differs from the usable colour and marks the
			// switch as blocked.
			disableColor = new Color (Colors [colorIndex].r, Colors [colorIndex].g, Colors [colorIndex].b, 0.5f);
		}

		if (switchMode == SwitchMode.TimerMode)
			sprRendComp.sprite = timerSprite;
		else if (switchMode == SwitchMode.DisposableMode)
			sprRendComp.sprite = disposableSprite;
		else
			sprRendComp.sprite = normalSprite;
	}

	/// <summary>
	/// Acts only in TimerMode. When combo starts, the switch dims and a running timer ends; the
	/// backup colour is restored only if the background still shows this switch's colour. When
	/// combo ends, the switch stays dim while anything on the checker layers overlaps its sphere.
	/// </summary>
	public void SetComboMode( bool comboMode ) {
		if (switchMode != SwitchMode.TimerMode || rendererComp == null)
			return;

		if (comboMode) {			
			rendererComp.material.color = disableColor;

			if (isDuringOperation) {
				// With no colour set, or an index past its end, the switch only stays dimmed.
				if (Colors == null || colorIndex >= Colors.Length) return;

				if (Camera.main.backgroundColor != Colors [colorIndex]) {
					rendererComp.material.color = Colors [colorIndex];
					SetDuringOperation (false);
				} else {	
					SceneMgr.CheckOverlapPlayer (timerColorBackup);
					SceneMgr.ApplyObjsByTheColor (timerColorBackup);
					
					SetDuringOperation (false);

					UpdateSwitchBar();
				}
			}
		} else {			
			if (Physics.CheckSphere (transform.position + SphereCollider.center, SphereCollider.radius, whatIsChecker))
				rendererComp.material.color = disableColor;
			else
				rendererComp.material.color = Colors [colorIndex];
		}
	}

	void UpdateTimerMode() {
		if (switchMode != SwitchMode.TimerMode)
						return;

		if (! isDuringOperation)
						return; //not activated		

		if (Colors == null || colorIndex >= Colors.Length) return;

		// If the background no longer shows this colour, the timer ends without restoring the
		// backup.
		if (Camera.main.backgroundColor != Colors [colorIndex]) {
			rendererComp.material.color = Colors [colorIndex];
			SetDuringOperation (false);

			return;
		}

		// With operationalSec 3, after 1.5 s timerTick is 1.5 and the bar shows 0.5.
		timerTick -= Time.deltaTime;			

		// The timer ends at zero or when combo starts; the saved background colour is then
		// reapplied to the player check and to the objects.
		if (timerTick <= 0.0f || player.GetStartCombo()) {
			rendererComp.material.color = Colors [colorIndex];

			SceneMgr.CheckOverlapPlayer (timerColorBackup);
			SceneMgr.ApplyObjsByTheColor (timerColorBackup);

			SetDuringOperation (false);

			UpdateSwitchBar();
		}
		else {			
			UpdateSwitchBar();
		}
	}

	void SetDuringOperation(bool val) {
		isDuringOperation = val;
		UpdateSwitchBar ();
	}

	void UpdateSwitchBar() {
		if (switchBar == null)
						return;

		// The bar is full (1) when idle; otherwise it shows the clamped fraction of time left.
		switchBar.AdjustScale (isDuringOperation ? Mathf.Clamp (timerTick / operationalSec, 0, 1) : 1);
	}
	
	// Update is called once per frame
	void Update () {		
		UpdateTimerMode ();
	}

	/// <summary>
	/// Puts sprite alpha back to 1, undoing the hide from a DisableMode use.
	/// </summary>
	void OnEnable() {
		Color color = sprRendComp.color;
		sprRendComp.color = new Color (color.r, color.g, color.b, 1.0f);
	}
	
	void OnTriggerEnter( Collider collision )
	{		
		// Fires only for checker layers, when the background is not already this colour and the
		// switch is not dimmed, nor hidden by a use in DisableMode.
		if (((whatIsChecker.value & (1 << collision.gameObject.layer)) > 0) &&
			 Colors != null &&
			 colorIndex < Colors.Length &&
			 Camera.main.backgroundColor != Colors [colorIndex] &&
			 rendererComp.material.color != disableColor &&
			 sprRendComp.color.a > 0.0f) {

			// The steps below run in every mode, and the colour is applied after the mode's own
			// handling. Unity's Destroy takes effect at the end of the frame, so the colour calls
			// still run for a disposable switch.
			SceneMgr.SfxPlay(switchSfx);

			if( switchMode == SwitchMode.DisposableMode ) {
				Destroy( gameObject );
			}
			else if( switchMode == SwitchMode.DisableMode ) {
				Color color = sprRendComp.color;			
				sprRendComp.color = new Color (color.r, color.g, color.b, 0.0f);
			}
			else if( switchMode == SwitchMode.TimerMode ) {
				// A second entry while the timer runs neither restarts it nor overwrites the
				// backup.
				if( ! isDuringOperation ) {
					timerColorBackup = Camera.main.backgroundColor;
					timerTick = operationalSec;
				
					SetDuringOperation( true );
				}
			}

			SceneMgr.CheckOverlapPlayer( Colors[colorIndex] );
			SceneMgr.ApplyObjsByTheColor(Colors[colorIndex]);	
		}
	}

	void OnTriggerStay( Collider collision ) {
		// While something on a checker layer stays inside, the switch is dimmed whenever the
		// background differs from its material colour.
		if (((whatIsChecker.value & (1 << collision.gameObject.layer)) > 0) &&
			 Colors != null &&
			 colorIndex < Colors.Length &&
			 Camera.main.backgroundColor != Colors [colorIndex] &&
			 Camera.main.backgroundColor != rendererComp.material.color) {

			rendererComp.material.color = disableColor;
		}
	}
	
	void OnTriggerExit( Collider collision )
	{
		// On exit the full colour returns, except in TimerMode during combo, where the switch
		// stays dimmed.
		if (((whatIsChecker.value & (1 << collision.gameObject.layer)) > 0) &&
			 Colors != null &&
			 colorIndex < Colors.Length &&
			 Camera.main.backgroundColor != Colors [colorIndex]) {
			
			if( switchMode == SwitchMode.TimerMode && player != null && player.GetStartCombo() ) {
				rendererComp.material.color = disableColor;
			}
			else {
				rendererComp.material.color = Colors[colorIndex];
			}
		}
	}

	/// <summary>
	/// Ends a running timer without restoring the background, resets the bar, and unregisters from
	/// the player.
	/// </summary>
	void OnDestroy() {
		if (isDuringOperation) {
			SetDuringOperation(false);
		}

		if (player != null)
            player.DeleteColorSwitch(this);
	}
}
