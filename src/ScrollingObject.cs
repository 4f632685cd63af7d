/*
 * Tracks how far its transform moved over the last frame. While touching a player that is alive
 * and has no parent, it shoves that player sideways by the width of the box the two bounds checks
 * return, in the direction of its own last horizontal move.
 */
using UnityEngine;

public class ScrollingObject : MonoBehaviour
{
	private Collider colliderComp;

	/// <summary>
	/// Sampled in Update; their difference is the per-frame move that GetMove reports.
	/// </summary>
	private Vector3 position = Vector3.zero;
	private Vector3 lastPosition = Vector3.zero;
	
	void Awake()
	{
		// Seeding both with the start position makes the first GetMove zero rather than a jump
		// from the origin.
		lastPosition = position = transform.position;

		colliderComp = GetComponent<Collider>();
	}

	// Update is called once per frame
	void Update () {
		lastPosition = position;
		position = transform.position;
	}

	void LateUpdate() {

	}

	public Vector3 GetMove() {
		return position - lastPosition;
	}

	private void PushObj(Collision collision)
	{
		if (SceneMgr.IsPlayer(collision.gameObject))
		{
			Player3D player3D = collision.gameObject.GetComponent<Player3D>();
			// A player parented to another transform is skipped and not pushed here.
			if (player3D != null && !player3D.IsDead() && player3D.transform.parent == null)
			{
				Vector3 max = Vector3.zero;
				Vector3 min = Vector3.zero;

				Vector3 thisMax = colliderComp.bounds.max;
				Vector3 thisMin = colliderComp.bounds.min;

				Vector3 otherMax = collision.collider.bounds.max;
				Vector3 otherMin = collision.collider.bounds.min;

				if (Utility.AABBvsAABB(thisMax, thisMin, otherMax, otherMin, out max, out min))
				{
					Vector3 move = GetMove();

					// Only x is used: a returned box from x=1.0 to x=1.3 pushes 0.3, negated when
					// this object last moved left; a move.x of zero counts as rightward.
					Vector3 vec = new Vector3(max.x - min.x, 0, 0);
					vec.x *= (move.x >= 0) ? 1.0f : -1.0f;

					// A zero-width result makes no ControllerMove call.
					if(vec.magnitude > 0)
						player3D.ControllerMove(vec);
				}

				

			}
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		PushObj(collision);
	}
	void OnCollisionStay(Collision collision)
	{
		PushObj(collision);
	}
	void OnCollisionExit(Collision collision)
	{

	}
}
