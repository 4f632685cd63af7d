/*
 * Binds this object's Canvas to the Camera on the GameObject named cameraName, once in Awake; if
 * the canvas, that object or its camera is missing, nothing changes.
 */
using UnityEngine;

/// <summary>
/// Find camera for canvas.
/// </summary>
public class FindCameraForCanvas : MonoBehaviour
{
	public string cameraName = "Main Camera";

	//-------------------------------------------------------------------------
	/// <summary>
	/// Awake this instance.
	/// </summary>
	//-------------------------------------------------------------------------
	void Awake()
	{
		Canvas canvas = this.GetComponent<Canvas>();

		if( canvas != null ) {
			// GameObject.Find only finds active objects.
			GameObject cameraObj = GameObject.Find( cameraName );
			if( cameraObj != null ) {
				Camera camera = cameraObj.GetComponent<Camera>();
				if( camera != null ) {
					canvas.worldCamera = camera;
				}
			}
		}
	}
}
