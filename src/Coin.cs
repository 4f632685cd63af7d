/*
 * A collectible that removes itself at load if GameDB already records its id and type. When the
 * player touches it, it plays a sound and gives StartPoint a coinData record holding its id, type
 * and the active scene's hash. It is destroyed on any player touch, and nothing is recorded when
 * startPoint is null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Coin : MonoBehaviour {
	
	public enum coinType
	{
		normal,
		key
	}

	public coinType type;
	public short id = -1;
	public StartPoint startPoint;
	GameDB gameDB;
	public AudioClip coinSfx;
	
	// Use this for initialization
	void Awake () {
		gameDB = SceneMgr.GetGameDB ();

		if (gameDB != null && gameDB.checkCoin (id, (short)type))
						Destroy (this.gameObject);
	}

	void OnTriggerEnter( Collider collision ) {
		if( ! SceneMgr.IsPlayer( collision.gameObject )) return;

		if (startPoint != null)
		{
			SceneMgr.SfxPlay( coinSfx );
			GameDB.coinData tmpData = new GameDB.coinData();
			tmpData.id = id;
			tmpData.type = (short)type;
			tmpData.stageHashCode = Utility.generateHash( SceneManager.GetActiveScene().name );
			
			startPoint.AddItem(tmpData);
		}

		Destroy(this.gameObject);
	}
}
