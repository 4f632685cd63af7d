using UnityEngine;

/// <summary>
/// A bar drawn by its x scale: AdjustScale gives it that share of its full scale.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	private Vector3 fullScale;
	private bool init = false;

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if ( !init ) {
			fullScale = transform.localScale;
			init = true;
		}
	}

	public void AdjustScale( float ratio )
	{
		Init();
		Vector3 scl = fullScale;
		scl.x = fullScale.x * Mathf.Clamp01( ratio );
		transform.localScale = scl;
	}
}
