/*
 * Breaks a grouped object apart once every sprite in separators is disabled. Update checks the
 * array each frame. On the break it plays the effect and sound, restores the scale, detaches each
 * child, strips its Cannon and starts its CrashObject with a push based on the last frame's
 * movement. It then destroys itself. A null array never triggers, and an empty one triggers on the
 * first frame.
 */
using UnityEngine;

///
/// このスクリプトは分離格子に付けて、分離格子専用の処理を行います
/// 
///
public class Separator : MonoBehaviour
{
    ///
    /// related parameters
    ///
    public float forceScale = 2000f;
    public GameObject boomEffect;
    public Vector3 boomEffectOffset = Vector3.zero;
    public AudioClip boomSfx;
    public SpriteRenderer[] childObjs;
    public SpriteRenderer[] separators;


    /// <summary>
    /// Position at the end of the previous frame; its difference from the current position gives
    /// the push.
    /// </summary>
    private Vector3 prevPosition;
    /// <summary>
    /// Scale captured in Awake and restored before the children are released.
    /// </summary>
    private Vector3 localScale;

    void Awake()
    {
        this.prevPosition = this.transform.position;
        this.localScale = this.transform.localScale;
    }

    ///
    /// Update is called once per frame
    ///
    void Update()
    {
        bool hit = true;
        if (this.separators != null)
        {
            foreach (var sep in separators)
            {
                if (sep.enabled)
                {
                    hit = false;
                    break;
                }
            }
        }
        else
        {
            hit = false;
        }

        if (hit)
        {
            if (this.boomEffect != null)
            {
                Instantiate(this.boomEffect, this.transform.position + this.boomEffectOffset, Quaternion.identity);
            }
            SceneMgr.SfxPlay(this.boomSfx);

            // Read before the scale is restored, since a negative axis marks the reversed state
            // passed on to each child.
            bool reverseOn = this.transform.localScale.x < 0 || this.transform.localScale.y < 0;
            this.transform.localScale = this.localScale;

            if (this.childObjs != null)
            {
                for (int i = 0; i < this.childObjs.Length; i++)
                {
                    // Unparenting lets each piece survive the Destroy of this object.
                    this.childObjs[i].gameObject.transform.parent = null;

                    //重力を分離格子に追加する前に、生成された大砲は消す
                    var cannon = this.childObjs[i].GetComponent<Cannon>();
                    if (cannon != null)
                    {
                        Destroy(cannon);
                    }

                    var scr = this.childObjs[i].gameObject.GetComponent<CrashObject>();
                    if (scr != null)
                    {
                        //アタッチの仕方によるけど…スクリプト実行時点はAwake中なのでここで初期化しても無駄になる
                        scr.On = true; //自分で起動する
                        // Example: moving 0.01 since the last frame with forceScale 2000 gives a
                        // force of 20 in that direction.
                        scr.force = (this.transform.position - this.prevPosition) * this.forceScale;
                        scr.UpdateRigidBody(this.childObjs[i].enabled, reverseOn);
                    }
                }
            }

            Destroy(this.gameObject);
        }

        // Updated last, so the next frame measures a one-frame delta.
        this.prevPosition = this.transform.position;
    }
}
