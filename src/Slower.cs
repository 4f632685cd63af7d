/*
 * Briefly drops Time.timeScale to timeScl for slowSec after StartTheSlowMotion, then restores the
 * scale from before the slowdown. Requests are handled in the next Update and are dropped while
 * the player is dead.
 */
using UnityEngine;

public class Slower : MonoBehaviour
{
	public float slowSec = 0.25f;
	public float timeScl = 0.08f;

	private float currentTime;

	private float backupTimeScale = 1.0f;

	private bool startTheSlowMotion = false;
	private bool requestSlowMotion = false;

	void Awake()
	{
		backupTimeScale = Time.timeScale;
	}

	void OnDisable()
	{
		if (startTheSlowMotion)
			Time.timeScale = backupTimeScale;
	}

	void OnDestroy()
	{
		if (startTheSlowMotion)
			Time.timeScale = backupTimeScale;
	}
	
	// Update is called once per frame
	void Update () {
		if (requestSlowMotion) {
			if (!SceneMgr.GetPlayerScr ().IsDead ()) {
				// A repeat request during slow motion only restarts the timer, so the stored scale
				// is still the one from before the slowdown.
				if (!startTheSlowMotion) {
					backupTimeScale = Time.timeScale;
				}
				
				Time.timeScale = timeScl;
				startTheSlowMotion = true;
				currentTime = 0;
			}
			requestSlowMotion = false;
		}

		if (startTheSlowMotion) {
			if (currentTime >= slowSec) {
				Time.timeScale = backupTimeScale;
				startTheSlowMotion = false;
			}

			// Time.deltaTime is scaled, so slowSec is counted in slowed time: 0.25 at scale 0.08
			// lasts about 3.1 real seconds.
			currentTime += Time.deltaTime;
		}
	}

	public void StartTheSlowMotion() {
		requestSlowMotion = true;
	}
}
