/*
 * A projectile that moves a fixed distance along its up axis every physics step and can home on
 * the player for a limited time. Cannon calls SetInfo right after spawning it, which overwrites
 * the inspector defaults before the first FixedUpdate. The ball deactivates itself when it leaves
 * an enlarged copy of the map bounds or touches any trigger. It kills the player when the touched
 * object is the player's barrier collider.
 */
using UnityEngine;

///
/// this script owned by cannon ball
///
///
public class CannonBall : MonoBehaviour
{
    ///
    /// related parameters
    ///
    public float speed = 1f;
    public GameObject effectPrefab;
    public bool guidedCannonBall;
    public float inductionTime = 2.5f;
    public float lerpSpeed = 0.2f;
    public AudioClip boomSfx;

    ///
    /// private value
    ///
    float currentTime = 0;
    /// <summary>
    /// Homing blend weight from 0 to 1, reset together with startRot when the ball is enabled.
    /// </summary>
    float lerpTime;
    float startRot;
    Rigidbody rgdBody;
    Bounds mapOfBounds;
    Collider playerCollider;

    ///
    /// initialize values
    ///
    void Awake()
    {
        this.rgdBody = this.GetComponent<Rigidbody>();
        this.mapOfBounds = SceneMgr.GetBoundOfMap();
        Vector2 mapPlus = new Vector2(Camera.main.orthographicSize * Camera.main.aspect, Camera.main.orthographicSize);
        // Stretches the box vertically by the camera's orthographic half-height on each side;
        // Expand then adds 1.3 to its size, 0.65 per side. Example: y from 0 to 10 with size 5
        // becomes −5 to 15, then −5.65 to 15.65.
        this.mapOfBounds.SetMinMax(new Vector3(this.mapOfBounds.min.x, this.mapOfBounds.min.y - mapPlus.y, this.mapOfBounds.min.z),
          new Vector3(this.mapOfBounds.max.x, this.mapOfBounds.max.y + mapPlus.y, this.mapOfBounds.max.z));
        this.mapOfBounds.Expand(1.3f);
        {
            var pl = SceneMgr.GetPlayerObj();
            if (pl != null)
            {
                this.playerCollider = pl.GetComponent<Collider>();
            }
        }

        startRot = this.transform.rotation.eulerAngles.z;
        lerpTime = 0;
    }
    ///
    /// OnEnable is called whenever the object becomes enabled
    ///
    void OnEnable()
    {
        this.mapOfBounds = SceneMgr.GetBoundOfMap();
        startRot = this.transform.rotation.eulerAngles.z;
        lerpTime = 0;
    }

    ///
    /// FixedUpdate is called once per physics step
    ///
    void FixedUpdate()
    {
        //範囲外に出たら、移動処理を止める
        if (!this.mapOfBounds.Contains(this.transform.position))
        {
            this.gameObject.SetActive(false);
        }
        //CannonBallの移動方向制御
        if (this.guidedCannonBall && this.playerCollider != null && this.playerCollider.enabled && this.currentTime <= this.inductionTime)
        {
            // Homing lasts only while currentTime ≤ inductionTime and the player collider is
            // enabled; after that the heading stays fixed.
            Vector3 collPos = this.playerCollider.bounds.center;
            float dx = collPos.x - this.transform.position.x;
            float dy = collPos.y - this.transform.position.y;
            float rotZ = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
            // Same up-axis aim as Cannon, but not wrapped into 0–360 here.
            float rotAngle = rotZ - 90;

            if (lerpTime < 1.0)
            {
                Quaternion from = Quaternion.Euler(0f, 0f, startRot);
                Quaternion to = Quaternion.Euler(0f, 0f, rotAngle);
                // Feeding the result back into startRot makes each step blend from the current
                // heading with a growing weight. The turn speeds up until lerpTime hits 1 and the
                // ball points straight at the player.
                this.transform.rotation = Quaternion.Lerp(from, to, lerpTime);
                startRot = this.transform.rotation.eulerAngles.z;
            }
            else
            {
                this.transform.rotation = Quaternion.Euler(0f, 0f, rotAngle);
            }
            currentTime += Time.fixedDeltaTime;

            if (lerpTime < 1f)
            {
                // Example: lerpSpeed 0.2 at a 0.02 s step needs 250 steps (5 s) to reach 1, so
                // with the default 2.5 s homing window it ends near 0.5.
                lerpTime += Time.fixedDeltaTime * this.lerpSpeed;
                lerpTime = Mathf.Clamp(lerpTime, 0, 1f);
            }
        }

        // Not scaled by time: speed is distance per physics step, so speed 0.1 at a 0.02 s step is
        // 5 units per second.
        this.rgdBody.MovePosition(this.transform.position + this.transform.up * speed);
    }

    /// <summary>
    /// Called by Cannon after Instantiate; the values are stored without any clamping.
    /// </summary>
    public void SetInfo(float sp, bool guidedCB, float indTime, float lerpSp)
    {
        this.speed = sp;
        this.guidedCannonBall = guidedCB;
        this.inductionTime = indTime;
        this.lerpSpeed = lerpSp;
    }

    ///
    ///called when collider object hit the trigger
    ///
    void OnTriggerEnter(Collider collision)
    {
        if (effectPrefab != null)
        {
            // The effect cache from SceneMgr is preferred, and the prefab is instantiated only
            // when none is returned. Neither happens without effectPrefab.
            var scr = SceneMgr.GetEffectCash();
            if (scr != null)
            {
                scr.EnableLandingEffect(this.transform.position, Quaternion.identity);
            }
            else
            {
                Instantiate(effectPrefab, this.transform.position, Quaternion.identity);
            }
        }
        // Any trigger contact ends the ball; the kill check still runs afterwards in the same
        // call.
        gameObject.SetActive(false);
        if (SceneMgr.IsBarrColliderOfPlayer(collision.gameObject))
        {
            Player3D player = SceneMgr.GetPlayerScr();
            // The IsDead check keeps Dead from being called again on an already dead player.
            if (player != null && !player.IsDead())
            {
                player.Dead();
            }
        }
    }
}
