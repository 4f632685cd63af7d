using UnityEngine;

/// <summary>
/// Keeps the listed objects, and itself, across scene loads until ReleaseDestroyList.
/// </summary>
public class DontDestroyList : MonoBehaviour
{
	public GameObject[] objList;

	void Awake()
	{
		DontDestroyOnLoad( gameObject );
		if ( objList != null ) {
			for ( int i = 0; i < objList.Length; i++ ) {
				if ( objList[ i ] != null ) {
					DontDestroyOnLoad( objList[ i ] );
				}
			}
		}
	}

	public void ReleaseDestroyList()
	{
		if ( objList != null ) {
			for ( int i = 0; i < objList.Length; i++ ) {
				if ( objList[ i ] != null ) {
					Destroy( objList[ i ] );
				}
			}
		}
		Destroy( gameObject );
	}
}
