// Stand-in for the Unity engine's physics: rigidbodies integrating forces, torques, gravity and drag;
// box and sphere colliders; raycasts and overlap tests with layer masks; OnCollisionEnter and
// OnTriggerEnter when a moving collider starts touching another; bodies kept out of static colliders;
// wheel colliders grounded by a ray. Plain, not PhysX.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		/// <summary>
		/// Layer names come from this fixed table rather than from the project's layer settings, as
		/// they do in Unity; a name that is not in it gives -1, as in Unity.
		/// </summary>
		private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "terrain cast", "", "myself", "enemy" };
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public class Rigidbody : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, freezeRotation;
		/// <summary>
		/// centerOfMass starts at zero, the transform's origin, and is never computed from the
		/// colliders, whereas Unity derives it from them unless it is set by hand.
		/// </summary>
		public Vector3 velocity, angularVelocity, centerOfMass;
		/// <summary>
		/// collisionDetectionMode is stored but never read: every body is moved and tested once per
		/// step, so the continuous modes Unity offers do not stop fast bodies passing through thin
		/// colliders here.
		/// </summary>
		public CollisionDetectionMode collisionDetectionMode;
		internal Vector3 accel, deltaV, torque, deltaW;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// MovePosition and MoveRotation set the transform at once, whereas Unity applies them
		/// during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { position = p; }
		public void MoveRotation(Quaternion r) { rotation = r; }

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: accel += f / mass; break;
				case ForceMode.Acceleration: accel += f; break;
				case ForceMode.Impulse: deltaV += f / mass; break;
				default: deltaV += f; break;
			}
		}
		public void AddRelativeForce(Vector3 f) { AddForce(transform.TransformDirection(f), ForceMode.Force); }
		public void AddRelativeForce(Vector3 f, ForceMode mode) { AddForce(transform.TransformDirection(f), mode); }
		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z), ForceMode.Force); }
		public void AddTorque(Vector3 t, ForceMode mode)
		{
			// Rotational inertia of a body some two units across.
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += mode == ForceMode.Force ? t / (mass * 4f) : t;
			else deltaW += mode == ForceMode.Impulse ? t / (mass * 4f) : t;
		}
		public void AddRelativeTorque(Vector3 t) { AddTorque(transform.TransformDirection(t), ForceMode.Force); }
		public void AddRelativeTorque(float x, float y, float z) { AddRelativeTorque(new Vector3(x, y, z)); }
		public void AddForceAtPosition(Vector3 f, Vector3 p) { AddForceAtPosition(f, p, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 f, Vector3 p, ForceMode mode)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(p - worldCenterOfMass, f), mode);
		}
		public void AddExplosionForce(float force, Vector3 at, float radius) { AddExplosionForce(force, at, radius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float force, Vector3 at, float radius, float upwards, ForceMode mode)
		{
			Vector3 from = at - Vector3.up * upwards;
			Vector3 d = worldCenterOfMass - from;
			float dist = d.magnitude;
			if (radius > 0f && dist > radius) return;
			float scale = radius > 0f ? 1f - dist / radius : 1f;
			AddForce((dist > 0f ? d / dist : Vector3.up) * force * scale, mode);
		}
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		/// <summary>
		/// Sleep only zeroes both velocities and marks nothing as asleep, so the body is integrated
		/// as usual on the next step and gravity acts on it at once.
		/// </summary>
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			accel = deltaV = torque = deltaW = Vector3.zero;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>
		/// material is stored but never read: contacts here neither bounce nor have friction,
		/// unlike Unity, where the collider's physic material sets both.
		/// </summary>
		public Material material;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r) return r;
				}
				return null;
			}
		}
		internal bool Solid { get { return enabled && !destroyed && gameObject.active && !(this is WheelCollider); } }
		internal virtual bool Raycast(Vector3 o, Vector3 d, float max, out RaycastHit hit) { hit = new RaycastHit(); return false; }
		// World shape as an oriented box (a sphere is handled by its radius).
		internal virtual void Box(out Vector3 center, out Vector3 half, out Quaternion rot) { center = transform.position; half = Vector3.zero; rot = transform.rotation; }
		internal virtual float SphereRadius { get { return -1f; } }
		// Point of this shape nearest to p.
		internal Vector3 Closest(Vector3 p)
		{
			Vector3 c, h; Quaternion r;
			Box(out c, out h, out r);
			float sr = SphereRadius;
			if (sr >= 0f) { Vector3 d = p - c; return d.magnitude <= sr ? p : c + d.normalized * sr; }
			Vector3 l = Quaternion.Inverse(r) * (p - c);
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return c + r * l;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override void Box(out Vector3 c, out Vector3 half, out Quaternion rot)
		{
			c = transform.TransformPoint(center);
			half = Vector3.Scale(size * 0.5f, transform.lossyScale);
			half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			rot = transform.rotation;
		}
		internal override bool Raycast(Vector3 o, Vector3 d, float max, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c, h; Quaternion r;
			Box(out c, out h, out r);
			Quaternion inv = Quaternion.Inverse(r);
			Vector3 lo = inv * (o - c), ld = inv * d;
			// As in Unity, a ray that starts inside a collider does not hit it.
			if (Mathf.Abs(lo.x) <= h.x && Mathf.Abs(lo.y) <= h.y && Mathf.Abs(lo.z) <= h.z) return false;
			float tmin = 0f, tmax = max;
			int axis = -1; float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(ld[i]) < 1e-9f)
				{
					if (lo[i] < -h[i] || lo[i] > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
				float s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			Vector3 n = Vector3.zero;
			if (axis >= 0) n[axis] = sign;
			else n = -ld.normalized;
			hit.distance = tmin;
			hit.point = o + d * tmin;
			hit.normal = r * n;
			hit.collider = this;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override float SphereRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		internal override void Box(out Vector3 c, out Vector3 half, out Quaternion rot)
		{
			c = transform.TransformPoint(center);
			float r = SphereRadius;
			half = new Vector3(r, r, r);
			rot = Quaternion.identity;
		}
		internal override bool Raycast(Vector3 o, Vector3 d, float max, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(center);
			float r = SphereRadius;
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0f || b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t > max) return false;
			hit.distance = t;
			hit.point = o + d * t;
			hit.normal = (hit.point - c).normalized;
			hit.collider = this;
			return true;
		}
	}

	public struct JointSpring { public float spring, damper, targetPosition; }
	public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }
	public struct WheelHit
	{
		public Vector3 point, normal, forwardDir, sidewaysDir;
		public float force, forwardSlip, sidewaysSlip;
		public Collider collider;
	}

	// A wheel: grounded when a ray down from it meets a collider within radius and suspension travel.
	public class WheelCollider : Collider
	{
		public float radius = 0.5f, suspensionDistance = 0.1f, mass = 1f;
		public float motorTorque, brakeTorque, steerAngle;
		public Vector3 center = Vector3.zero;
		public JointSpring suspensionSpring = new JointSpring { spring = 5500f, damper = 1000f };
		/// <summary>
		/// Of the two friction curves, Probe reads only sidewaysFriction.stiffness; Unity computes
		/// tire forces from wheel slip through both curves.
		/// </summary>
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
		private const float RollingResistance = 0.5f;
		internal bool grounded;
		internal WheelHit ground;
		public bool isGrounded { get { return grounded; } }
		public float rpm;
		public bool GetGroundHit(out WheelHit hit) { hit = ground; return grounded; }

		internal void Probe(Rigidbody body)
		{
			Vector3 down = -transform.up;
			Vector3 from = transform.TransformPoint(center);
			RaycastHit h;
			grounded = Physics.Cast(from, down, radius + suspensionDistance, Physics.DefaultRaycastLayers, body, out h);
			if (!grounded) return;
			// The forwardSlip and sidewaysSlip of this WheelHit are never set and stay zero,
			// unlike Unity, which fills them with the wheel's slip.
			ground = new WheelHit { point = h.point, normal = h.normal, collider = h.collider, forwardDir = transform.forward, sidewaysDir = transform.right };
			float compression = radius + suspensionDistance - h.distance;
			// The suspension: a spring and a damper push the body off the ground at the wheel (so a
			// tail wheel tilts it), with a stiff stop past the suspension's travel.
			Vector3 lever = h.point - body.worldCenterOfMass;
			float into = Vector3.Dot(body.velocity + Vector3.Cross(body.angularVelocity, lever), h.normal);
			float k = suspensionSpring.spring, c = Mathf.Max(suspensionSpring.damper, Mathf.Sqrt(k * body.mass));
			float force = k * Mathf.Min(compression, suspensionDistance) - c * into;
			ground.force = Mathf.Max(0f, force);
			if (force > 0f) body.AddForceAtPosition(h.normal * force, h.point);
			if (compression > suspensionDistance)
			{
				// Past its travel the suspension is a hard stop: the body does not sink through the wheel.
				float sinking = Vector3.Dot(body.velocity, h.normal);
				if (sinking < 0f) body.velocity -= h.normal * sinking * 0.25f;
				body.transform.position += h.normal * (compression - suspensionDistance) * 0.25f;
			}
			Quaternion steer = Quaternion.AngleAxis(steerAngle, transform.up);
			Vector3 fwd = steer * transform.forward, side = steer * transform.right;
			float dt = Time.fixedDeltaTime;
			float sideSpeed = Vector3.Dot(body.velocity, side);
			body.velocity -= side * sideSpeed * Mathf.Clamp01(sidewaysFriction.stiffness * dt * 10f) * 0.25f;
			float fwdSpeed = Vector3.Dot(body.velocity, fwd);
			// Torques at the wheel's rim: force = torque / radius.
			float rim = Mathf.Max(radius, 0.01f);
			if (brakeTorque > 0f)
			{
				float dv = Mathf.Min(Mathf.Abs(fwdSpeed), brakeTorque / rim / Mathf.Max(1f, body.mass) * dt);
				body.velocity -= fwd * Mathf.Sign(fwdSpeed) * dv;
			}
			if (motorTorque != 0f) body.velocity += fwd * motorTorque / rim / Mathf.Max(1f, body.mass) * dt;
			else body.velocity -= fwd * Mathf.Sign(fwdSpeed) * Mathf.Min(Mathf.Abs(fwdSpeed), RollingResistance * dt * 0.25f);
			rpm = fwdSpeed / (2f * Mathf.PI * Mathf.Max(radius, 0.01f)) * 60f;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		private static readonly HashSet<long> ignored = new HashSet<long>();
		private static HashSet<string> contacts = new HashSet<string>();

		public static void IgnoreLayerCollision(int a, int b) { IgnoreLayerCollision(a, b, true); }
		public static void IgnoreLayerCollision(int a, int b, bool ignore)
		{
			long k = Math.Min(a, b) * 64L + Math.Max(a, b);
			if (ignore) ignored.Add(k); else ignored.Remove(k);
		}
		private static bool Ignored(int a, int b) { return ignored.Contains(Math.Min(a, b) * 64L + Math.Max(a, b)); }
		internal static void Reset() { ignored.Clear(); contacts.Clear(); }

		private static List<Collider> Colliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject g in Engine.Objects())
				if (g.active)
					foreach (Component c in g.components)
						if (c is Collider && ((Collider)c).Solid) list.Add((Collider)c);
			return list;
		}

		internal static bool Cast(Vector3 o, Vector3 d, float max, int mask, Rigidbody skip, out RaycastHit best)
		{
			best = new RaycastHit();
			bool found = false;
			d = d.normalized;
			foreach (Collider c in Colliders())
			{
				if ((mask & (1 << c.gameObject.layer)) == 0) continue;
				// A wheel does not stand on what its own body carries.
				if (skip != null && c.transform.IsChildOf(skip.transform)) continue;
				RaycastHit h;
				if (c.Raycast(o, d, max, out h) && (!found || h.distance < best.distance)) { best = h; found = true; }
			}
			return found;
		}

		public static bool Raycast(Vector3 o, Vector3 d) { RaycastHit h; return Cast(o, d, Mathf.Infinity, DefaultRaycastLayers, null, out h); }
		public static bool Raycast(Vector3 o, Vector3 d, float max) { RaycastHit h; return Cast(o, d, max, DefaultRaycastLayers, null, out h); }
		public static bool Raycast(Vector3 o, Vector3 d, float max, int mask) { RaycastHit h; return Cast(o, d, max, mask, null, out h); }
		public static bool Raycast(Vector3 o, Vector3 d, out RaycastHit hit) { return Cast(o, d, Mathf.Infinity, DefaultRaycastLayers, null, out hit); }
		public static bool Raycast(Vector3 o, Vector3 d, out RaycastHit hit, float max) { return Cast(o, d, max, DefaultRaycastLayers, null, out hit); }
		public static bool Raycast(Vector3 o, Vector3 d, out RaycastHit hit, float max, int mask) { return Cast(o, d, max, mask, null, out hit); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float max) { return Cast(ray.origin, ray.direction, max, DefaultRaycastLayers, null, out hit); }

		public static RaycastHit[] RaycastAll(Vector3 o, Vector3 d, float max, int mask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			d = d.normalized;
			foreach (Collider c in Colliders())
			{
				RaycastHit h;
				if ((mask & (1 << c.gameObject.layer)) != 0 && c.Raycast(o, d, max, out h)) hits.Add(h);
			}
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 o, Vector3 d, float max) { return RaycastAll(o, d, max, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Vector3 o, Vector3 d) { return RaycastAll(o, d, Mathf.Infinity, DefaultRaycastLayers); }

		public static Collider[] OverlapSphere(Vector3 p, float radius) { return OverlapSphere(p, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 p, float radius, int mask)
		{
			return Colliders().FindAll(c => (mask & (1 << c.gameObject.layer)) != 0 && (c.Closest(p) - p).sqrMagnitude <= radius * radius).ToArray();
		}

		// Separation of two shapes: depth along normal (pointing from b to a); false when apart.
		private static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth)
		{
			normal = Vector3.up; depth = 0f;
			Vector3 ca, ha, cb, hb; Quaternion ra, rb;
			a.Box(out ca, out ha, out ra);
			b.Box(out cb, out hb, out rb);
			float sa = a.SphereRadius, sb = b.SphereRadius;
			if (sa >= 0f || sb >= 0f)
			{
				Collider sphere = sa >= 0f ? a : b, other = sa >= 0f ? b : a;
				Vector3 c = sa >= 0f ? ca : cb;
				float r = sa >= 0f ? sa : sb;
				Vector3 p = other.Closest(c);
				Vector3 d = c - p;
				float dist = d.magnitude;
				if (dist > r) return false;
				Vector3 n = dist > 1e-5f ? d / dist : (c - (sa >= 0f ? cb : ca)).normalized;
				if (n == Vector3.zero) n = Vector3.up;
				depth = r - dist;
				normal = sa >= 0f ? n : -n;
				return true;
			}
			// Separating axis test of two oriented boxes.
			Vector3[] axes = new Vector3[15];
			Vector3[] ua = { ra * Vector3.right, ra * Vector3.up, ra * Vector3.forward };
			Vector3[] ub = { rb * Vector3.right, rb * Vector3.up, rb * Vector3.forward };
			for (int i = 0; i < 3; i++) { axes[i] = ua[i]; axes[3 + i] = ub[i]; }
			for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) axes[6 + i * 3 + j] = Vector3.Cross(ua[i], ub[j]);
			Vector3 t = ca - cb;
			depth = float.MaxValue;
			foreach (Vector3 raw in axes)
			{
				if (raw.sqrMagnitude < 1e-8f) continue;
				Vector3 ax = raw.normalized;
				float pa = Mathf.Abs(Vector3.Dot(ua[0], ax)) * ha.x + Mathf.Abs(Vector3.Dot(ua[1], ax)) * ha.y + Mathf.Abs(Vector3.Dot(ua[2], ax)) * ha.z;
				float pb = Mathf.Abs(Vector3.Dot(ub[0], ax)) * hb.x + Mathf.Abs(Vector3.Dot(ub[1], ax)) * hb.y + Mathf.Abs(Vector3.Dot(ub[2], ax)) * hb.z;
				float dist = Vector3.Dot(t, ax);
				float overlap = pa + pb - Mathf.Abs(dist);
				if (overlap < 0f) return false;
				if (overlap < depth) { depth = overlap; normal = dist < 0f ? -ax : ax; }
			}
			return true;
		}

		internal static void Simulate(float dt)
		{
			List<Collider> all = Colliders();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (GameObject g in Engine.Objects())
				if (g.active)
					foreach (Component c in g.components)
						if (c is Rigidbody && !c.destroyed) bodies.Add((Rigidbody)c);

			foreach (Rigidbody b in bodies)
			{
				if (b.isKinematic) { b.accel = b.deltaV = b.torque = b.deltaW = Vector3.zero; continue; }
				foreach (WheelCollider w in b.GetComponentsInChildren<WheelCollider>())
					if (w.enabled && w.attachedRigidbody == b) w.Probe(b);
				b.velocity += b.deltaV + (b.accel + (b.useGravity ? gravity : Vector3.zero)) * dt;
				b.angularVelocity += b.deltaW + b.torque * dt;
				b.accel = b.deltaV = b.torque = b.deltaW = Vector3.zero;
				b.velocity *= Mathf.Max(0f, 1f - b.drag * dt);
				b.angularVelocity *= Mathf.Max(0f, 1f - b.angularDrag * dt);
				b.transform.position += b.velocity * dt;
				if (b.freezeRotation) b.angularVelocity = Vector3.zero;
				else if (b.angularVelocity.sqrMagnitude > 1e-12f)
					b.transform.rotation = Quaternion.AngleAxis(b.angularVelocity.magnitude * dt * Mathf.Rad2Deg, b.angularVelocity) * b.transform.rotation;
			}

			HashSet<string> now = new HashSet<string>();
			List<Action> events = new List<Action>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], c = all[j];
					Rigidbody ra = a.attachedRigidbody, rc = c.attachedRigidbody;
					if (ra == rc) continue;
					bool movingA = ra != null, movingC = rc != null;
					if (!movingA && !movingC) continue;
					if (Ignored(a.gameObject.layer, c.gameObject.layer)) continue;
					Vector3 n; float depth;
					if (!Overlap(a, c, out n, out depth)) continue;
					string key = a.GetInstanceID() + ":" + c.GetInstanceID();
					now.Add(key);
					bool trigger = a.isTrigger || c.isTrigger;
					bool dynA = movingA && !ra.isKinematic, dynC = movingC && !rc.isKinematic;
					if (!trigger && (dynA || dynC))
					{
						Vector3 rel = (movingA ? ra.velocity : Vector3.zero) - (movingC ? rc.velocity : Vector3.zero);
						if (dynA && dynC) { Push(ra, n, depth * 0.5f); Push(rc, -n, depth * 0.5f); }
						else if (dynA) Push(ra, n, depth);
						else Push(rc, -n, depth);
						if (!contacts.Contains(key))
						{
							Vector3 point = c.Closest(a.transform.position);
							events.Add(() => Notify(a, c, ra, rel, point, n));
							events.Add(() => Notify(c, a, rc, -rel, point, -n));
						}
					}
					else if (trigger && !contacts.Contains(key))
					{
						events.Add(() => NotifyTrigger(a, c, ra));
						events.Add(() => NotifyTrigger(c, a, rc));
					}
				}
			// Only OnCollisionEnter and OnTriggerEnter are ever sent; Unity also sends the Stay
			// and Exit messages, which this stub never raises.
			contacts = now;
			foreach (Action e in events) e();
		}

		private static void Push(Rigidbody b, Vector3 n, float depth)
		{
			b.transform.position += n * depth;
			float into = Vector3.Dot(b.velocity, n);
			if (into < 0f) b.velocity -= n * into;
		}

		private static void Notify(Collider self, Collider other, Rigidbody body, Vector3 rel, Vector3 point, Vector3 normal)
		{
			Collision c = new Collision { collider = other, relativeVelocity = rel, contacts = new ContactPoint[] { new ContactPoint { point = point, normal = normal } } };
			Send(self.gameObject, "OnCollisionEnter", c);
			if (body != null && body.gameObject != self.gameObject) Send(body.gameObject, "OnCollisionEnter", c);
		}
		private static void NotifyTrigger(Collider self, Collider other, Rigidbody body)
		{
			Send(self.gameObject, "OnTriggerEnter", other);
			if (body != null && body.gameObject != self.gameObject) Send(body.gameObject, "OnTriggerEnter", other);
		}
		private static void Send(GameObject g, string method, object arg)
		{
			if (!g || !g.active) return;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && c.Running) ((MonoBehaviour)c).Call(method, arg);
		}
	}
}
