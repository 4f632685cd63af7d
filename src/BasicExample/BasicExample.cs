/*
 * Spins this object with the active InControl device's left stick and tints its material from the
 * first two action buttons, once per frame.
 */
using InControl;
using UnityEngine;


namespace BasicExample
{
	public class BasicExample : MonoBehaviour
	{
		void Update()
		{
			var inputDevice = InputManager.ActiveDevice;

			transform.Rotate( Vector3.down, 500.0f * Time.deltaTime * (float) inputDevice.LeftStickX );
			transform.Rotate( Vector3.right, 500.0f * Time.deltaTime * (float) inputDevice.LeftStickY );

			var color1 = inputDevice.Action1.IsPressed ? Color.red : Color.white;
			var color2 = inputDevice.Action2.IsPressed ? Color.green : Color.white;

			// With both buttons pressed, red and green average to (0.5, 0.5, 0).
			GetComponent<Renderer>().material.color = Color.Lerp( color1, color2, 0.5f );
		}
	}
}
