/*
 * Maps the current game language to fonts and line spacing: FontTypes holds one language's UI and
 * in-game fonts with their spacings, and each FontManager getter scans fontList for the first
 * entry whose language matches SceneMgr.GetGameLangID().
 */
using UnityEngine;

/// <summary>
/// 使用フォント種別
/// </summary>
[System.Serializable]
public class FontTypes
{
	/// <summary>対応言語</summary>
	public SceneMgr.GameLanguage	language;
	/// <summary>UI用</summary>
	public Font						uiFont;
	/// <summary>ゲーム内用</summary>
	public Font						inGameFont;

	/// <summary>UIの行間</summary>
	public float					lineSpacingOfUiFont = 1.0f;
	/// <summary>ゲーム内の行間</summary>
	public float					lineSpacingOfInGameFont = 1.0f;
}

/// <summary>
/// フォント管理クラス
/// </summary>
public class FontManager : MonoBehaviour
{
	/// <summary>
	/// Must be assigned; with duplicate languages only the first entry is ever returned.
	/// </summary>
	public FontTypes[]	fontList;	// 各言語用のフォント一覧

	/// <summary>
	///ゲーム内用フォントの取得
	/// </summary>
	public Font GetInGameFont()
	{
		for( int i = 0; i < fontList.Length; i++ ) {
			// The enum is cast to int to compare with the numeric language ID.
			if( (int)fontList[ i ].language == SceneMgr.GetGameLangID() ) {
				return fontList[ i ].inGameFont;
			}
		}

		// Null when no entry matches the current language.
		return null;
	}


	/// <summary>
	///UI用フォントの取得
	/// </summary>
	public Font GetUIFont()
	{
		for( int i = 0; i < fontList.Length; i++ ) {
			if( (int)fontList[ i ].language == SceneMgr.GetGameLangID() ) {
				return fontList[ i ].uiFont;
			}
		}

		return null;
	}

	//-------------------------------------------------------------------------
	/// <summary>
	///ゲーム内用フォントの行間取得
	/// </summary>
	//-------------------------------------------------------------------------
	public float GetLineSpacingOfInGameFont()
	{
		for( int i = 0; i < fontList.Length; i++ ) {
			if( (int)fontList[ i ].language == SceneMgr.GetGameLangID() ) {
				return fontList[ i ].lineSpacingOfInGameFont;
			}
		}

		// Spacing falls back to 1.0 when no entry matches, unlike the font getters which return
		// null.
		return 1.0f;
	}


	//-------------------------------------------------------------------------
	/// <summary>
	///UI用フォントの行間取得
	/// </summary>
	//-------------------------------------------------------------------------
	public float GetLineSpacingOfUiFont()
	{
		for( int i = 0; i < fontList.Length; i++ ) {
			if( (int)fontList[ i ].language == SceneMgr.GetGameLangID() ) {
				return fontList[ i ].lineSpacingOfUiFont;
			}
		}

		return 1.0f;
	}
}
