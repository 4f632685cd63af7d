/*
 * Moves this object along the waypoints of a CS2.Path, stepping each frame toward the enumerator's
 * current Transform and advancing the enumerator on arrival. Movement runs only while isMoving is
 * set and every switch object reports On; the optional switchAnimator is frozen otherwise. While
 * moving it can turn or mirror itself toward the target and has the player script and SceneMgr
 * check whether the player is squeezed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A character walk path.
/// </summary>
public class FollowPath : MonoBehaviour
{
	public FollowType	type;
	public float		speed			= 1.0f;			// NPC speed.
	/// <summary>
	/// Compared as a squared distance in Update; the default 0.001 means arrival within one
	/// thousandth of a unit.
	/// </summary>
	public float		maxDistanceToGoal = 0.001f;		// The distance here is quite flexible from one class to another, depending on your needs.
	public CS2.Path path;
    public SwitchObjectForFollowPath[] switchObjects;
    public Animator     switchAnimator;
    public LookAtPath lookAtPath = LookAtPath.Disable;

    public enum LookAtPath {
        Disable,
        TrackingMode,
        FlipMode,
    }

    /// <summary>
    /// Record whether the local scale's X or Y is currently negated, so each axis is mirrored only
    /// when the travel direction changes.
    /// </summary>
    bool bFlipX = false;
    bool bFlipY = false;

    public bool automaticReleaseForHierarchy = true;

    public bool setPosition = false;
    public float startRatio = 0.0f;

    public bool isMoving = true;

    Player3D    playerScr = null;

    public enum FollowType {
		MoveTowards,
		Lerp
	}

	System.Collections.IEnumerator currentPoint;

	public void Awake() 
	{
		if (path == null) 
		{
			return;
		}
		currentPoint = path.GetPathsEnumerator();
        // Set start position.
		currentPoint.MoveNext();
		if (currentPoint.Current == null)
			return;
        // With setPosition the object starts between the first two waypoints: startRatio 0.5 on
        // points (0,0,0) and (4,0,0) gives (2,0,0), and the enumerator is left on the second
        // point, which becomes the first target.
        if( setPosition ) {
            Vector3 result = (currentPoint.Current as Transform).position;
            currentPoint.MoveNext();
            Vector3 result2 = (currentPoint.Current as Transform).position;
            transform.position = Vector3.Lerp( result, result2, startRatio );
        }
        else {
            transform.position = (currentPoint.Current as Transform).position;
        }
        playerScr = SceneMgr.GetPlayerScr();
	}

	// Check parent actor status.
	private bool CheckMode() {
		// An unset or empty array allows movement.
		if( switchObjects != null ) {
			for( int i = 0; i < switchObjects.Length; i++ ) {
				if( switchObjects[ i ].On() == false ) {
					return false;
				}
			}
		}

		return true;
	}


    private float GetRotate( Vector3 collPos ) {
        float dx = collPos.x - transform.position.x;
        float dy = collPos.y - transform.position.y;
        // Subtracting 90 degrees aims the local up axis at the target: a target straight above
        // gives 0, one straight to the right gives -90.
        float rotateZ = Mathf.Atan2( dy, dx ) * Mathf.Rad2Deg;

        return rotateZ - 90.0f;
    }

    void FlipX( bool bRight ) {
        // Moving left while unflipped negates X; moving right while flipped restores it; other
        // cases leave the scale alone.
        if( bFlipX && bRight ) {
            Vector3 scaler = transform.localScale;
            scaler.x *= -1.0f;
            transform.localScale = scaler;
            bFlipX = false;
        }
        else if( bFlipX == false && bRight == false ) {
            Vector3 scaler = transform.localScale;
            scaler.x *= -1.0f;
            transform.localScale = scaler;
            bFlipX = true;
        }
    }

    void FlipY( bool bUp ) {
        if( bFlipY && bUp ) {
            Vector3 scaler = transform.localScale;
            scaler.y *= -1.0f;
            transform.localScale = scaler;
            bFlipY = false;
        }
        else if( bFlipY == false && bUp == false ) {
            Vector3 scaler = transform.localScale;
            scaler.y *= -1.0f;
            transform.localScale = scaler;
            bFlipY = true;
        }
    }

    // Update is called once per frame
    public void Update () {
		bool enableFollow = CheckMode();
		if( switchAnimator != null ) {
			switchAnimator.speed = ( enableFollow ) ? 1.0f : 0.0f;
		}

		if( currentPoint != null && currentPoint.Current != null && isMoving && enableFollow ) {
			Vector3 result = (currentPoint.Current as Transform).position;
				switch (type) {
				case FollowType.MoveTowards:
					transform.position = Vector3.MoveTowards(transform.position, result, Time.deltaTime * speed);
                    break;
				case FollowType.Lerp:
					// Lerp covers a fraction deltaTime * speed of the remaining gap: speed 1 at
					// 0.02 s per frame closes 2 percent per frame, slowing near the point.
					transform.position = Vector3.Lerp(transform.position, result, Time.deltaTime * speed);
					break;
			}
            if( lookAtPath == LookAtPath.TrackingMode ) {
                // Skipped within 0.01 units of the target, where the direction would be unstable.
                if( ( result - transform.position ).sqrMagnitude >= 0.0001f ) {
                    float angleZ = GetRotate( result );
                    transform.rotation = Quaternion.Euler( 0, 0, angleZ );
                }
            }
            else if( lookAtPath == LookAtPath.FlipMode ) {
                Vector3 angle = result - transform.position;
                if( Mathf.Abs( angle.x ) >= 0.0001f ) {
                    FlipX( ( angle.x > 0.0f ) ? true : false );
                }
                if( Mathf.Abs( angle.y ) >= 0.0001f ) {
                    FlipY( (angle.y > 0.0f ) ? true : false );
                }
            }

            if ( playerScr != null && playerScr.IsDead() == false && playerScr.CheckDynamicObjBySphere() ) {
                playerScr.CheckCeiling();
                SceneMgr.CheckSandwichedInBetween();
            }

			float distanceSquared = (transform.position - result).sqrMagnitude;
			if (distanceSquared < maxDistanceToGoal * maxDistanceToGoal) 
			{
				// When the path is not in fullDuplexMode and reports its last frame, the object
				// jumps straight to the next waypoint instead of travelling there.
				if (path.fullDuplexMode == false && path.isLastFrame()) {
					currentPoint.MoveNext(); // and always leave the next one waiting

					Vector3 nextResult = (currentPoint.Current as Transform).position;	// Current next position.
					Vector3 toNext = ((currentPoint.Current as Transform).position - result );
                    if( automaticReleaseForHierarchy && toNext.sqrMagnitude > 0.25f ) {
                        // Children are detached last to first because unparenting changes the
                        // indices of the remaining children; this happens only for a jump longer
                        // than 0.5 units, since 0.25 is the squared length.
                        for( int i = transform.childCount - 1; i >= 0; i-- ) {
                            transform.GetChild(i).parent = null;
                        }
					}
					transform.position = nextResult;

                    SceneMgr.CheckSandwichedInBetween();
				}
				else {
    				currentPoint.MoveNext(); // and always leave the next one waiting
				}
            }
		}
	}

    // Get current lerp position.
    public Vector3 GetCurrentPosition() {
        // Returns the waypoint currently targeted, not this object's position; requires Awake to
        // have built the enumerator.
        Vector3 result = (currentPoint.Current as Transform).position;

        return result;
    }
    
    //-------------------------------------------------------------------------
    /// <summary>
    /// Push obj.
    /// </summary>
    //-------------------------------------------------------------------------
    void PushObj( Collision collision )
    {
        // Kills the player only when it is alive and reports being sandwiched.
        if ( SceneMgr.IsPlayer(collision.gameObject) ) {
            Player3D scr = collision.gameObject.GetComponent<Player3D>();
            if( scr && scr.IsDead() == false ) {
                if( scr.IsSandwichedInBetween() ) {
                    scr.Dead();
                }
            }
        }
    } // end PushObj()
} // end class FollowPath
