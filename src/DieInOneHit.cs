using UnityEngine;

/// <summary>
/// Touching it kills the player, unless checkDashMode is set and the player is dashing.
/// </summary>
public class DieInOneHit : MonoBehaviour
{
	public bool checkDashMode = false;

	void OnTriggerEnter( Collider collision )
	{
		if ( !SceneMgr.IsPlayer( collision.gameObject ) ) {
			return;
		}

		Player3D player = collision.gameObject.GetComponent<Player3D>();
		if ( player != null && !player.IsDead() ) {
			if ( checkDashMode && player.IsDashMode() ) {
				return;
			}
			player.Dead();
		}
	}
}
