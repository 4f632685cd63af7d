/*
 * Falling hazard that starts its physics when first enabled and destroys itself on contact or when
 * it leaves the map. The first enable turns on gravity and applies force and torque. Later disable
 * and enable pairs save and restore velocity, so reactivating resumes the same motion. On
 * destruction it kills a living player it touched, plays a sound and spawns an effect.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CrashObject : MonoBehaviour 
{
	public GameObject crashEffectPrefabs;
	public bool On = true;
	private bool firstOn = true;
	public Vector3 force = Vector3.zero;
	public Vector3 addForce = Vector3.zero;
	public Vector3 torque = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
	private Vector3 angularVelocity = Vector3.zero;

	private Rigidbody rgdbd;
	private Bounds mapOfBounds;

	public AudioClip expSfx;
	public LayerMask whatIsIgnore = 0;

	void Awake()
	{
		rgdbd = GetComponent<Rigidbody> ();

		mapOfBounds = SceneMgr.GetBoundOfMap();
		Vector2 mapPlus = new Vector2 (Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize);

		// Extends the map vertically by the camera's half-height, then Expand(1.3) adds 0.65 on
		// every side. E.g. map y 0..10 with orthographicSize 5 becomes -5.65..15.65.
		mapOfBounds.SetMinMax (new Vector3(mapOfBounds.min.x, mapOfBounds.min.y - mapPlus.y, mapOfBounds.min.z), new Vector3(mapOfBounds.max.x, mapOfBounds.max.y + mapPlus.y, mapOfBounds.max.z));
		mapOfBounds.Expand (1.3f);
	}

 	public void UpdateRigidBody(bool enable, bool flip)
	{
		if (On && rgdbd != null) {
			if (firstOn) {
				if (enable) {
					rgdbd.useGravity = true;
					rgdbd.isKinematic = false;
					rgdbd.AddForce (force + addForce);
					if (torque.sqrMagnitude > 0)
					{
						// Torque is reversed when flip is set or the object looks mirrored: z
						// rotation of 180 or more, or a negative scale axis.
						if (flip == true || (transform.rotation.eulerAngles.z >= 180 || transform.localScale.x < 0 || transform.localScale.y < 0)) {
							rgdbd.AddTorque (-torque);
						}
						else {
							rgdbd.AddTorque (torque);
						}
					}
					velocity = rgdbd.velocity;
					angularVelocity = rgdbd.angularVelocity;
					firstOn = false;
				}
			} else {
				if (enable) {
					rgdbd.WakeUp ();
					rgdbd.velocity = velocity;
					rgdbd.angularVelocity = angularVelocity;
				} else {
					velocity = rgdbd.velocity;
					angularVelocity = rgdbd.angularVelocity;
					rgdbd.Sleep ();
				}
			}
		}
	}

	void OnEnable()
	{
		UpdateRigidBody (true, false);
	}
	
	void OnDisable()
	{
		UpdateRigidBody (false, false);
	}

	void CheckState(GameObject obj)
	{
		if (On) {
			if (obj != null) {
				// Touching an object on an ignored layer does nothing; the crash object survives.
				if((whatIsIgnore & 1 << obj.gameObject.layer) > 0)
				{
					return;
				}

				if (SceneMgr.IsPlayer (obj)) {
					Player3D player = obj.GetComponent<Player3D> ();
					if (player != null && !player.IsDead ()) {
						player.Dead ();
					}
				}
			}

			SceneMgr.SfxPlay (expSfx);

			// The cache, when present, plays its landing effect instead of instantiating the
			// prefab.
			if (crashEffectPrefabs != null) 
			{
				EffectCash cash = SceneMgr.GetEffectCash();
				if(cash != null)
				{
					cash.EnableLandingEffect(transform.position, Quaternion.identity);
				}
				else
				{
					Instantiate(crashEffectPrefabs, transform.position, Quaternion.identity);
				}
			}

			Destroy (gameObject);
		}
	}

	void Update()
	{
		if (!mapOfBounds.Contains (transform.position)) {
			CheckState(null);
		}
	}

	void OnTriggerEnter(Collider collision)
	{
		CheckState(collision.gameObject);
	}

	void OnCollisionEnter(Collision collision)
	{
		CheckState(collision.gameObject);
	}
}
