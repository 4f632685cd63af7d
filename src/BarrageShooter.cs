/*
 * Fires bullets taken from SceneMgr's effect cache in one of three patterns. Each Update, when
 * autoShot is set, calls Shoot. Shoot may check for the player within a sphere and may aim
 * guidedObj at the player within minAngle to maxAngle. It then runs a timer: currentTime counts up
 * to fireCycle and sets fire, and the next call shoots. A fireTerm above zero groups shots into
 * bursts counted by fireTermCnt, with a termSec pause between bursts. Each bullet's CannonBall
 * gets its speed and homing values through SetInfo.
 */
using UnityEngine;

public class BarrageShooter : MonoBehaviour
{
	public enum BarrageType : int {
		Basic,
		Spiral,
		NWay
	}

	/// <summary>
	/// Chooses which pattern method Shoot calls.
	/// </summary>
	public BarrageShooter.BarrageType type = BarrageType.Basic;

	public float fireSpeed = 0.1f;
	/// <summary>
	/// Seconds counted by currentTime before a shot is armed.
	/// </summary>
	public float fireCycle = 1f;
	public bool guidedCannon = false;
	public GameObject guidedObj = null;
	/// <summary>
	/// True snaps guidedObj to the aim angle each time; false turns it gradually.
	/// </summary>
	public bool directConv = true;
	public bool guidedCannonBall = false;
	/// <summary>
	/// True passes speed and homing values as set; false varies each one by up to 20% per bullet.
	/// </summary>
	public bool equalMode = false;

	public float inductionTimeOfCannonBall = 2.5f;
	public float lerpSpeedOfCannonBall = 0.2f;

	public bool monitorMode = false;
	public LayerMask whatIsPlayer;
	/// <summary>
	/// Upper bound of the random bullet count for Basic and the exact count for Spiral and NWay.
	/// </summary>
	public int maximumCreateNum = 3;
	public float monitorRadius = 8f; // barrangeが開始するplayer検知の円範囲
	public GameObject launchPosition;

	public float minAngle = 0f ;
	public float maxAngle = 360f;
	public float AnimSpeedOfRotation = 7f;
	/// <summary>
	/// Degrees added to fireAngle after each Spiral or NWay volley, wrapped at 360.
	/// </summary>
	public int angleRate = 10;

	private Collider playerCollider; // プレイヤーのコライダー

	private float currentTime = 0f;

	private Color[] Colors;
	private bool fire = false;	// trueだとfire、falseだとcycle

	public AudioClip fireSfx=null;
	public int fireAngle = 0;	// fireBulletの角度

	public int fireMinAngle = 0;// nWay用

	public int fireMaxAngle = 360;	// nWay用
	public float termSec = 1.0f;	// fireTerm > 0のときの、修正最短時間　

	public bool overtakingMode = false;
	public float overtakingSpeed = 0.1f;

	public bool evenCorrection = false;	// 陰のみNWay 360度方向を使わないため
	/// <summary>
	/// 0 turns off bursts; above 0 it is the number of shots in a burst before a termSec pause.
	/// </summary>
	public int fireTerm = 0;			// 詳細設定参照
	public int fireTermCnt = 0;			// fireTerm の方向を使った回数を記録する　0クリア用
	/// <summary>
	/// Seconds gathered toward termSec while a finished burst waits.
	/// </summary>
	private float currentTerm = 0.0f;

	public bool autoShot = true;

