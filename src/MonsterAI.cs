/*
 * Chases the player when one is detected nearby and seen directly, and otherwise returns home.
 * Each Update first tests a sphere on the player layers. It then turns temporarily to cast a ray
 * and checks that the nearest hit is the player, and picks either the player or home as the
 * destination. It then steps toward that destination along its local up axis, blending its
 * rotation, or hands movement to a FollowPath for ground-based monsters. The path is paused while
 * tracking, and its saved speed is restored when tracking ends.
 */
using UnityEngine;

/// <summary>
/// モンスターが一定の範囲に入ったら追跡する
/// プレイヤーが先だろうが動いている環境であろうが近づくもの
/// 範囲から出たら元居た場所に帰る（出会いがしらに戦うがいい）
/// 別途フォローパスがいる
/// </summary>
public class MonsterAI : MonoBehaviour
{
  /// <summary>
  /// Home point used as the destination when not tracking; it follows the object while its
  /// FollowPath runs freely.
  /// </summary>
  Vector3 orgPos = Vector3.zero;
  Vector3 destination = Vector3.zero;

  float lerpTime;
  float startRot;

  public Collider checkCollider;
  public LayerMask whatIsPlayer;
  public float movingSpeed = 2.5f;
  public float lerpSpeed = 0.1f;
  public bool trackingMode = true;
  public bool enableTrackingRotation = true;
  bool playerTracking;

  public float monitorRadius = 3.0f;
  /// <summary>
  /// Path speed captured in Awake so it can be restored after tracking or scaled for ground
  /// movement.
  /// </summary>
  float speedOfFollowPath = 1;
  /// <summary>
  /// Minimum distance kept from the destination when above 0.
  /// </summary>
  public float areaLimit;
  /// <summary>
  /// 追跡対象が見つかってる場合は、フォローパスを中断する
  /// </summary>
  public FollowPath followPath;

  /// <summary>
  /// 地面に沿って移動する
  /// </summary>
  public float speedScaleOfGround = 2.0f;
  public bool freezePositionX;
  public bool freezePositionY;
  public bool freezePositionZ;
  public bool groundChecking;

  /// <summary>
  /// 監視する場所を固定する
  /// </summary>
  public bool fixedMonitorPosition;
  /// <summary>
  /// 移動範囲に対する固定の監視位置
  /// </summary>
  Vector3 orgColliderCenter = Vector3.zero;


  /// <summary>
  /// Starts a new rotation blend from the current z angle.
  /// </summary>
  private void ResetLerpTime()
  {
    this.startRot = this.transform.rotation.eulerAngles.z;
    this.lerpTime = 0.0f;
  }
  void Awake()
  {
    ResetLerpTime();
    if (this.checkCollider == null)
    {
      this.checkCollider = this.GetComponent<Collider>();
    }
    destination = orgPos = this.transform.position;
    if (this.followPath != null)
    {
      this.speedOfFollowPath = this.followPath.speed;
    }
    // Captured once and used as the detection center when fixedMonitorPosition is set.
    this.orgColliderCenter = this.checkCollider.bounds.center;
  }
  void OnEnable()
  {
    this.ResetLerpTime();
  }

  /// <summary>
  /// Returns the z angle that points the up axis at collPos: Atan2 from +x minus 90, unwrapped, so
  /// the result lies between −270 and 90. Example: a target straight left gives 180 − 90 = 90.
  /// </summary>
  float GetRotate(Vector3 collPos)
  {
    float dx = collPos.x - this.transform.position.x;
    float dy = collPos.y - this.transform.position.y;
    float rotZ = Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
    float rotAngle = rotZ - 90;
    return rotAngle;
  }

