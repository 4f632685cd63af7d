// Stand-in for Unity's rendering, animation and audio components. Nothing is drawn or played:
// they hold the state that the game sets and reads back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { if (source != null) { color = source.color; name = source.name; } }
	}

	public class Sprite : Object
	{
		/// <summary>Size in world units (a blank placeholder is one unit square).</summary>
		public Vector2 size = new Vector2(1, 1);
		public Sprite(string name) { this.name = name; }
	}

	public class Font : Object
	{
		public Material material;
		public Font(string name) { this.name = name; material = new Material { name = name }; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material m_SharedMaterial = new Material();
		[NonSerialized] Material m_Instance;

		public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; m_Instance = null; } }

		/// <summary>This renderer's own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				// The copy keeps the shared material's name, while Unity appends " (Instance)" to
				// it.
				if (m_Instance == null) { m_Instance = new Material(m_SharedMaterial); m_SharedMaterial = m_Instance; }
				return m_Instance;
			}
			set { m_SharedMaterial = m_Instance = value; }
		}

		public virtual Bounds bounds { get { return Collider.BoxOf(transform, Vector3.zero, new Vector3(1, 1, 0)); } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;

		public override Bounds bounds
		{
			get
			{
				Vector2 s = sprite != null ? sprite.size : new Vector2(1, 1);
				return Collider.BoxOf(transform, Vector3.zero, new Vector3(s.x, s.y, 0));
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Font font;
		public Color color = Color.white;
		public float lineSpacing = 1f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor = Color.black;
		public float orthographicSize = 5f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.LiveObjects())
				{
					if (!go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			// The camera is treated as orthographic and unrotated, while Unity uses the camera's
			// full projection and rotation.
			float x = c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect;
			float y = c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize;
			return new Vector3(x, y, c.z + p.z);
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		/// <summary>The last clip played with PlayOneShot (there is no sound here).</summary>
		public AudioClip lastOneShot { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		/// <summary>
		/// volumeScale is ignored.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) lastOneShot = c; }
	}

	/// <summary>A state of an Animator, standing in for the controller and clip assets. A clip lasts one second.</summary>
	public class AnimatorState
	{
		public string name;
		public bool loop;
		/// <summary>Messages sent to the Animator's object when the normalized time passes them.</summary>
		public List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
		public AnimatorState(string name, bool loop) { this.name = name; this.loop = loop; }
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorState state;
		public float normalizedTime { get; internal set; }
		public int fullPathHash { get { return Animator.StringToHash(state == null ? string.Empty : state.name); } }
		public bool loop { get { return state != null && state.loop; } }
		public bool IsName(string name) { return state != null && state.name == name; }
	}

	public class Animator : Behaviour
	{
		/// <summary>The states that the int parameter "AnimID" selects, by index.</summary>
		public List<AnimatorState> states = new List<AnimatorState>();
		public float speed = 1f;
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] AnimatorState current;
		[NonSerialized] float time;

		/// <summary>
		/// This is not Unity's hash function, so these values differ from those Unity gives for the
		/// same name.
		/// </summary>
		public static int StringToHash(string name)
		{
			int h = 17;
			foreach (char c in name) h = h * 31 + c;
			return h;
		}

		public void SetInteger(string n, int v) { ints[n] = v; }
		public int GetInteger(string n) { int v; return ints.TryGetValue(n, out v) ? v : 0; }
		public void SetBool(string n, bool v) { bools[n] = v; }

		AnimatorState Selected()
		{
			int id = GetInteger("AnimID");
			if (states.Count == 0) return null;
			return id >= 0 && id < states.Count ? states[id] : states[0];
		}

		void Follow()
		{
			AnimatorState s = Selected();
			if (s != current) { current = s; time = 0f; }
		}

		/// <summary>A hash of 0 keeps the current state; a normalized time below 0 keeps the time.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			Follow();
			foreach (AnimatorState s in states)
				if (StringToHash(s.name) == stateNameHash) current = s;
			if (normalizedTime >= 0f) time = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			Follow();
			return new AnimatorStateInfo { state = current, normalizedTime = time };
		}

		internal static void AdvanceAll(float dt)
		{
			foreach (GameObject go in Host.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Animator a in go.GetComponents<Animator>())
					if (a.enabled) a.Advance(dt);
			}
		}

		void Advance(float dt)
		{
			Follow();
			if (current == null) return;
			float before = time;
			time += dt * speed;
			foreach (KeyValuePair<float, string> e in current.events)
			{
				float from = current.loop ? before - (float)Math.Floor(before) : before;
				float to = from + (time - before);
				if ((from < e.Key && to >= e.Key) || (current.loop && to >= 1f && to - 1f >= e.Key))
					Host.Send(gameObject, e.Value);
			}
		}
	}
}
