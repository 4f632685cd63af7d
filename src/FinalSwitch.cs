/*
 * Ends a level when triggered. SwitchOn locks player control, restarts the assigned particle
 * systems, optionally starts a BGM track and slows time, then arms a countdown that Update
 * advances. The start flag arms the countdown and the end flag makes the exit run once. When the
 * countdown ends, the player's clear menu is set, the StartPoint found in Awake updates the score
 * if saveMode is on, and ClickToTheScene loads nextLevelName. Entering the trigger calls SwitchOn
 * unless enemyMode is set.
 */
using UnityEngine;

//=============================================================================
/// <summary>
/// FinalSwitch
/// </summary>
//=============================================================================
public class FinalSwitch : MonoBehaviour
{
	// The tiem until load next level.
	public float delay = 1.0f;

    // The time-scale while the delay.
    public float timeScale = 0.1f;
    /// <summary>
    /// Accumulates Time.deltaTime, which is already scaled by timeScale, so delay 1.0 with
    /// timeScale 0.1 takes about ten real seconds.
    /// </summary>
    private float startDelay = 0.0f;
    private bool start = false;
    private bool end = false;
    public string nextLevelName = null;
    public ParticleSystem[] particleSystems = null;
	public bool enemyMode = false;
	public bool saveMode = false;
	public BGMSelector.BGMTrack track = BGMSelector.BGMTrack.None;

	private StartPoint startPoint = null;

	//-------------------------------------------------------------------------
	/// <summary>
	/// Awake this instance.
	/// </summary>
	//-------------------------------------------------------------------------
	void Awake()
	{
		GameObject obj = GameObject.Find( "StartPoint" );
		if( obj != null ) {
			startPoint = obj.GetComponent<StartPoint>();
		}
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Update this instance.
	/// </summary>
	//-------------------------------------------------------------------------
	void Update ()
    {
	    if( start ) {
	    	// The end flag keeps the exit to a single run even though start stays true afterwards.
	    	if( end == false && startDelay >= delay ) {
                SceneMgr.SetFadeSec( 1.2f );
                GameObject playerObj = SceneMgr.GetPlayerObj();
                if( playerObj != null ) {
                    Player3D scr = SceneMgr.GetPlayerScr();

                    if( scr != null ) {
                        if( saveMode && startPoint != null ) {
							startPoint.UpdateScore();
							// [Vibration] Save state of goal.
							StartCoroutine( ControllerMgr.SetVibration( 0, 0.25f, 0.25f, 0.25f, 0.0f, 0.0f) );
                        }

                        scr.SetClearMenu( false, string.Empty, false );
                        ClickToTheScene.GoToTheMenuWithDestroyEx( nextLevelName );
                    }
                }
		        // Set even when no player is found, so the exit is never retried.
		        end = true;
		    }
		    else {
		        startDelay += Time.deltaTime;
		    }
		}
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Function by UI.
	/// </summary>
	//-------------------------------------------------------------------------
	public void SwitchOn() {
        // Calls after the first are ignored, so re-entering the trigger does not restart the
        // countdown or the effects.
        if (start == false) {
            GameObject playerObj = SceneMgr.GetPlayerObj();
            if (playerObj != null) {
                Player3D scr = SceneMgr.GetPlayerScr();
            	if( scr != null ) {
            		scr.SetControlMode(false);
				}
            }

			if (particleSystems != null) {
				for( int i = 0; i < particleSystems.Length; i++ ) {
					particleSystems[ i ].gameObject.SetActive( true );
					// Stop before Play restarts each system from the beginning even if it was
					// already playing.
					particleSystems[ i ].Stop();
					particleSystems[ i ].Play();
				}
			}

			if( track != BGMSelector.BGMTrack.None ) {
				SceneMgr.BGMPlay( track );
			}

			// Slowness effect.
			Time.timeScale = timeScale;
			startDelay = 0.0f;
            start = true;
            end = false;
        }
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// Trigger process.
	/// </summary>
	//-------------------------------------------------------------------------
	void OnTriggerEnter( Collider collision ) {
		// With enemyMode the trigger does nothing, so only a direct call to SwitchOn can end the
		// level.
		if( enemyMode ) {
			return;
		}

		SwitchOn();
    }
}
