// Stand-in for the Unity player loop. Host is the one API that Unity itself lacks: the program
// that plays the engine's part registers scenes, drives the devices and runs one frame at a time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly object NextFrame = new object();
		internal static bool loadingScene, cloning, buildingAsset;

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> buildOrder = new List<string>();
		static string pendingScene;
		internal static string sceneName = string.Empty;
		internal static int sceneIndex = -1;
		static float fixedAccum;

		/// <summary>Exceptions thrown by the game's messages and coroutines, as Unity logs them.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;
		/// <summary>Runs at the start of each frame, after the devices are read (plug-ins hook in here).</summary>
		public static event Action FrameStarted;

		// ------------------------------------------------------------------ scenes

		/// <summary>Registers the code that makes a scene; the order of registration is the build order.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) buildOrder.Add(name);
			scenes[name] = build;
		}

		internal static void RequestLoad(string name) { pendingScene = name; }

		internal static void RequestLoad(int index)
		{
			if (index >= 0 && index < buildOrder.Count) pendingScene = buildOrder[index];
			else Report(new ArgumentException("Scene index " + index + " is not in the build order"));
		}

		/// <summary>Loads a scene at once (the first scene of a run).</summary>
		public static void LoadNow(string name)
		{
			pendingScene = name;
			ApplyPendingLoad();
		}

		/// <summary>Makes an asset: objects made inside take no part in the scene until instantiated.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			buildingAsset = true;
			try
			{
				GameObject go = new GameObject(name);
				build(go);
				return go;
			}
			finally { buildingAsset = false; }
		}

		/// <summary>Destroys every object, kept ones too, and clears the engine's state.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			Errors.Clear();
			pendingScene = null;
			sceneName = string.Empty;
			sceneIndex = -1;
			QuitRequested = false;
			Time.timeScale = 1f;
			Time.time = Time.unscaledTime = 0f;
			fixedAccum = 0f;
			Input.Clear();
			Screen.Reset();
			QualitySettings.vSyncCount = 1;
			Physics.pairs.Clear();
			EventSystems.EventSystem.current = null;
		}

		// ------------------------------------------------------------------ devices

		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void ReleaseKey(KeyCode key) { Input.Release(key); }
		public static void MoveMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }

		/// <summary>Pads by slot (0 to 3); a null name unplugs the slot.</summary>
		public static readonly string[] Pads = new string[4];

		// ------------------------------------------------------------------ the frame

		/// <summary>One frame: input, fixed steps, updates, coroutines, late updates, end of frame,
		/// pending destroys and scene loads.</summary>
		public static void Step(float dt)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			if (FrameStarted != null) FrameStarted();

			RunStarts();
			float frameDelta = Time.deltaTime;
			fixedAccum += frameDelta;
			int steps = 0;
			// A frame's dt is never clamped here: catch-up stops at ten fixed steps and any time
			// left over is dropped, whereas Unity bounds a frame's time with
			// Time.maximumDeltaTime.
			while (fixedAccum >= Time.fixedDeltaTime && steps < 10)
			{
				fixedAccum -= Time.fixedDeltaTime;
				steps++;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			if (steps == 10) fixedAccum = 0f;
			Time.deltaTime = frameDelta;

			RunStarts();
			Broadcast("Update");
			ResumeCoroutines(false);
			Animator.AdvanceAll(Time.deltaTime);
			Broadcast("LateUpdate");
			ResumeCoroutines(true);
			ProcessDestroys();
			ApplyPendingLoad();
			coroutines.RemoveAll(c => c.done);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			objects.RemoveAll(o => o.destroyed);
			return objects.ToArray();
		}

		static List<MonoBehaviour> ActiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && mb.enabled && !mb.destroyed) list.Add(mb);
				}
			}
			return list;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				if (mb.started || !mb.enabled || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				Send(mb, "Start");
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours())
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, message);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				bool ready = endOfFrame ? co.waiting is WaitForEndOfFrame
					: (co.waiting == NextFrame && co.yieldFrame < Time.frameCount)
					  || (co.waiting is WaitForSeconds && co.yieldFrame < Time.frameCount && Time.time >= co.resumeAt);
				if (ready) co.Step();
			}
		}

		static void ApplyPendingLoad()
		{
			while (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				Action build;
				if (!scenes.TryGetValue(name, out build))
				{
					Report(new ArgumentException("Scene '" + name + "' is not registered"));
					return;
				}
				ProcessDestroys();
				foreach (GameObject go in LiveObjects())
					if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
				sceneName = name;
				sceneIndex = buildOrder.IndexOf(name);
				HashSet<GameObject> before = new HashSet<GameObject>(objects);
				loadingScene = true;
				try { build(); }
				catch (Exception e) { Report(e); }
				finally { loadingScene = false; }
				List<GameObject> made = objects.FindAll(o => !before.Contains(o));
				foreach (GameObject go in made) WakeObject(go);
				foreach (GameObject go in LiveObjects())
				{
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed) Send(mb, "OnLevelWasLoaded", sceneIndex);
					}
				}
				ProcessDestroys();
			}
		}

		// ------------------------------------------------------------------ lifecycle

		internal static void WakeObject(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (c is MonoBehaviour) Wake(c);
			}
		}

		internal static void Wake(Component c)
		{
			MonoBehaviour mb = (MonoBehaviour)c;
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (loadingScene || cloning) return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (active)
				{
					if (!go.activeInHierarchy) break;
					if (!mb.awoken) Wake(mb);
					else if (mb.enabled) Send(mb, "OnEnable");
				}
				else
				{
					if (go.activeInHierarchy) break;
					if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
					foreach (Coroutine co in coroutines)
						if (co.owner == mb) co.done = true;
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
		}

		internal static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o.destroyed) continue;
				if (o is GameObject) DestroyNow((GameObject)o);
				else if (o is Component) DestroyComponent((Component)o);
				else o.destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken)
			{
				if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
				Send(mb, "OnDestroy");
			}
			c.gameObject.components.Remove(c);
			c.destroyed = true;
		}

		internal static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.awoken || mb.destroyed) continue;
				if (active && mb.enabled) Send(mb, "OnDisable");
				Send(mb, "OnDestroy");
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
		}

		internal static void MarkAsset(GameObject go)
		{
			go.asset = true;
			objects.Remove(go);
			foreach (Transform child in go.transform.children) MarkAsset(child.gameObject);
		}

		// ------------------------------------------------------------------ messages

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		static MethodInfo FindMethod(Type t, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(t, out byName)) methods[t] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (byName.TryGetValue(name, out found)) return found;
			for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
			{
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
				if (found != null) break;
			}
			byName[name] = found;
			return found;
		}

		internal static void Send(MonoBehaviour mb, string message, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), message);
			if (m == null) return;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { arg } : null);
				System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
				if (routine != null && message == "Start") mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		/// <summary>Sends a message to every awoken behaviour of the object, enabled or not.</summary>
		internal static void Send(GameObject go, string message, object arg = null)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && !mb.destroyed) Send(mb, message, arg);
			}
		}

		internal static void Report(Exception e) { Errors.Add(e); }

		// ------------------------------------------------------------------ instantiate

		internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> made = new List<GameObject>();
			bool wasBuilding = buildingAsset;
			buildingAsset = false;
			cloning = true;
			GameObject root;
			try
			{
				root = CloneTree(original, null, map, made);
				root.name = original.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				root.transform.position = position ?? original.transform.position;
				root.transform.rotation = rotation ?? original.transform.rotation;
				root.transform.localScale = original.transform.localScale;
			}
			finally { cloning = false; buildingAsset = wasBuilding; }
			foreach (GameObject go in made) WakeObject(go);
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			made.Add(go);
			map[src] = go;
			map[src.transform] = go.transform;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.activeSelf;
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			RectTransform srt = src.transform as RectTransform;
			if (srt != null) ((RectTransform)go.transform).anchoredPosition = srt.anchoredPosition;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, go.transform, map, made);
			return go;
		}

		/// <summary>As Unity's serializer leaves a script's serialized fields: strings empty, arrays and
		/// lists empty, serializable classes made.</summary>
		internal static void InitSerialized(object obj, int depth)
		{
			if (depth > 7) return;
			for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(obj);
					if (ft == typeof(string)) { if (v == null) f.SetValue(obj, string.Empty); }
					else if (ft.IsArray) { if (v == null && ft.GetArrayRank() == 1) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0)); }
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(obj, Activator.CreateInstance(ft)); }
					else if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false)
						&& !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						if (v == null) { v = Activator.CreateInstance(ft); f.SetValue(obj, v); }
						InitSerialized(v, depth + 1);
					}
				}
			}
		}

		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
					if (!f.IsPublic && t.Assembly != engine && f.GetCustomAttribute<SerializeField>() == null) continue;
					// Only Object references and arrays are rebuilt, so a List or a [Serializable]
					// class object ends up shared by the clone and the original; Unity's
					// Instantiate gives the clone its own copies, with the references inside them
					// remapped too.
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : value;
			}
			Array arr = value as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
