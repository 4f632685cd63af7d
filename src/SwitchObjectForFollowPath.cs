/*
 * Reports a switch state read from this object's SpriteRenderer enabled flag, inverted in
 * InvisibleMode.
 */
using UnityEngine;

public class SwitchObjectForFollowPath : MonoBehaviour {

	//	在无效态还是在有效态判断
	public enum eSwitchMode
	{
		InvisibleMode,
		VisibleMode,
	}

	public eSwitchMode switchMode;

	private SpriteRenderer spriteRenderer;
	
	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	public bool On()
	{
		// Without a SpriteRenderer, On always reports false.
		if( spriteRenderer == null )
		{
			return false;
		}

		return switchMode == eSwitchMode.InvisibleMode ? !spriteRenderer.enabled : spriteRenderer.enabled;
	}
}
