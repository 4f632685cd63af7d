/*
 * Shows an input prompt made of a sprite and a key or button name, and cycles through several
 * prompts. Awake uses the controller list when a controller is connected and the keyboard list
 * otherwise, and replaces each entry's text with the name ControllerMgr returns. Two-character
 * names get the middle sprite and longer names get the big sprite. Update moves to the next entry
 * once more than swapTime seconds have passed.
 */
using UnityEngine;

[System.Serializable]
public class InputUITypes
{
	public Sprite UISprite;
	public string UIText;
}

public class InputUI : MonoBehaviour 
{
	public InputUITypes[] keyboardTypes;
	public InputUITypes[] controllerTypes;
	public SpriteRenderer spRend;
	public TextMesh text;
	InputUITypes[] inputTypes;
	int inputIndex = 0;
	float delay = 0.0f;
	float swapTime = 2.5f;
	public Sprite middleSprite;
	public Sprite bigSprite;

	void Awake()
	{
		if(ControllerMgr.IsConnected() == true)
		{
			if(controllerTypes != null)
			{
				for(int i = 0; i < controllerTypes.Length; ++i)
				{
					controllerTypes[i].UIText = ControllerMgr.GetButtonName(controllerTypes[i].UIText);
				}
			}
			inputTypes = controllerTypes;

		}
		else
		{
			if(keyboardTypes != null)
			{
				for(int i = 0; i < keyboardTypes.Length; ++i)
				{
					keyboardTypes[i].UIText = ControllerMgr.GetKeyName(keyboardTypes[i].UIText);
				}
			}
			inputTypes = keyboardTypes;
		}

		if(inputTypes.Length > 0)
		{
			for(int i = 0; i < inputTypes.Length; ++i)
			{
				// One-character names keep the sprite set on the entry.
				if(inputTypes[i].UIText.Length == 2)
				{
					inputTypes[i].UISprite = middleSprite;
				}
				else if(inputTypes[i].UIText.Length > 2)
				{
					inputTypes[i].UISprite = bigSprite;
				}
			}
			SetText(0);
		}
	}

	void SetText(int index)
	{
		text.text = inputTypes[index].UIText;
		spRend.sprite = inputTypes[index].UISprite;
	}

	void Update () 
	{
		if(inputTypes.Length > 1)
		{
			if(delay > swapTime)
			{
				inputIndex = (inputIndex + 1) % inputTypes.Length;
				SetText(inputIndex);
				delay = 0.0f;
			}
			else
			{
				delay += Time.deltaTime;
			}
		}
	}
}
