// Stand-in for the Unity engine (not rebuilt): physics types that hold their values (no simulation), Raycast/OverlapSphere, contacts.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	/// <summary>
	/// Nothing here moves the transform from velocity or applies gravity or drag; Unity's
	/// simulation does both every physics step.
	/// </summary>
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool freezeRotation;
		public bool useConeFriction;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (freezeRotation) return;
			// Torque is divided by mass rather than by the inertia tensor Unity uses, and the
			// change lands at once instead of at the next physics step.
			float k = mode == ForceMode.Force ? Time.fixedDeltaTime / mass : mode == ForceMode.Impulse ? 1f / mass : mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
			angularVelocity += torque * k;
		}
		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }
		public void MovePosition(Vector3 position) { transform.position = position; }
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal PhysicMaterial m_material;
		[System.NonSerialized] internal Collider m_material_owner;
		// Like Unity, `material` gives this collider its own copy of the shared material on first use.
		public PhysicMaterial material
		{
			get
			{
				if (m_material == null) { m_material = new PhysicMaterial(name); m_material_owner = this; }
				else if (m_material_owner != this) { m_material = (PhysicMaterial)Instantiate(m_material); m_material_owner = this; }
				return m_material;
			}
			set { m_material = value; m_material_owner = this; }
		}
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_parent)
				{
					Rigidbody rb = t.m_game_object.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), transform.lossyScale * (radius * 2f)); } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	// A contact, made by the host when it delivers OnCollisionEnter.
	public class Collision
	{
		public Collision() { }
		public Collision(Collider other) { collider = other; }
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static int solverIterationCount { get; set; } = 6;
		public const int DefaultRaycastLayers = -5;

		static Collider s_hit_collider;
		static Vector3 s_hit_point;
		static bool s_has_hit;

		// ---- Host side
		public static void SetRaycastHit(Collider c, Vector3 point) { s_hit_collider = c; s_hit_point = point; s_has_hit = true; }
		public static void ClearRaycastHit() { s_hit_collider = null; s_has_hit = false; }
		internal static void reset() { ClearRaycastHit(); gravity = new Vector3(0f, -9.81f, 0f); solverIterationCount = 6; }

		// ---- Game side
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			// The ray's direction, length and layer mask are never tested: any call hits the
			// collider the host set, and the normal is the reversed ray direction rather than the
			// surface normal.
			if (!s_has_hit || !s_hit_collider) return false;
			hitInfo.collider = s_hit_collider;
			hitInfo.point = s_hit_point;
			hitInfo.distance = Vector3.Distance(origin, s_hit_point);
			hitInfo.normal = -direction.normalized;
			return true;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			List<Collider> list = new List<Collider>();
			float r2 = radius * radius;
			foreach (GameObject go in EngineHost.s_objects)
			{
				if (go.m_destroyed || ((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy) continue;
				// Only the GameObject's pivot is tested against the sphere, not each collider's
				// shape as in Unity.
				if ((go.transform.position - position).sqrMagnitude > r2) continue;
				foreach (Component c in go.m_components)
					if (c is Collider col && col.enabled && !c.m_destroyed) list.Add(col);
			}
			return list.ToArray();
		}
	}
}
