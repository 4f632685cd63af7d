/*
 * Scene-wide values: inspector layer masks, with whatIsIgnore handed to SceneMgr in Awake, and six
 * color palettes chosen by a static ID shared by every instance.
 */
using UnityEngine;

public class CoreValues : MonoBehaviour 
{
	private static int colorSetID = 0;
	public const int colorSetLength = 6;

	public LayerMask whatIsObjs;
	public LayerMask whatIsDynamicObjs;
	public LayerMask whatIsIgnore;

	public Color[] ColorSet01 = new Color[9];
	public Color[] ColorSet02 = new Color[9];
	public Color[] ColorSet03 = new Color[9];
	public Color[] ColorSet04 = new Color[9];
	public Color[] ColorSet05 = new Color[9];
	public Color[] ColorSet06 = new Color[9];

	public static int GetColorSetID() { return colorSetID; }
	public static void SetColorSetID(int id) { colorSetID = id; }

	void Awake()
	{
		SceneMgr.SetWhatIsIgnore (whatIsIgnore);
	}

	public Color[] GetColorSet(int id)
	{
		// IDs 1-5 map to sets 02-06. ID 0 and any out-of-range value, negative or 6 and up, fall
		// back to set 01.
		switch (id) {
		case 1: return ColorSet02;
		case 2: return ColorSet03;
		case 3: return ColorSet04;
		case 4: return ColorSet05;
		case 5: return ColorSet06;

		default: return ColorSet01;
		}
	}

	public Color[] GetColorSet()
	{
		return GetColorSet (colorSetID);
	}
}