	private void Awake()
	{
		GameObject obj = SceneMgr.GetPlayerObj ();
		if (obj != null)
			playerCollider = obj.GetComponent<Collider> ();
		
		CoreValues cv = SceneMgr.GetCoreValues ();
		if (cv != null)
			Colors = cv.GetColorSet ();

		if (	guidedObj == null ) {
			guidedObj = this.gameObject;
		}

		// 最小角度設定
		float checkAngle = Mathf.Clamp (guidedObj.transform.eulerAngles.z, minAngle, maxAngle);
		guidedObj.transform.rotation = Quaternion.Euler(guidedObj.transform.eulerAngles.x, guidedObj.transform.eulerAngles.y, checkAngle );

		if (	guidedCannon == true ) {
			fireAngle = 0;
		}

		// Starting with fireTermCnt at fireTerm marks a burst as already finished, so the first
		// shot goes through the termSec check, which the preset currentTerm lets it pass at once.
		fireTermCnt = fireTerm;
		currentTerm = termSec + 0.5f;	// 最初は発射できるように 0.5f差分を加算
	}

	// 発射可能時間をリセットする
	private void ResetFireTime()
	{
		currentTime = 0f;
		currentTerm = 0f;
	}

	// Updateで、自動的に呼び出されるか
	// 追跡モードであれば、追跡する。
	// 発射可能時間であれば、時間をリセットし発射する。
	private void Update()
	{
		if (autoShot) {
			Shoot (false);
		}
	}

	// オブジェクトを指定して発射
	public void DirectShoot(GameObject pos)
	{
		if (pos != null) {
			launchPosition = pos;
			guidedObj.transform.rotation = pos.transform.rotation;
		}

		Shoot (true);
	}

	// 手動で発射
	public void DirectShoot()
	{
		Shoot (true);
	}

	// 自動で発射
	public void Shoot( bool directShoot )
	{
		bool playerMonitor = false;
		if (  monitorMode == true ) {
			// Any collider on the whatIsPlayer layers within monitorRadius counts as the player
			// being near.
			Collider[] e_colliders = Physics.OverlapSphere (this.transform.position, monitorRadius, whatIsPlayer);
			if (e_colliders.Length > 0) {
				playerMonitor = true;
			}
		}
		

		// The last condition lets a burst that has started (count between 0 and fireTerm) finish
		// even after the player leaves the sphere.
		if (monitorMode == false || playerMonitor == true || (monitorMode == true && fireTermCnt > 0 && fireTermCnt < fireTerm) ) {
			if (guidedCannon == true && playerCollider != null) {
				// Aim updates only with bursts off, at a burst's start, or while waiting between
				// bursts, so every shot in a burst keeps one direction.
				if (fireTerm == 0 || (fireTerm > 0 && ( fireTermCnt >= fireTerm || fireTermCnt == 0 ))) {
					Vector3 playerCenter = playerCollider.bounds.center;
					Vector3 launch = launchPosition == null ? transform.position : launchPosition.transform.position;
					float dx = playerCenter.x - launch.x;
					float dy = playerCenter.y - launch.y;

					// Atan2 measures from +x; subtracting 90 measures from +y. Example: player
					// straight right gives 0 - 90 = -90, stored as 270; player straight above
					// gives 0.
					float angle = Mathf.Atan2 (dy, dx) * Mathf.Rad2Deg - 90f;
					if (angle < 0f)
						angle += 360f;

					if (fire == true) {
						// 角度の制限外ならばファイヤーモードを外す
						if (minAngle > angle || maxAngle < angle) {
							fire = false;
						}
					}

					// 角度を制限する
					angle = Mathf.Clamp (angle, minAngle, maxAngle);

					if (directConv) {
						guidedObj.transform.rotation = Quaternion.Euler (0, 0, angle);	
					} else {
						// Within 1.5 degrees the rotation snaps; otherwise Lerp covers deltaTime
						// times AnimSpeedOfRotation of the gap, about 0.12 per frame at 60 fps
						// with the default of 7.
						float angleLength = Mathf.Abs (guidedObj.transform.eulerAngles.z - angle);
						if (angleLength < 1.5f) {
							guidedObj.transform.rotation = Quaternion.Euler (0, 0, angle);
						} else {
							guidedObj.transform.rotation = Quaternion.Lerp (guidedObj.transform.rotation, Quaternion.Euler (0, 0, angle), Time.deltaTime * AnimSpeedOfRotation);
						}
					}
				}
			}

			if (fire == true || directShoot == true) {
				bool directFire = false;

				// termの長さに応じて撃つ方法が変わる
				if (fireTerm == 0 || (fireTerm > 0 && fireTerm > fireTermCnt)) {
					directFire = true;
				} else if (currentTerm >= termSec) {
					directFire = true;
					fireTermCnt = 0;	// 0（方向数の指定をクリア
					currentTerm = 0f;
				} else {
					currentTerm += Time.deltaTime;
				}

				if (directFire == true) {
					switch (type) {
					case BarrageType.Basic:
						NormalFire ();
						break;
					case BarrageType.Spiral:
						SpiralFire ();
						break;
					case BarrageType.NWay:
						NWayFire ();
						break;
					}

					// Clearing fire and currentTime restarts the fireCycle countdown after every
					// volley.
					fire = false;
					currentTime = 0;

					if (fireTerm != 0) {
						// The count also raises bullet speed in GetFireSpeed when overtakingMode
						// is on.
						fireTermCnt += 1;	// fireTerm 方向アップ
					}
				}
			} else if (currentTime >= fireCycle) {
				fire = true;
			} else {
				currentTime += Time.deltaTime;
			}
		}
	}

