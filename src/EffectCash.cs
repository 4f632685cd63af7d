/*
 * Keeps pools of effect instances, one list per prefab, under an object that is kept across scene
 * loads and handed to SceneMgr on waking. Each Enable call reuses an inactive instance of the
 * prefab or makes a new one, then places and activates it. Dash, landing, jump and attack effects
 * also get a timer that switches them off after effectSec. Sprite and cannonball instances stay
 * active until their user switches them off or ResetEffects switches every instance off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pools of effect instances made from the prefab fields and kept across scene loads. Each call
/// places and activates a free instance, adding one when none is free.
/// </summary>
public class EffectCash : MonoBehaviour
{
	public GameObject spriteCashPrefab;
	public GameObject dashEffectPrefab;
	public GameObject landingEffectPrefab;
	public GameObject jumpEffectPrefab;
	public GameObject attackEffectPrefab;
	public GameObject barrageCashPrefab;

	/// <summary>How long a one-shot effect (dash, landing, jump, attack) stays shown.</summary>
	public float effectSec = 0.5f;

	/// <summary>
	/// Keyed by the prefab asset; a prefab field left null never adds a key, since Enable returns
	/// null first.
	/// </summary>
	private Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	void Awake()
	{
		SceneMgr.SetEffectCash( this );
		DontDestroyOnLoad( gameObject );
	}

	GameObject Enable( GameObject prefab, Vector3 pos, Quaternion rot, Vector3 scale )
	{
		if ( prefab == null ) {
			return null;
		}

		List<GameObject> pool;
		if ( !pools.TryGetValue( prefab, out pool ) ) {
			pool = new List<GameObject>();
			pools[ prefab ] = pool;
		}
		// Instances destroyed elsewhere compare equal to null through Unity's equality, so they
		// are dropped here; Find would otherwise read activeSelf on a destroyed object and throw.
		pool.RemoveAll( obj => obj == null );

		GameObject free = pool.Find( obj => !obj.activeSelf );
		if ( free == null ) {
			free = Instantiate( prefab, pos, rot );
			// As a child of this object, the new instance is kept across scene loads along with
			// it.
			free.transform.parent = transform;
			pool.Add( free );
		}
		free.transform.position = pos;
		free.transform.rotation = rot;
		// Scale is set on every reuse because a pooled instance keeps the scale its last caller
		// gave it.
		free.transform.localScale = scale;
		// Activating after placing means a reused instance's OnEnable already sees its new
		// position.
		free.SetActive( true );
		return free;
	}

	GameObject EnableForAWhile( GameObject prefab, Vector3 pos, Quaternion rot, Vector3 scale )
	{
		GameObject obj = Enable( prefab, pos, rot, scale );
		if ( obj != null ) {
			// The timer runs on this component, so StopAllCoroutines in ResetEffects cancels it.
			StartCoroutine( DisableLater( obj ) );
		}
		return obj;
	}

	IEnumerator DisableLater( GameObject obj )
	{
		yield return new WaitForSeconds( effectSec );
		// The instance may have been destroyed during the wait.
		if ( obj != null ) {
			obj.SetActive( false );
		}
	}

	public SpriteRenderer EnableSpriteCash( Vector3 pos, Quaternion rot, Vector3 scale, Sprite sprite )
	{
		GameObject obj = Enable( spriteCashPrefab, pos, rot, scale );
		if ( obj == null ) {
			return null;
		}
		SpriteRenderer spRend = obj.GetComponent<SpriteRenderer>();
		if ( spRend != null ) {
			spRend.sprite = sprite;
		}
		return spRend;
	}

	public GameObject EnableDashEffect( Vector3 pos, Quaternion rot )
	{
		return EnableForAWhile( dashEffectPrefab, pos, rot, Vector3.one );
	}

	public GameObject EnableLandingEffect( Vector3 pos, Quaternion rot )
	{
		return EnableForAWhile( landingEffectPrefab, pos, rot, Vector3.one );
	}

	public GameObject EnableJumpEffect( Vector3 pos, Quaternion rot, Vector3 scale )
	{
		return EnableForAWhile( jumpEffectPrefab, pos, rot, scale );
	}

	public GameObject EnableAttackEffect( Vector3 pos, Quaternion rot )
	{
		return EnableForAWhile( attackEffectPrefab, pos, rot, Vector3.one );
	}

	/// <summary>
	/// A cannonball for BarrageShooter, which takes its CannonBall.
	/// </summary>
	public GameObject EnableBarrageCash( Vector3 pos, Quaternion rot, Vector3 scale )
	{
		return Enable( barrageCashPrefab, pos, rot, scale );
	}

	public void ResetEffects()
	{
		// Timers stop first, so none fires later and switches off an instance reused after the
		// reset.
		StopAllCoroutines();
		foreach ( List<GameObject> pool in pools.Values ) {
			for ( int i = 0; i < pool.Count; i++ ) {
				if ( pool[ i ] != null ) {
					pool[ i ].SetActive( false );
				}
			}
		}
	}
}
