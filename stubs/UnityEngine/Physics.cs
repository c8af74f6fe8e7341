// Stand-in for the Unity engine's physics: bodies move by their velocity each fixed step and forces
// change velocity; queries test rays and spheres against enabled colliders' bounds. There is no
// contact simulation: the host sends OnCollision* and OnTrigger* messages itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Rigidbody.step, run for each body by Physics.step, applies gravity, drag and velocity, and
	/// queries test each collider's box or sphere without its rotation. Unlike Unity, ForceMode has
	/// no VelocityChange and QueryTriggerInteraction has no Collide.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse }
	public enum QueryTriggerInteraction { UseGlobal, Ignore }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, detectCollisions = true;
		public RigidbodyConstraints constraints;
		public Vector3 position { get => transform.position; set => transform.position = value; }

		Vector3 change(Vector3 f, ForceMode mode) => mode == ForceMode.Force ? f / mass * Time.fixedDeltaTime
			: mode == ForceMode.Acceleration ? f * Time.fixedDeltaTime : mode == ForceMode.Impulse ? f / mass : f;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic) velocity += change(force, mode);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			velocity += change(force, mode);
			// Unlike Unity, the torque goes straight into the angular velocity with no inertia
			// tensor, and the force's velocity change is crossed in place of the force.
			angularVelocity += Vector3.Cross(position - this.position, change(force, mode));
		}

		/// <summary>Pushes away from the point, falling off linearly to nothing at the radius.</summary>
		public void AddExplosionForce(float force, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
		{
			var d = position - (explosionPosition + Vector3.down * upwardsModifier);
			float dist = d.magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			AddForce(d.normalized * (explosionRadius > 0 ? force * (1 - dist / explosionRadius) : force), mode);
		}

		internal void step(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
			var move = velocity * dt;
			for (int i = 0; i < 3; i++) if (((int)constraints & (2 << i)) != 0) move[i] = 0;
			position += move;
			// Any one rotation flag stops all rotation here, where Unity freezes each axis on its
			// own.
			if (angularVelocity != Vector3.zero && (constraints & RigidbodyConstraints.FreezeRotation) == 0)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		static Vector3 abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		/// <summary>
		/// The box ignores the transform's rotation, so a rotated collider is tested as if
		/// unrotated, unlike Unity's bounds, which enclose the rotated shape.
		/// </summary>
		internal Bounds box(Vector3 center, Vector3 size) => new Bounds(transform.TransformPoint(center), abs(Vector3.Scale(transform.lossyScale, size)));
		public virtual Bounds bounds => box(Vector3.zero, Vector3.one);

		/// <summary>The ray against the bounds grown by r; a ray that starts inside reports nothing, as in Unity.</summary>
		internal virtual bool cast(Ray ray, float r, out RaycastHit hit)
		{
			hit = default;
			var b = bounds;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			var n = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i] - r, hi = b.max[i] + r;
				if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tmin) { tmin = t1; n = Vector3.zero; n[i] = d > 0 ? -1 : 1; }
				tmax = Math.Min(tmax, t2);
			}
			if (tmax < tmin || tmin < 0) return false;
			hit = new RaycastHit { point = ray.GetPoint(tmin), normal = n, distance = tmin, collider = this };
			return true;
		}

		internal virtual float distance(Vector3 p)
		{
			Bounds b = bounds;
			var q = p;
			for (int i = 0; i < 3; i++) q[i] = Mathf.Clamp(p[i], b.min[i], b.max[i]);
			return (p - q).magnitude;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds => box(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		float worldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * worldRadius * 2);

		internal override bool cast(Ray ray, float r, out RaycastHit hit)
		{
			hit = default;
			var c = transform.TransformPoint(center);
			float R = worldRadius + r;
			var oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - R * R);
			if (disc < 0) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0) return false;
			var p = ray.GetPoint(t);
			hit = new RaycastHit { point = p, normal = (p - c).normalized, distance = t, collider = this };
			return true;
		}

		internal override float distance(Vector3 p) => Math.Max(0, (p - transform.TransformPoint(center)).magnitude - worldRadius);
	}

	public class HingeJoint : Component
	{
		/// <summary>The hinge's angular speed in degrees per second; the host sets it.</summary>
		public float velocity { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider ? collider.transform : null;
		public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
	}

	/// <summary>What a contact message carries; the host makes one when it sends OnCollision*.</summary>
	public class Collision
	{
		public readonly Collider collider;
		public readonly Vector3 relativeVelocity;
		public Collision(Collider collider, Vector3 relativeVelocity = default) { this.collider = collider; this.relativeVelocity = relativeVelocity; }
		public Rigidbody rigidbody => collider.attachedRigidbody;
		public Transform transform => rigidbody ? rigidbody.transform : collider.transform;
		public GameObject gameObject => transform.gameObject;
	}

	public struct LayerMask
	{
		// The built-in layers and this project's own ones.
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground", "Debri" };
		public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> colliders(int layerMask) =>
			GameObject.scene().SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

		/// <summary>
		/// Unity's raycasts and SphereCast leave the Ignore Raycast layer out of their default
		/// mask, but the default -1 here reaches every layer, also in SphereCast below.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			var hits = new List<RaycastHit>();
			foreach (var c in colliders(layerMask))
				if (c.cast(ray, 0, out var h) && h.distance <= maxDistance) hits.Add(h);
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1) =>
			RaycastAll(new Ray(origin, direction), maxDistance, layerMask);

		/// <summary>The nearest collider that a sphere of the radius swept along the ray touches.</summary>
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			hitInfo = default;
			bool found = false;
			foreach (var c in colliders(layerMask))
				if (c.cast(ray, radius, out var h) && h.distance <= maxDistance && (!found || h.distance < hitInfo.distance))
				{
					h.point -= h.normal * radius;
					hitInfo = h;
					found = true;
				}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			colliders(layerMask).Where(c => !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) && c.distance(position) <= radius).ToArray();

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			// Pairs are kept in the order given, so (a, b) and (b, a) are separate entries, while
			// Unity treats the pair as unordered.
			if (ignore) ignored.Add((collider1, collider2)); else ignored.Remove((collider1, collider2));
		}

		internal static void step()
		{
			foreach (var rb in GameObject.scene().SelectMany(g => g.components).OfType<Rigidbody>().ToArray()) rb.step(Time.fixedDeltaTime);
		}

		internal static void reset() { ignored.Clear(); gravity = new Vector3(0, -9.81f, 0); }
	}
}
