using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a text of the table on a UI Text, in the UI font and line spacing of the current
/// language, as InGameText does for a TextMesh.
/// </summary>
public class UIGameText : MonoBehaviour
{
	public int textID;

	void OnEnable()
	{
		// The text and the font follow the language of the save, which may not be looked up yet.
		if ( SceneMgr.GetGameDB() != null ) {
			SetText( textID );
		}
	}

	public void SetText( int id )
	{
		textID = id;

		Text uiText = GetComponent<Text>();
		if ( uiText == null ) {
			return;
		}

		uiText.text = SceneMgr.GetText( textID );

		FontManager fontMgr = SceneMgr.GetFontMgr();
		if ( fontMgr != null ) {
			uiText.font = fontMgr.GetUIFont();
			uiText.lineSpacing = fontMgr.GetLineSpacingOfUiFont();
		}
	}
}
