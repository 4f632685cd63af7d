/*
 * Drives a boss that keeps a set range from the player along x, and along y as well in flyingMode.
 * It stops for movingDelay seconds after taking damage, and stands still while its BarrageShooter
 * reports a burst in progress. Each frame it moves, turns its sprite to face the player and is
 * clamped inside the map bounds. Touching it kills the player unless the player is dashing or
 * already dead.
 */
using UnityEngine;

public class Boss001AI : MonoBehaviour
{
	private Player3D player;
	public LayerMask whatIsGround;
	public  float checkDist = 9f;
	public float moveSpeed = 15f;
	private Collider collider;
	public float movingDelay = 2f;
	private SpriteRenderer spRend;
	public bool  flyingMode = false;

	private bool moveDelayMode = false;
	private float currentMovingDelay = 0f;

	private EnemyObj enemyObj;

	private BarrageShooter barrShooter;

	private void Awake(){
		player = SceneMgr.GetPlayerScr ();

		RaycastHit hit;
		// A non-flying boss is placed on the first ground below it, raised by 0.0002.
		if( flyingMode==false && Physics.Raycast( transform.position, -Vector3.up, out hit, Mathf.Infinity, whatIsGround ) ){
			transform.position = hit.point + new Vector3(0f, 0.0002f, 0f) ;	// ポジションを地面に乗った位置に更新
		}

		collider = GetComponent<Collider> ();
		spRend = GetComponent<SpriteRenderer> ();
		enemyObj = GetComponent<EnemyObj> ();

		barrShooter = GetComponent<BarrageShooter> ();
	}

	private void Update()
	{
		// 被弾して移動を決める
		if (enemyObj != null && enemyObj.IsDamaged ()) {
			SetMovingDelayMode ();
		}

		Moving ();

		Vector3 vecDiff = player.transform.position - transform.position;	// 現時点の接近用ベクトル
		// The tiny threshold leaves flipX unchanged when boss and player share an x.
		if (Mathf.Abs (vecDiff.x) > 1.192093e-07f) {
			spRend.flipX = vecDiff.x > 0f;
		}

		SetPositionForBoundary ();
	}

	// 遅延モードを設定
	private void SetMovingDelayMode()
	{
		moveDelayMode = true;	// 移動停止モード
		currentMovingDelay = 0f;
	}

	// 移動判定
	private void Moving()
	{
		// 遅延モード
		if (moveDelayMode == true) {
			currentMovingDelay += Time.deltaTime;
			if (currentMovingDelay >= movingDelay) {
				moveDelayMode = false;
			}
		} else {
			if (barrShooter != null && barrShooter.IsFireMode () == true)
				return;

			// 通常モード
			Vector3 vecDiff = transform.position - player.transform.position;	// 現時点の接近用ベクトル
			float sqrMaxDist = checkDist * checkDist;	// checkdist半径

			// Within about 0.32 units (a squared distance of 0.1) the boss stays put, which avoids
			// normalizing a near-zero vector.
			if (vecDiff.sqrMagnitude > 0.1f) {
				Vector3 preDiff = Vector3.zero;
				// minDistと近い場合は移動しないように
				if (  vecDiff.sqrMagnitude >= sqrMaxDist ||
					vecDiff.sqrMagnitude < sqrMaxDist * 0.3f ){

					// The step uses the x part of the full direction, so a large height gap
					// shortens the horizontal step of a grounded boss.
					preDiff.x += vecDiff.normalized.x * (Time.deltaTime * moveSpeed);
					if (flyingMode == true) {
						preDiff.y += vecDiff.normalized.y * (Time.deltaTime * moveSpeed);
					}
					transform.position -= preDiff;
				} else if( Mathf.Abs( vecDiff.sqrMagnitude - sqrMaxDist ) >= 4.0f ){
					preDiff.x += vecDiff.normalized.x * (Time.deltaTime * moveSpeed);
					if (flyingMode == true) {
						preDiff.y += vecDiff.normalized.y * (Time.deltaTime * moveSpeed);
					}
					transform.position += preDiff;

				}
			}
		}
	}

	// 水平上での制限
	private void SetPositionForBoundary()
	{
		Bounds b = SceneMgr.GetBoundOfMap ();

		Vector3 pos = new Vector3 (transform.position.x, transform.position.y, 0f);
		// Half the collider width keeps the whole body inside the map; z is always reset to 0.
		float side = collider == null ? 0f : collider.bounds.size.x*0.5f;
		pos.x = Mathf.Clamp (pos.x, b.min.x + side, b.max.x - side);	// 最低でもEdgeの幅分は内側に作る。はみ出ないように

		if (flyingMode == true) {
			// A flying boss is kept in the middle 40% of the map height.
			pos.y = Mathf.Clamp (pos.y, b.min.y + b.size.y * 0.3f, b.max.y - b.size.y * 0.3f);	// 最低でもEdgeの幅分は内側に作る。はみ出ないように
		}
		transform.position = pos;
	}

	// プレイヤーを破壊する
	private void OnTriggerEnter(Collider collision)
	{
		if ( SceneMgr.IsPlayer (collision.gameObject) && player != null ) {
			if (player.IsDashMode () == false && player.IsDead () == false) {
				player.Dead ();
			}
		}
	}

	private void OnTriggerStay(Collider collision)
	{
		// Checking on Stay as well kills a player who is still overlapping when a dash ends.
		if ( SceneMgr.IsPlayer ( collision.gameObject ) && player != null ) {
			if (player.IsDashMode () == false && player.IsDead () == false) {
				player.Dead ();
			}
		}
	}
}
