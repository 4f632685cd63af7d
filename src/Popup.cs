using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A popup panel: hidden once awake, shown with its first button selected.
/// </summary>
public class Popup : MonoBehaviour
{
	public Selectable firstButton;

	protected virtual void Awake()
	{
		SetActivie( false );
	}

	public virtual void ShowPopup( bool active )
	{
		SetActivie( active );

		if ( active && firstButton != null && EventSystem.current != null ) {
			EventSystem.current.SetSelectedGameObject( null );
			EventSystem.current.SetSelectedGameObject( firstButton.gameObject );
		}
	}

	public void SetActivie( bool active )
	{
		gameObject.SetActive( active );
	}
}
