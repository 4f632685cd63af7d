/*
 * Makes an object collapse once StartCollapsibility is called: it plays a sound and sets the
 * animator's AnimID to 1. When a non-looping animation state finishes, player-layer children are
 * unparented so they survive. The object is then destroyed, along with any ancestors whose only
 * child it is. checkDestroy reports whether that has begun.
 */
using UnityEngine;

public class FallingObject : MonoBehaviour
{
    private bool destroy = false;
    public UnityEngine.Animator animator;
    public UnityEngine.LayerMask whatIsPlayer;
    public AudioClip collapsibilitySfx;

    public float speed = 1.0f;

    private bool bLife = true;
    void Awake()
    {
        animator.speed = speed;
    }

    /// <summary>
    /// Walks children from last to first, because unparenting one removes it and shifts the indices
    /// of those after it.
    /// </summary>
    void ReleasePlayer(UnityEngine.GameObject obj)
    {
        //> find all children
        for (int i = obj.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = obj.transform.GetChild(i);
            // A child on layer 8 gives bit 256; a nonzero AND means that layer is in whatIsPlayer.
            if (((1 << child.gameObject.layer) & whatIsPlayer) > 0)
            {
                child.parent = null;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsCollapsibility())
        {
            //> detect animator ending
            if (animator.GetCurrentAnimatorStateInfo(0).loop == false)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9999f)
                {
                    destroy = true;
                    UnityEngine.GameObject obj = this.gameObject;
                    ReleasePlayer(obj);
                    // Climbs while the parent would be left empty, so one Destroy removes the
                    // whole emptied chain.
                    while (obj.transform.parent != null && obj.transform.parent.childCount == 1)
                    {
                        obj = obj.transform.parent.gameObject;
                        ReleasePlayer(obj);
                    }
                    Destroy(obj);
                }
            }
        }
    }

    public bool checkDestroy()
    {
        return destroy;
    }

    public bool IsCollapsibility()
    {
        return !bLife;
    }
    public void StartCollapsibility()
    {
        // Makes repeated calls do nothing, so the sound and trigger fire once.
        if (bLife)
        {
            SceneMgr.SfxPlay(collapsibilitySfx);
            animator.SetInteger("AnimID", 1);
            bLife = false;
        }
    }
}
