using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Full-screen fade between scenes. Counts unscaled time, since a restart sets the time scale to 0
/// before it asks for the load.
/// </summary>
public class SceneFadeInOut : MonoBehaviour
{
	public Image fadeImage;
	public float fadeSec = 0.5f;

	private bool fading = false;

	void Awake()
	{
		SceneMgr.SetFaderObj( this );
		DontDestroyOnLoad( gameObject );
		SetAlpha( 0.0f );
	}

	public bool IsFading()
	{
		return fading;
	}

	public void SetFadeSec( float sec )
	{
		fadeSec = sec;
	}

	public void EndingFading( int index )
	{
		StartCoroutine( Fade( () => SceneMgr.LoadLevelWithoutFading( index ) ) );
	}

	public void EndingFading( string name )
	{
		StartCoroutine( Fade( () => SceneMgr.LoadLevelWithoutFading( name ) ) );
	}

	/// <summary>
	/// Fades out, loads, waits for the load to take effect, then fades in.
	/// </summary>
	IEnumerator Fade( System.Action load )
	{
		fading = true;

		for ( float t = 0.0f; t < fadeSec; t += Time.unscaledDeltaTime ) {
			SetAlpha( t / fadeSec );
			yield return null;
		}
		SetAlpha( 1.0f );

		load();
		yield return null;

		for ( float t = 0.0f; t < fadeSec; t += Time.unscaledDeltaTime ) {
			SetAlpha( 1.0f - t / fadeSec );
			yield return null;
		}
		SetAlpha( 0.0f );

		fading = false;
	}

	void SetAlpha( float alpha )
	{
		if ( fadeImage != null ) {
			Color col = fadeImage.color;
			col.a = Mathf.Clamp01( alpha );
			fadeImage.color = col;
		}
	}
}
