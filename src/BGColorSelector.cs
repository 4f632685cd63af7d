/*
 * On Awake, moves the main camera to x and y zero, keeping its z, and sets its background color.
 */
using UnityEngine;

public class BGColorSelector : MonoBehaviour
{
	public Color bgColor = Color.black;
	
	private void Awake()
	{
		Camera.main.transform.position = new Vector3(0f,0f, Camera.main.transform.position.z );
		Camera.main.backgroundColor = bgColor;
	}
	
}
