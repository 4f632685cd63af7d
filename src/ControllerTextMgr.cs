/*
 * Rewrites a prompt label once, in Awake: with a joystick connected it shows the pad button name,
 * otherwise the bound keyboard key, and a keyboard name of two or more characters swaps the
 * parent's sprite for a wider one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerTextMgr : MonoBehaviour 
{
	public TextMesh text;
	public Sprite middleSprite;
	public Sprite bigSprite;
	
	void Awake ()
	{
		if (text != null) {
			if(ControllerMgr.IsConnected() == true)
			{
				text.text = ControllerMgr.GetButtonName(text.text);
			}
			else
			{
				text.text = ControllerMgr.GetKeyName(text.text);
				// E.g. "F1" picks middleSprite, "LShift" bigSprite, and "Z" keeps the original
				// sprite.
				if(text.text.Length >= 2)
				{
					if(text.transform.parent != null)
					{
						SpriteRenderer sprite = text.transform.parent.GetComponent<SpriteRenderer>();
						if(sprite != null)
						{
							if(text.text.Length == 2 && middleSprite != null)
							{
								sprite.sprite = middleSprite;
							}
							else if(text.text.Length > 2 && bigSprite != null)
							{
								sprite.sprite = bigSprite;
							}
						}
					}
				}
			}
		}
	}
}