	// 発射状態であるかを外部のモードから参照する
	public bool IsFireMode()
	{
		// True while a shot is armed with bursts off, or at any time during a burst; Boss001AI
		// stops moving while this holds.
		if ( (fire == true && fireTerm == 0) || (fireTerm > 0 && fireTermCnt < fireTerm))	// 発射間隔のターム指定を無視した方向撃つかチェック
			return true;
		return false;
	}


	public void OnDrawGizmos()
	{
		if (monitorMode == true) {
			Vector3 pos = this.transform.position;
			Color defColor = Gizmos.color;
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere (pos, monitorRadius);
			Gizmos.color = defColor;
		}
	}

	// NormalFireの処理を行う。
	public void NormalFire()
	{
		// Int Random.Range excludes its maximum, so the default of 3 gives 1 to 3 bullets, all at
		// the same angle.
		int mNum = Random.Range (1, maximumCreateNum + 1);	// 1 以上（自分自身)〜 発射制限数まで
		SceneMgr.SfxPlay (fireSfx);
		for (int idx = 0; idx < mNum; idx++) {
			Quaternion angle = guidedObj.transform.rotation * Quaternion.AngleAxis( fireAngle, Vector3.forward );
			GameObject obj = SceneMgr.GetEffectCash().EnableBarrageCash ((launchPosition == null ? transform.position : launchPosition.transform.position), angle, transform.localScale );
			CannonBall ce = obj.GetComponent<CannonBall> ();
			if (ce != null) {
				if (equalMode) {
					ce.SetInfo (GetFireSpeed(), guidedCannonBall, inductionTimeOfCannonBall, lerpSpeedOfCannonBall);
				} else {
					float fSpeed = GetFireSpeed();
					// Speed, homing time and lerp speed are each drawn on their own, within 80% to
					// 120% of the base value.
					ce.SetInfo (Random.Range( fSpeed * 0.8f, fSpeed * 1.2f ), guidedCannonBall, Random.Range( inductionTimeOfCannonBall * 0.8f, inductionTimeOfCannonBall * 1.2f), Random.Range( lerpSpeedOfCannonBall * 0.8f, lerpSpeedOfCannonBall * 1.2f));
				}
			}
		}
	}

