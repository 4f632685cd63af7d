using UnityEngine;

/// <summary>
/// On the main camera: follows the player inside the map bounds, and shakes briefly toward the
/// player's last move when it dies.
/// </summary>
public class CameraCtrl : MonoBehaviour
{
	public float smoothSpeed = 6.0f;
	public float deadShakeSec = 0.3f;
	public float deadShakeLength = 0.4f;

	private Transform playerTM;
	private Bounds mapBnds;
	private bool hasMapBnds = false;
	private Camera cam;
	private Vector3 shakeDir = Vector3.zero;
	private float shakeTime = 0.0f;

	void Awake()
	{
		cam = GetComponent<Camera>();
	}

	public void SetPlayerTM( Transform target )
	{
		playerTM = target;
	}

	public void SetMapBnds( Bounds bounds )
	{
		mapBnds = bounds;
		hasMapBnds = true;
	}

	public void SetDeadAnim( Vector3 move )
	{
		shakeDir = move.normalized;
		shakeTime = deadShakeSec;
	}

	/// <summary>
	/// Puts the camera over the target, kept inside the map bounds for its orthographic view: at
	/// once, or a step of the way when smooth.
	/// </summary>
	public void UpdateCameraPos( bool smooth )
	{
		if ( playerTM == null ) {
			return;
		}

		Vector3 pos = transform.position;
		Vector3 goal = new Vector3( playerTM.position.x, playerTM.position.y, pos.z );

		if ( hasMapBnds && cam != null ) {
			float halfH = cam.orthographicSize;
			float halfW = halfH * cam.aspect;
			goal.x = ClampAxis( goal.x, mapBnds.min.x, mapBnds.max.x, halfW );
			goal.y = ClampAxis( goal.y, mapBnds.min.y, mapBnds.max.y, halfH );
		}

		transform.position = smooth ? Vector3.Lerp( pos, goal, Time.deltaTime * smoothSpeed ) : goal;
	}

	static float ClampAxis( float v, float min, float max, float half )
	{
		// A map smaller than the view is centred.
		if ( max - min <= half * 2.0f ) {
			return ( min + max ) * 0.5f;
		}
		return Mathf.Clamp( v, min + half, max - half );
	}

	void LateUpdate()
	{
		UpdateCameraPos( true );

		if ( shakeTime > 0.0f ) {
			shakeTime = Mathf.Max( 0.0f, shakeTime - Time.unscaledDeltaTime );
			float wave = Mathf.Sqrt( shakeTime / deadShakeSec );
			transform.position += shakeDir * ( deadShakeLength * wave * ( ( Time.frameCount % 2 == 0 ) ? 1.0f : -0.5f ) );
		}
	}
}
