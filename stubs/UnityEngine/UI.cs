// Stand-in for Unity's UI: Text, Image, Selectable, Button, the event system and the standalone
// input module (Return submits the selected button).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray()) a();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// Only stores the object; Unity's EventSystem also sends deselect and select events to the
		/// old and new selection.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
	}

	public class BaseInputModule : UIBehaviour { }

	public class StandaloneInputModule : BaseInputModule
	{
		/// <summary>
		/// Submits on Return alone, unlike Unity's module, which reads the Submit button and also
		/// handles navigation and pointers.
		/// </summary>
		void Update()
		{
			EventSystem es = GetComponent<EventSystem>() ?? EventSystem.current;
			if (es == null || !Input.GetKeyDown(KeyCode.Return)) return;
			GameObject selected = es.currentSelectedGameObject;
			if (selected == null || !selected.activeInHierarchy) return;
			UI.Button button = selected.GetComponent<UI.Button>();
			if (button != null && button.interactable && button.enabled) button.onClick.Invoke();
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : EventSystems.UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public Font font;
		public float lineSpacing = 1f;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public struct ColorBlock
	{
		public Color normalColor;
	}

	public class Selectable : EventSystems.UIBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white };

		public void Select()
		{
			if (EventSystems.EventSystem.current != null)
				EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}
