/*
 * Starts the chosen BGM track when the object wakes and lets other code change the track or the
 * volume through SceneMgr.
 */
using UnityEngine;

public class BGMSelector : MonoBehaviour
{
	public enum BGMTrack : int {
		Track00=0,
		Track01=1,
		Track02=2,
		Track03=3,
		Track04=4,
		Track05=5,
		Track06=6,
		Track07=7,
		Track08=8,
		Track09=9,
		Track10=10,
		/// <summary>
		/// None, 11, is the default selectTrack and is passed to SceneMgr.BGMPlay like any other
		/// value.
		/// </summary>
		None=11
	}

	public BGMSelector.BGMTrack selectTrack = BGMSelector.BGMTrack.None ;
	
	private void Awake()
	{
		SceneMgr.BGMPlay (selectTrack);
	}

	public void Play( BGMSelector.BGMTrack track )
	{
		SceneMgr.BGMPlay (track);
		// Storing the track keeps selectTrack equal to the last track requested.
		selectTrack = track;
	}

	public void Volume( float vol )
	{
		SceneMgr.SetBGMVolume (vol);
	}

}