	// スパイラルの処理を行う
	public void SpiralFire()
	{
		int mNum = maximumCreateNum;	// 発射制限数
		SceneMgr.SfxPlay (fireSfx);
		for (int idx = 0; idx < mNum; idx++) {
			// Bullets are spaced evenly around the circle, rounded to whole degrees: 3 bullets
			// give 0, 120 and 240; 7 bullets give 0, 51, 103 and so on.
			Quaternion angle = guidedObj.transform.rotation * Quaternion.AngleAxis (fireAngle + Mathf.Floor ((360f * ((float)idx / (float)mNum)) + 0.5f), Vector3.forward); // thisobj

			GameObject obj = SceneMgr.GetEffectCash().EnableBarrageCash ((launchPosition == null ? transform.position : launchPosition.transform.position), angle, transform.localScale );
			CannonBall ce = obj.GetComponent<CannonBall> ();
			if (ce != null) {
				if (equalMode) {
					ce.SetInfo (GetFireSpeed(), guidedCannonBall, inductionTimeOfCannonBall, lerpSpeedOfCannonBall);
				} else {
					float fSpeed = GetFireSpeed();
					ce.SetInfo (Random.Range( fSpeed * 0.8f, fSpeed * 1.2f ), guidedCannonBall, Random.Range( inductionTimeOfCannonBall * 0.8f, inductionTimeOfCannonBall * 1.2f), Random.Range( lerpSpeedOfCannonBall * 0.8f, lerpSpeedOfCannonBall * 1.2f));
				}
			}
		}

		// Example: with angleRate 10, each volley turns 10 degrees further than the last, which
		// draws the spiral.
		fireAngle = (fireAngle + angleRate) % 360;	// 角度ログは撃つたびに角度をずらす
	}

	// NWayのバレットを作成
	public void NWayFire()
	{
		int mNum = maximumCreateNum;	// 発射制限数
		// Only the width of the range is used; the fan is centered on fireAngle, not placed at
		// fireMinAngle.
		int angleSpan = fireMaxAngle - fireMinAngle; // 角度　180とか1度　プラス＝左回り　umが右回り

		SceneMgr.SfxPlay (fireSfx);

		if (mNum > 1) {
			for (int idx = 0; idx < mNum; idx++) {
				// Offsets run evenly from half the span below to half the span above: a span of 90
				// with 3 bullets gives -45, 0 and 45.
				float angleNum = angleSpan * ((float)idx/(float)(mNum-1) - 0.5f);

				Quaternion angle = guidedObj.transform.rotation * Quaternion.AngleAxis (fireAngle + angleNum, Vector3.forward);			// ThisObj
				GameObject obj = SceneMgr.GetEffectCash().EnableBarrageCash ((launchPosition == null ? transform.position : launchPosition.transform.position), angle, transform.localScale );
				CannonBall ce = obj.GetComponent<CannonBall> ();
				if (ce != null) {
					if (equalMode){
						ce.SetInfo (GetFireSpeed(), guidedCannonBall, inductionTimeOfCannonBall, lerpSpeedOfCannonBall);
					} else {
						float fSpeed = GetFireSpeed();
						ce.SetInfo (Random.Range( fSpeed * 0.8f, fSpeed * 1.2f ), guidedCannonBall, Random.Range( inductionTimeOfCannonBall * 0.8f, inductionTimeOfCannonBall * 1.2f), Random.Range( lerpSpeedOfCannonBall * 0.8f, lerpSpeedOfCannonBall * 1.2f));
					}
				}
			}
		} else {	// 2分割以下になったらなぜか途中からnormalのmaxNum=2で、角度ずれて撃ちだすため通常発射へ
			// With maximumCreateNum 1, NormalFire sends a single bullet along fireAngle.
			NormalFire();
		}

		// fireAngle also advances after the fallback volley.
		fireAngle = (fireAngle + angleRate) % 360;	// 角度ログは撃つたびに角度をずらす
	}

	// 現在の発射速度を得る（追い越しモードの確認も行う）
	private float GetFireSpeed()
	{
		if (overtakingMode == true) {
			// Example: fireSpeed 0.1, overtakingSpeed 0.1 and fireTermCnt 2 give 0.3, so later
			// shots in a burst move faster. The count rises after each volley, and the first shot
			// of a burst uses 0.
			return fireSpeed + (fireTermCnt * overtakingSpeed);
		} else {
			return fireSpeed;
		}
	}

}