  void Update()
  {
    // Detection is a sphere test on the player layers around either the stored or the current
    // collider center.
    bool playerChecking = Physics.CheckSphere(this.fixedMonitorPosition ? this.orgColliderCenter : this.checkCollider.bounds.center, this.monitorRadius, this.whatIsPlayer);
    bool prev = playerTracking;
    // Distance for this frame, also used as the arrival threshold.
    float move = this.movingSpeed * Time.deltaTime;
    if (playerChecking)
    {
      var playerScr = SceneMgr.GetPlayerScr();
      {
        //向きだけを変えてRayを飛ばし、障害物の確認をする
        Quaternion prot = this.transform.rotation;
        // The rotation saved just above is restored after the ray, so turning toward the player
        // here only aims the line-of-sight test.
        Vector3 direction = this.transform.right;
        if (this.trackingMode)
        {
          if (!this.groundChecking)
          {
            float rot = this.GetRotate(playerScr.controller.bounds.center);
            this.transform.rotation = Quaternion.Euler(0f, 0f, rot);
          }
          direction = this.transform.up;
        }
        else
        {
          // Multiplying by the normalized scale flips the sideways ray for a negatively scaled
          // object.
          direction.x *= this.transform.localScale.normalized.x;
          direction.y *= this.transform.localScale.normalized.y;
          direction.z *= this.transform.localScale.normalized.z;
        }
        destination = playerScr.controller.bounds.center;
        playerTracking = true;
        //判定をとる
        bool check = false;
        Vector3 gFirst = Vector3.zero;
        if (this.groundChecking)
        {
          // Ground-checking monsters cast the ray from one collider height above their center.
          gFirst.y = this.checkCollider.bounds.max.y - this.checkCollider.bounds.min.y;
        }
        // RaycastAll returns hits in no set order, so the loop searches for the nearest hit that
        // is neither this object nor a direct child.
        var hits = Physics.RaycastAll(this.checkCollider.bounds.center + gFirst, direction, this.monitorRadius);
        float distance = float.MaxValue;
        for (int i = 0; i < hits.Length; i++)
        {
          //自分自身のコライダーを除く
          if (hits[i].collider.gameObject == this.gameObject)
          {
            continue;
          }
          //自分の子オブジェクトを除く
          if (hits[i].collider.gameObject.transform.parent != null && hits[i].collider.gameObject.transform.parent.gameObject == this.gameObject)
          {
            continue;
          }
          if (distance > hits[i].distance)
          {
            //プレイヤーに当たる必要がある
            check = SceneMgr.IsPlayer(hits[i].collider.gameObject);
            distance = hits[i].distance;
          }
        }
        // Tracking is dropped when the nearest hit is not the player, or when the player is more
        // than twice monitorRadius from home. Example: radius 3 gives a 6-unit leash.
        if (!check || (destination - orgPos).magnitude > this.monitorRadius * 2f)
        {
          destination = this.orgPos;
          playerTracking = false;
        }
        this.transform.rotation = prot;
      }
    }
    else
    {
      destination = this.orgPos;
      playerTracking = false;
    }
    if (playerTracking != prev)
    {
      //フラグが切り替わった時に、徐々に回転を戻すためのlerpに関する処理をリセットする
      this.ResetLerpTime();
      //追跡対象が消えたらフォローパスを再開させる
      if (!playerTracking && this.followPath != null)
      {
        //パスの移動が停止しているのにここにきたら元居た場所に戻そうと動くので、
        //このタイミングで初期値のパス速度を入れる
        this.followPath.speed = this.speedOfFollowPath;
      }
    }
    // Pauses the path while tracking; it restarts on arrival or through ground movement.
    if (this.followPath != null && this.followPath.isMoving && playerTracking)
    {
      //フォローパスを停止する
      this.followPath.isMoving = false;
    }
    // The monster moves itself only while tracking, when it has no path, or when its path is
    // paused.
    if (playerTracking || this.followPath == null || (this.followPath != null && !this.followPath.isMoving))
    {
      //地面沿いのものの場合はフォローパスとして動かす
      if (this.groundChecking)
      {
        if (this.followPath != null)
        {
          this.followPath.isMoving = true;
          // Ground monsters always move through the path. Example: path speed 1 with scale 2 runs
          // at 2.
          this.followPath.speed = this.speedOfFollowPath * this.speedScaleOfGround;
        }
      }
      else
      {
        //方向を戻して移動する
        Vector3 dir = destination - this.transform.position;
        // Farther than one step away means turn and move; otherwise the object snaps to the
        // destination.
        if (dir.magnitude > move)
        {
          Quaternion prot = this.transform.rotation;
          if (this.trackingMode)
          {
            // Beyond five steps the turn is blended, with startRot fed back each frame; closer in
            // it snaps. Example: speed 2.5 at 60 fps gives a step of about 0.042, so snapping
            // starts within about 0.21.
            float rot = this.GetRotate(destination);
            //回転の調整を行う
            if (dir.magnitude > move * 5f)
            {
              if (lerpTime < 1.0)
              {
                Quaternion from = Quaternion.Euler(0f, 0f, startRot);
                Quaternion to = Quaternion.Euler(0f, 0f, rot);
                this.transform.rotation = Quaternion.Lerp(from, to, lerpTime);
                startRot = this.transform.rotation.eulerAngles.z;
              }
              else
              {
                this.transform.rotation = Quaternion.Euler(0f, 0f, rot);
              }

              if (lerpTime < 1f)
              {
                lerpTime += Time.deltaTime * this.lerpSpeed;
                lerpTime = Mathf.Clamp(lerpTime, 0, 1f);
              }
            }
            else
            {
              this.transform.rotation = Quaternion.Euler(0f, 0f, rot);
            }
          }

          if (freezePositionX || freezePositionY || freezePositionZ)
          {
            Vector3 prevPos = this.transform.position;
            // Translate defaults to local space, so the step follows the facing; frozen axes are
            // then copied back from the previous position.
            this.transform.Translate(Vector3.up * move);
            Vector3 nowPos = this.transform.position;
            if (freezePositionX)
            {
              nowPos.x = prevPos.x;
            }
            if (freezePositionY)
            {
              nowPos.y = prevPos.y;
            }
            if (freezePositionZ)
            {
              nowPos.z = prevPos.z;
            }
            this.transform.position = nowPos;
          }
          else
          {
            this.transform.Translate(Vector3.up * move);
          }

          if (this.areaLimit > 0)
          {
            Vector3 distance = this.transform.position - destination;
            if (distance.magnitude < this.areaLimit)
            {
              // Pushes the object back out to exactly areaLimit. Example: areaLimit 1 at distance
              // 0.6 adds 0.4 in the away direction.
              Vector3 plusDistance = distance.normalized * (this.areaLimit - distance.magnitude);
              this.transform.position += plusDistance;
            }
          }

          if (!this.enableTrackingRotation)
          {
            // The facing was only used to aim the step, so the saved rotation is put back.
            this.transform.rotation = prot;
          }
        }
        else
        {
          //目的地（初期位置か追跡中のプレイヤー）まで一歩以内なので、そこに置く
          this.transform.position = this.destination;
          if (this.followPath != null)
          {
            // Arrival restarts the path.
            this.followPath.isMoving = true;
          }
        }
      }
    }
    else if (!playerTracking && this.followPath != null && this.followPath.isMoving)
    {
      //FollowPathが中断されてパスと同期していない状態で再開する時に使われるので調整
      this.orgPos = this.transform.position;
    }
  }

