using UnityEngine;

/// <summary>
/// An enemy that the player's dash hits: it refills the player's combo gauge by
/// regenerationGauge, loses life and is switched off at 0.
/// </summary>
public class EnemyObj : MonoBehaviour
{
	public int regenerationGauge = 40;
	public int life = 100;

	private bool damaged = false;

	public void Reaction( int damage )
	{
		life -= damage;
		damaged = true;

		if ( life <= 0 ) {
			gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// True once after each hit.
	/// </summary>
	public bool IsDamaged()
	{
		bool result = damaged;
		damaged = false;
		return result;
	}
}
