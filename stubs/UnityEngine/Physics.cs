// Stand-in for Unity's 3D physics on axis-aligned boxes: colliders, CharacterController,
// Rigidbody, ray and shape queries, trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>World-space box.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal bool Live
		{
			get { return enabled && !destroyed && !gameObject.asset && gameObject.activeInHierarchy; }
		}

		internal static Bounds BoxOf(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 h = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return BoxOf(transform, center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public class MeshCollider : Collider
	{
		/// <summary>The mesh's own box, standing in for the mesh asset.</summary>
		public Bounds meshBounds = new Bounds(Vector3.zero, Vector3.one);
		public override Bounds bounds { get { return BoxOf(transform, meshBounds.center, meshBounds.size); } }
	}

	public struct ControllerColliderHit
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Vector3 moveDirection { get; internal set; }
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float height = 2f;
		public float radius = 0.5f;
		const float skin = 0.001f;

		public bool isGrounded { get; private set; }

		public override Bounds bounds
		{
			get
			{
				return new Bounds(transform.position + center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f));
			}
		}

		/// <summary>Moves axis by axis, stopping at solid boxes of other objects.</summary>
		public void Move(Vector3 motion)
		{
			// This returns nothing, where Unity's Move returns CollisionFlags. isGrounded becomes
			// true only when a downward step on the y axis is blocked.
			if (!Live) return;
			List<Collider> solids = new List<Collider>();
			foreach (Collider c in Physics.LiveColliders())
			{
				if (c.isTrigger || c == this || Physics.GetIgnoreLayerCollision(gameObject.layer, c.gameObject.layer)) continue;
				bool own = false;
				for (Transform t = c.transform; t != null; t = t.parent)
					if (t == transform) { own = true; break; }
				if (!own) solids.Add(c);
			}
			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			isGrounded = false;
			for (int axis = 0; axis < 3; axis++)
			{
				float delta = motion[axis];
				if (delta == 0f) continue;
				Bounds b = bounds;
				List<Collider> blockers = new List<Collider>();
				foreach (Collider s in solids)
				{
					Bounds sb = s.bounds;
					if (!Physics.OverlapOthers(b, sb, axis)) continue;
					float gap;
					if (delta > 0 && sb.min[axis] >= b.max[axis] - 1e-5f) gap = sb.min[axis] - b.max[axis];
					else if (delta < 0 && sb.max[axis] <= b.min[axis] + 1e-5f) gap = b.min[axis] - sb.max[axis];
					else continue;
					float allowed = Mathf.Max(0f, gap - skin);
					if (allowed < Mathf.Abs(delta) - 1e-7f)
					{
						if (allowed < Mathf.Abs(delta) - 1e-5f || blockers.Count == 0) blockers.Clear();
						delta = Mathf.Sign(delta) * allowed;
						blockers.Add(s);
					}
					else if (blockers.Count > 0 && Mathf.Abs(allowed - Mathf.Abs(delta)) < 1e-6f) blockers.Add(s);
				}
				Vector3 step = Vector3.zero;
				step[axis] = delta;
				transform.position = transform.position + step;
				foreach (Collider s in blockers)
				{
					Vector3 n = Vector3.zero;
					n[axis] = -Mathf.Sign(motion[axis]);
					// The controller sweeps one axis at a time: it was moving along that axis.
					hits.Add(new ControllerColliderHit { collider = s, moveDirection = -n });
					if (axis == 1 && motion.y < 0) isGrounded = true;
				}
			}
			foreach (ControllerColliderHit h in hits) Host.Send(gameObject, "OnControllerColliderHit", h);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		bool sleeping;

		/// <summary>
		/// Mass is ignored and the force acts as on a body of mass one, while Unity's default force
		/// mode divides by mass. AddTorque likewise ignores inertia.
		/// </summary>
		public void AddForce(Vector3 force) { if (!isKinematic) velocity += force * Time.fixedDeltaTime; }
		public void AddTorque(Vector3 torque) { if (!isKinematic) angularVelocity += torque * Time.fixedDeltaTime; }
		/// <summary>
		/// The body moves at once, while Unity applies MovePosition during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }

		/// <summary>
		/// Only gravity and velocity are applied here, with no drag. Bodies also pass through
		/// colliders, since Step only sends messages and never pushes bodies apart, unlike Unity.
		/// </summary>
		internal void Integrate(float dt)
		{
			if (isKinematic || sleeping) return;
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position = transform.position + velocity * dt;
			if (angularVelocity.sqrMagnitude > 0f)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);

		internal static readonly Dictionary<(Collider, Collider), bool> pairs = new Dictionary<(Collider, Collider), bool>();
		static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

		/// <summary>The layer collision matrix of the project settings.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignoredLayers.Add((layer1, layer2)); ignoredLayers.Add((layer2, layer1)); }
			else { ignoredLayers.Remove((layer1, layer2)); ignoredLayers.Remove((layer2, layer1)); }
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers.Contains((layer1, layer2)); }

		internal static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Host.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					if (col != null && col.Live) list.Add(col);
				}
			}
			return list;
		}

		static IEnumerable<Collider> Masked(int mask)
		{
			foreach (Collider c in LiveColliders())
				if ((mask & (1 << c.gameObject.layer)) != 0) yield return c;
		}

		/// <summary>Overlap on every axis but one; a flat axis counts when it lies within the other box.</summary>
		internal static bool OverlapOthers(Bounds a, Bounds b, int skipAxis)
		{
			for (int i = 0; i < 3; i++)
			{
				if (i == skipAxis) continue;
				float lo = Mathf.Max(a.min[i], b.min[i]), hi = Mathf.Min(a.max[i], b.max[i]);
				bool flat = a.size[i] <= 0f || b.size[i] <= 0f;
				if (flat ? hi < lo : hi - lo <= 1e-5f) return false;
			}
			return true;
		}

		internal static bool Overlap(Bounds a, Bounds b, float touch)
		{
			for (int i = 0; i < 3; i++)
			{
				float lo = Mathf.Max(a.min[i], b.min[i]), hi = Mathf.Min(a.max[i], b.max[i]);
				bool flat = a.size[i] <= 0f || b.size[i] <= 0f;
				if (flat ? hi < lo - touch : hi - lo <= 1e-5f - touch) return false;
			}
			return true;
		}

		static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int enter = -1;
			t = 0; normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < b.min[i] || o[i] > b.max[i]) return false;
					continue;
				}
				float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; enter = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (enter < 0 || tmin < 0f) return false;
			t = tmin;
			normal[enter] = d[enter] > 0 ? -1f : 1f;
			return true;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Collider c in Masked(layerMask))
			{
				float t; Vector3 n;
				if (RayBox(origin, d, c.bounds, out t, out n) && t <= maxDistance)
					hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
			}
			return hits.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in RaycastAll(origin, direction, maxDistance, layerMask))
				if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
			return found;
		}

		static float SqrDistance(Bounds b, Vector3 p)
		{
			Vector3 c = Vector3.Max(b.min, Vector3.Min(p, b.max));
			return (c - p).sqrMagnitude;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Masked(layerMask))
				if (SqrDistance(c.bounds, position) < radius * radius) list.Add(c);
			return list.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapSphere(position, radius, layerMask).Length > 0;
		}

		static Bounds CapsuleBox(Vector3 p1, Vector3 p2, float radius)
		{
			Bounds b = new Bounds(p1, Vector3.zero);
			b.Encapsulate(p2);
			b.Expand(radius * 2f);
			return b;
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
		{
			Bounds box = CapsuleBox(start, end, radius);
			foreach (Collider c in Masked(layerMask))
				if (Overlap(box, c.bounds, 0f)) return true;
			return false;
		}

		/// <summary>Every box that the capsule's box touches on its way along direction.</summary>
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			// An infinite maxDistance is cut to 1000 units here, while Unity sweeps without limit.
			Vector3 d = direction.normalized * (float.IsInfinity(maxDistance) ? 1000f : maxDistance);
			Bounds box = CapsuleBox(point1, point2, radius);
			box.Encapsulate(CapsuleBox(point1 + d, point2 + d, radius));
			Vector3 from = (point1 + point2) * 0.5f;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Masked(layerMask))
			{
				Bounds cb = c.bounds;
				if (!Overlap(box, cb, 0f)) continue;
				// Unlike Unity, point is the box's center and distance runs from the capsule's
				// midpoint to the box, not along the sweep. The normal is just the reverse of the
				// direction.
				hits.Add(new RaycastHit { point = cb.center, normal = -direction.normalized, distance = Mathf.Sqrt(SqrDistance(cb, from)), collider = c });
			}
			return hits.ToArray();
		}

		static bool HasBody(Collider c)
		{
			return c.attachedRigidbody != null || c is CharacterController;
		}

		/// <summary>One fixed step: bodies move, then trigger and collision messages.</summary>
		internal static void Step(float dt)
		{
			foreach (GameObject go in Host.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb != null) rb.Integrate(dt);
			}
			List<Collider> cols = LiveColliders();
			Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (a.gameObject == b.gameObject || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					Rigidbody ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
					if (ra != null && ra == rbb) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					// A Rigidbody on either side is enough for collision messages, kinematic or
					// not; Unity sends them only when at least one body is non-kinematic.
					if (trigger ? !(HasBody(a) || HasBody(b)) : (ra == null && rbb == null)) continue;
					if (!Overlap(a.bounds, b.bounds, trigger ? 0f : 0.01f)) continue;
					now[(a, b)] = trigger;
				}
			}
			foreach (KeyValuePair<(Collider, Collider), bool> p in now)
				Contact(p.Key.Item1, p.Key.Item2, p.Value, pairs.ContainsKey(p.Key) ? "Stay" : "Enter");
			foreach (KeyValuePair<(Collider, Collider), bool> p in pairs)
				if (!now.ContainsKey(p.Key) && p.Key.Item1.Live && p.Key.Item2.Live)
					Contact(p.Key.Item1, p.Key.Item2, p.Value, "Exit");
			pairs.Clear();
			foreach (KeyValuePair<(Collider, Collider), bool> p in now) pairs[p.Key] = p.Value;
		}

		static void Contact(Collider a, Collider b, bool trigger, string phase)
		{
			if (trigger)
			{
				Host.Send(a.gameObject, "OnTrigger" + phase, b);
				Host.Send(b.gameObject, "OnTrigger" + phase, a);
			}
			else
			{
				Host.Send(a.gameObject, "OnCollision" + phase, new Collision { collider = b });
				Host.Send(b.gameObject, "OnCollision" + phase, new Collision { collider = a });
			}
		}
	}
}