  ///
  /// called by editor
  ///
  public void OnDrawGizmos()
  {
    // Fetched here because Awake does not run in edit mode.
    if (this.checkCollider == null)
    {
      this.checkCollider = this.GetComponent<Collider>();
    }
    var cePos = this.checkCollider.bounds.center;
    // The home sphere uses the current gizmo color; red marks the probe ray, yellow the detection
    // sphere and white the areaLimit sphere.
    Gizmos.DrawWireSphere(this.orgPos, this.monitorRadius);
    Gizmos.color = Color.red;
    Vector3 fp = Vector3.zero;
    if (this.groundChecking)
    {
      fp.y = this.checkCollider.bounds.max.y - this.checkCollider.bounds.min.y;
    }
    Vector3 direction = this.trackingMode ? this.transform.up : this.transform.right;
    direction.x *= this.transform.localScale.normalized.x;
    direction.y *= this.transform.localScale.normalized.y;
    direction.z *= this.transform.localScale.normalized.z;

    Gizmos.DrawLine(cePos + fp, cePos + fp + direction * this.monitorRadius);
    if (this.fixedMonitorPosition)
    {
      Gizmos.color = Color.yellow;
      Gizmos.DrawWireSphere(this.orgColliderCenter, this.monitorRadius);
      Gizmos.color = Color.white;
      Gizmos.DrawWireSphere(this.orgColliderCenter, this.areaLimit);
    }
    else
    {
      Gizmos.color = Color.yellow;
      Gizmos.DrawWireSphere(cePos, this.monitorRadius);
      Gizmos.color = Color.white;
      Gizmos.DrawWireSphere(cePos, this.areaLimit);
    }
  }
}
