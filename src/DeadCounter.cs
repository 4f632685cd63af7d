/*
 * Shows the saved death count on a TextMesh at Awake; a count of zero leaves the scene text
 * unchanged.
 */
using UnityEngine;

public class DeadCounter : MonoBehaviour 
{
	public TextMesh text;

	void Awake()
	{
		GameDB gamedb = SceneMgr.GetGameDB ();
		if (text != null && gamedb != null) {
			if(gamedb.savData != null && gamedb.savData.deadCount > 0){
				text.text = gamedb.savData.deadCount.ToString();
			}
		}
	}
}
