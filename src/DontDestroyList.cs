using UnityEngine;

/// <summary>
/// Keeps the listed objects, and itself, across scene loads until ReleaseDestroyList. Only one
/// set is kept: a set kept from an earlier visit goes at once when a new one wakes.
/// </summary>
public class DontDestroyList : MonoBehaviour
{
	public GameObject[] objList;

	void Awake()
	{
		foreach ( DontDestroyList kept in (DontDestroyList[])FindObjectsOfType( typeof( DontDestroyList ) ) ) {
			if ( kept != this ) {
				kept.Release( true );
			}
		}
		DontDestroyOnLoad( gameObject );
		KeepRoots();
	}

	/// <summary>
	/// An object that rode a moving object is back at the root inside that object's scene; it is
	/// kept again before the end of the frame, when a requested load takes effect.
	/// </summary>
	void LateUpdate()
	{
		KeepRoots();
	}

	void KeepRoots()
	{
		if ( objList != null ) {
			for ( int i = 0; i < objList.Length; i++ ) {
				if ( objList[ i ] != null && objList[ i ].transform.parent == null ) {
					DontDestroyOnLoad( objList[ i ] );
				}
			}
		}
	}

	public void ReleaseDestroyList()
	{
		Release( false );
	}

	void Release( bool now )
	{
		if ( objList != null ) {
			for ( int i = 0; i < objList.Length; i++ ) {
				if ( objList[ i ] != null ) {
					if ( now ) DestroyImmediate( objList[ i ] ); else Destroy( objList[ i ] );
				}
			}
		}
		if ( now ) DestroyImmediate( gameObject ); else Destroy( gameObject );
	}
}
