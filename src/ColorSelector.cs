/*
 * Colours a sprite, UI Image or TextMesh from the CoreValues colour set at colorIndex and
 * registers coloured sprites with SceneMgr. The first time SetObjectColor gets a registrable
 * index, it caches the object's renderers, colliders, behaviours and rigidbodies.
 * SetActiveForColor then switches all of them together, and OnDestroy unregisters the object.
 * Update keeps objects marked rotationCorrect upright whatever their parent's z rotation.
 */
using UnityEngine;

public class ColorSelector : MonoBehaviour {

	public Color[] Colors;
	public bool rotationCorrect;
	public bool ignore;

	/// <summary>
	/// The default of 4 is one of the indices that SetObjectColor never registers.
	/// </summary>
	public int colorIndex = 4;

	SpriteRenderer spRend;
	bool registered = false;
	/// <summary>
	/// Remembers the last state applied by SetActiveForColor, so a repeated call with the same
	/// value returns at once.
	/// </summary>
	bool enabled = true;

	Renderer[] rends;
	Collider[] colls;
	Behaviour[] bhv;
	Rigidbody[] rgd;

	public SpriteRenderer GetSprRend() {
		return spRend;
	}

	// Use this for initialization
	void Awake () {
		CheckLayer ();

		spRend = GetComponent<SpriteRenderer>();
		SetObjectColor (colorIndex);
	}

	/// <summary>
	/// Runs before the colour is set. An object on the default layer that has a collider is moved
	/// to the collider default layer.
	/// </summary>
	void CheckLayer() {
		if (gameObject.layer == SceneMgr.GetGameDB ().GetDefaultLayer ()) {
			Collider collider = GetComponent<Collider> ();
			if( collider != null )
				gameObject.layer = SceneMgr.GetGameDB().GetColliderDefaultLayer();
		}
	}

	void OnDestroy() {
		// Only registered objects are removed, and from both SceneMgr lists.
		if (registered && spRend != null) {
			SceneMgr.DeleteInactiveObj( this );
			SceneMgr.DeleteColorObj( this );
			registered = false;
		}
	}

	/// <summary>
	/// Uses the collider array that is filled only when the object registers in SetObjectColor.
	/// </summary>
	public void SetActiveForColliders(bool enable) {
		for (int i=0; i<colls.Length; i++)
		{
			colls[i].enabled = enable;
		}
	}

	public void SetActiveForColor(bool enable) {
		if (enabled == enable)
			return;

		for (int i=0; i<rends.Length; i++)
		{
			rends[i].enabled = enable;
		}
		
		for (int i=0; i<colls.Length; i++)
		{
			colls[i].enabled = enable;
		}
		
		for (int i=0; i<bhv.Length; i++)
		{
			bhv[i].enabled = enable;
		}
		
		// Rigidbodies are put to sleep or woken rather than disabled.
		for (int i=0; i<rgd.Length; i++)
		{
			if(enable)
				rgd[i].WakeUp();
			else
				rgd[i].Sleep();
		}

		enabled = enable;
	}
	
	public void Update() {
		if (rotationCorrect && transform.parent != null)
		{
			// Turned back by the parent's angle in degrees, so the object stays upright.
			float parentRot = transform.parent.rotation.eulerAngles.z;
			transform.localRotation = Quaternion.identity;
			transform.Rotate ( Vector3.forward, -parentRot );
		}
	}

	/// <summary>
	/// True when every collider is a trigger, and also when there are none.
	/// </summary>
	public bool IsNonColliderObj() {
		for (int i=0; i<colls.Length; i++)	
			if( ! colls[i].isTrigger) return false;

		return true;
	}
	
	public void SetObjectColor(int index)
	{
		// Registration happens at most once and needs a SpriteRenderer, so Image and TextMesh
		// objects never register. For example, index 2 registers the object, and a later change to
		// 4 keeps it registered.
		if (! registered && spRend != null && index!=4 && index!=6 && index!=8) {
			rends = GetComponents<Renderer> ();
			colls = GetComponents<Collider> ();
			bhv = GetComponents<Behaviour> ();
			rgd = GetComponents<Rigidbody> ();

			SceneMgr.AddColorObj( this );
			registered = true;
		}

		colorIndex = index;

		CoreValues cv = SceneMgr.GetCoreValues ();
		if (cv != null) {
			Colors = cv.GetColorSet ();
			
			if (spRend != null) {
				if( ! ignore)
				{
					// An index outside the set, or a missing set, gives black; ignore forces
					// white. Nothing is recoloured when CoreValues is null.
					if (Colors != null && colorIndex >= 0 && colorIndex < Colors.Length)
						spRend.color = Colors [colorIndex];
					else
						spRend.color = Color.black;
				}
				else
				{
					spRend.color = Color.white;
				}
			}
			else {
				// Without a sprite, an Image is tried first and then a TextMesh.
				UnityEngine.UI.Image imageComp = GetComponent<UnityEngine.UI.Image>();
				if( imageComp != null ) {
					if( ! ignore)
					{
						if (Colors != null && colorIndex >= 0 && colorIndex < Colors.Length)
							imageComp.color = Colors [colorIndex];
						else
							imageComp.color = Color.black;
					}
					else
					{
						imageComp.color = Color.white;
					}
				}
				else {
					TextMesh tm = GetComponent<TextMesh>();
					if( tm != null ) {
						if( ! ignore)
						{
							if (Colors != null && colorIndex >= 0 && colorIndex < Colors.Length)
								tm.color = Colors [colorIndex];
							else
								tm.color = Color.black;
						}
						else
						{
							tm.color = Color.white;
						}
					}
				}
			}
		}
	}
}
