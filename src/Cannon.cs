/*
 * A turret that spawns CannonBall objects on a timer and gives each one its speed and homing
 * settings. Update runs a two-step cycle. The timer counts up to fireCycle and sets the fire flag,
 * and the next frame spawns a volley and resets. When monitorMode is on, the whole cycle pauses
 * unless a collider on the whatIsPlayer layers lies within monitorRadius. A guided cannon also
 * turns toward the player and can call off a pending shot. The player collider and the color set
 * come from SceneMgr in Awake.
 */
using UnityEngine;

///
/// this script owned by cannon
///
///
public class Cannon : MonoBehaviour
{
    ///
    /// related parameters
    ///
    public GameObject cannonBallPrefab;
    /// <summary>
    /// Passed to each ball as its distance per physics step, because CannonBall moves by this
    /// amount every FixedUpdate without time scaling.
    /// </summary>
    public float fireSpeed = 0.1f;
    /// <summary>
    /// Seconds the timer must reach before the fire flag is set; the volley itself comes one frame
    /// later.
    /// </summary>
    public float fireCycle = 1f;
    /// <summary>
    /// Index into the SceneMgr color set; the visibility of that color decides whether a volley is
    /// spawned.
    /// </summary>
    public int colorIndexOfCannonBall = 4;
    public bool guidedCannon;
    /// <summary>
    /// 制御となるCannonBallが有効かどうかを決める
    /// </summary>
    public bool guidedCannonBall;
    public float inductionTimeOfCannonBall = 2.5f;
    public float lerpSpeedOfCannonBall = 0.2f;
    /// <summary>
    /// When false, speed, homing time and turn rate are each drawn per ball within 80–120% of the
    /// set values.
    /// </summary>
    public bool equalMode;
    /// <summary>
    /// Upper bound of balls per volley; the count is drawn from 1 to this value inclusive.
    /// </summary>
    public int maximumCreateNum = 3;
    public bool monitorMode;
    public LayerMask whatIsPlayer;
    public float monitorRadius = 8f;
    Collider playerCollider;
    public GameObject launchPosition;
    /// <summary>
    /// Allowed range for the z rotation in degrees, on the 0–360 scale used by the aim angle.
    /// </summary>
    public float minAngle;
    public float maxAngle = 360f;
    public float AnimSpeedOfRotation = 7f;
    ///
    /// private value
    ///
    float currentTime;
    Color[] Colors;
    /// <summary>
    /// Set when the timer reaches fireCycle; cleared after the next volley, or by an aim outside
    /// the angle range.
    /// </summary>
    bool fire;
    public AudioClip fireSfx;

    ///
    /// initialize values
    ///
    void Awake()
    {
        {
            var pl = SceneMgr.GetPlayerObj();
            if (pl != null)
            {
                this.playerCollider = pl.GetComponent<Collider>();
            }
        }
        {
            var scr = SceneMgr.GetCoreValues();
            if (scr != null)
            {
                this.Colors = scr.GetColorSet();
            }
        }
        //初回呼び出し時
        float angle = Mathf.Clamp(this.transform.eulerAngles.z, this.minAngle, this.maxAngle);
        // Keeps x and y and clamps the starting z angle into the allowed range; with the defaults
        // 0 and 360 nothing changes.
        this.transform.rotation = Quaternion.Euler(this.transform.eulerAngles.x, this.transform.eulerAngles.y, angle);
    }

