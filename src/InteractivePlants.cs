/*
 * Plays a plant animation once when the player walks into the trigger while moving. The animator
 * stays disabled until then. AnimID is 1 when the player is left of the plant and 2 otherwise.
 */
using UnityEngine;

public class InteractivePlants : MonoBehaviour {

	public Animator animator;
	Player3D playerScr;
	// Use this for initialization
	void Awake () 
	{
		playerScr = SceneMgr.GetPlayerScr();

		if(animator != null)
		animator.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(animator != null && animator.enabled)
		{
			// Near the end of the clip, the animator is rewound to time zero and disabled until
			// the next trigger.
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9999f)
			{
				animator.Play(0, -1, 0f);
				animator.enabled = false;
			}
		}
	}

	void OnTriggerEnter (Collider collision) 
	{
		if(animator == null)
			return;

		if (SceneMgr.IsPlayer(collision.gameObject) == true) 
		{
			if(playerScr == null || (playerScr != null && playerScr.IsMoving() == false))
				return;

			animator.enabled = true;
			if(collision.gameObject.transform.position.x < transform.position.x)
			{
				animator.SetInteger("AnimID", 1);
			}
			else
			{
				animator.SetInteger("AnimID", 2);
			}

			animator.Play(0, -1, 0f);
		}
	}
}