    ///
    /// Update is called once per frame
    ///
    void Update()
    {
        bool playerNear = false;
        //プレイヤーが近くにいるかどうかの判定
        if (this.monitorMode)
        {
            // Any collider on the player layers counts; the returned list itself is not inspected.
            var cols = Physics.OverlapSphere(this.transform.position, this.monitorRadius, this.whatIsPlayer);
            if (cols.Length > 0)
            {
                playerNear = true;
            }
        }
        // When the player is absent in monitor mode, the timer and any pending shot are frozen,
        // not reset.
        if (!this.monitorMode || playerNear)
        {
            if (this.guidedCannon && this.playerCollider != null)
            {
                Vector3 collPos = this.playerCollider.bounds.center;
                float dx = collPos.x - this.transform.position.x;
                float dy = collPos.y - this.transform.position.y;
                // Atan2 measures from +x, so subtracting 90 gives the z angle that points the up
                // axis at the player; negatives are wrapped into 0–360. Example: a player straight
                // to the right gives 0 − 90 = −90, stored as 270; straight above gives 0.
                float rotAngle = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg - 90;
                if (rotAngle < 0f)
                {
                    rotAngle += 360f;
                }
                //発射中に、指定可能な角度から外れると発射キャンセル
                if (fire)
                {
                    // The flag is cleared but currentTime stays at or above fireCycle, so the flag
                    // is set again next frame and the cancel repeats until the player is back in
                    // range.
                    if (this.minAngle > rotAngle || this.maxAngle < rotAngle)
                    {
                        fire = false;
                    }
                }
                rotAngle = Mathf.Clamp(rotAngle, this.minAngle, this.maxAngle);
                // Snaps once within 1.5 degrees, otherwise eases toward the target at deltaTime ×
                // AnimSpeedOfRotation; this guided path drops any x and y tilt.
                if (Mathf.Abs(this.transform.rotation.eulerAngles.z - rotAngle) < 1.5f)
                {
                    this.transform.rotation = Quaternion.Euler(0, 0, rotAngle);
                }
                else
                {
                    this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(0, 0, rotAngle), Time.deltaTime * this.AnimSpeedOfRotation);
                }
            }
            if (fire)
            {
                int createNum = Random.Range(1, this.maximumCreateNum + 1);   //ランダムで生成数を決める
                //発射する弾を一つ用意
                if (fire && this.cannonBallPrefab != null)
                {
                    //反転状態で見えなくなっている場合は発射しない
                    if (!SceneMgr.checkInvisibleTheColor(this.Colors[colorIndexOfCannonBall]))
                    {
                        SceneMgr.SfxPlay(this.fireSfx);
                        for (int i = 0; i < createNum; i++)
                        {
                            // Every ball of a volley spawns at the same point with the cannon's
                            // current rotation, which sets its initial heading.
                            var ball = Instantiate(cannonBallPrefab, this.launchPosition == null ? transform.position : this.launchPosition.transform.position, transform.rotation);
                            var scr = ball.GetComponent<CannonBall>();
                            if (scr != null)
                            {
                                if (this.equalMode)
                                {
                                    scr.SetInfo(this.fireSpeed, this.guidedCannonBall, this.inductionTimeOfCannonBall, this.lerpSpeedOfCannonBall);
                                }
                                else
                                {
                                    // Example: fireSpeed 0.1 gives a speed anywhere in 0.08–0.12.
                                    scr.SetInfo(Random.Range(this.fireSpeed * 0.8f, this.fireSpeed * 1.2f), this.guidedCannonBall,
                                      Random.Range(this.inductionTimeOfCannonBall * 0.8f, this.inductionTimeOfCannonBall * 1.2f),
                                      Random.Range(this.lerpSpeedOfCannonBall * 0.8f, this.lerpSpeedOfCannonBall * 1.2f));
                                }
                            }
                        }
                    }
                }

                // Runs even when the color was hidden and nothing spawned, so that cycle is used
                // up.
                fire = false;
                currentTime = 0;
            }
            else
            {
                //サイクルに到達したら発射フラグを入れる
                if (currentTime >= this.fireCycle)
                {
                    // Only sets the flag; currentTime is not advanced on this frame.
                    fire = true;
                }
                else
                {
                    currentTime += Time.deltaTime;
                }
            }
        }
    }

    ///
    /// called by editor
    ///
    public void OnDrawGizmos()
    {
        // Draws the detection sphere in the editor and restores the previous gizmo color.
        if (this.monitorMode)
        {
            Vector3 centerPos = this.transform.position;
            var col = Gizmos.color;
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(centerPos, this.monitorRadius);
            Gizmos.color = col;
        }
    }
}
