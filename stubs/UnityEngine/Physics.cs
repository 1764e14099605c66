// Part of the Unity engine stand-in (stubs/UnityEngine): plain physics. A Rigidbody moves by its
// velocity, gravity and drag in the fixed step; entering an enabled BoxCollider it calls
// OnCollisionEnter and bounces by that collider's bounciness. Raycasts hit BoxColliders; the
// camera projects through its transform and field of view. Box colliders are axis-aligned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

	public class PhysicMaterial : Object
	{
		public float bounciness;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material = new PhysicMaterial();
		public PhysicMaterial sharedMaterial { get => material; set => material = value; }
		public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
		/// <summary>
		/// Only a BoxCollider reports a box, so a collider of any other kind is never hit by a
		/// raycast or by a moving rigidbody in this stub.
		/// </summary>
		internal virtual bool Box(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override bool Box(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.TransformPoint(center);
			Vector3 half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
			min = c - half; max = c + half;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public bool detectCollisions = true;
		public Vector3 position { get => transform.position; set => transform.position = value; }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider otherCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
		public Collider collider;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
		public Rigidbody rigidbody;
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = -5;

		static IEnumerable<Collider> Colliders() =>
			Object.FindObjectsOfType<Collider>().Where(c => c.enabled);

		/// <summary>Where a segment from a to b first enters the box: t in [0, 1] and the face normal.</summary>
		static bool Enter(Vector3 a, Vector3 b, Vector3 min, Vector3 max, out float t, out Vector3 normal)
		{
			t = 0; normal = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float d = b[i] - a[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (a[i] < min[i] || a[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - a[i]) / d, t2 = (max[i] - a[i]) / d;
				Vector3 n = Vector3.zero; n[i] = -Math.Sign(d);
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) { tmin = t1; normal = n; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < 0 || tmin > 1) return false;
			t = tmin;
			return true;
		}

		/// <summary>
		/// This stub ignores the layer mask, unlike Unity, which hits only colliders on layers in
		/// the mask; here every enabled box collider can be hit, trigger or not.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			// An infinite distance is cut to 100000 units here, unlike Unity, where the ray has no
			// end.
			float reach = float.IsInfinity(maxDistance) ? 100000f : maxDistance;
			Vector3 end = ray.origin + ray.direction * reach;
			float best = float.MaxValue;
			foreach (Collider c in Colliders())
			{
				if (!c.Box(out Vector3 min, out Vector3 max)) continue;
				if (!Enter(ray.origin, end, min, max, out float t, out Vector3 n)) continue;
				if (t * reach < best)
				{
					best = t * reach;
					hitInfo = new RaycastHit { point = ray.origin + ray.direction * best, normal = n, distance = best, collider = c };
				}
			}
			return hitInfo.collider != null;
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity) => Raycast(ray, out _, maxDistance);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity) =>
			Raycast(new Ray(origin, direction), out hitInfo, maxDistance);

		/// <summary>One fixed step for every awake rigidbody in an active object.</summary>
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb.isKinematic || rb.destroyed) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
				Vector3 from = rb.transform.position, to = from + rb.velocity * dt;
				Collider hit = null; float first = 2; Vector3 normal = Vector3.zero;
				if (rb.detectCollisions)
					foreach (Collider c in Colliders())
					{
						if (c.gameObject == rb.gameObject || !c.Box(out Vector3 min, out Vector3 max)) continue;
						if (Enter(from, to, min, max, out float t, out Vector3 n) && t < first) { first = t; hit = c; normal = n; }
					}
				if (hit == null) { rb.transform.position = to; continue; }
				Vector3 point = from + (to - from) * first;
				Vector3 before = rb.velocity;
				if (!hit.isTrigger)
				{
					float along = Vector3.Dot(rb.velocity, normal);
					rb.velocity -= normal * along * (1 + hit.material.bounciness);
					rb.transform.position = point + normal * 0.001f;
				}
				else rb.transform.position = to;
				var collision = new Collision
				{
					collider = hit, rigidbody = rb, relativeVelocity = before,
					contacts = new[] { new ContactPoint { point = point, normal = normal, otherCollider = hit } }
				};
				string message = hit.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter";
				object arg = hit.isTrigger ? hit : (object)collision;
				// The message goes only to enabled scripts on the moving rigidbody's object. Unity
				// also sends it to the object that was hit, and it reaches disabled scripts too.
				foreach (Component c in rb.gameObject.components.ToArray()) if (c is MonoBehaviour b && b.enabled) EngineHost.CallByName(b, message, arg, true);
			}
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float depth;
		/// <summary>The part of the screen the camera draws into (0..1); split screen halves it.</summary>
		public Rect rect = new Rect(0, 0, 1, 1);
		public float aspect => pixelWidth / (float)pixelHeight;
		public int pixelWidth => Mathf.Max(1, Mathf.RoundToInt(Screen.width * rect.width));
		public int pixelHeight => Mathf.Max(1, Mathf.RoundToInt(Screen.height * rect.height));

		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

		float TanHalf => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

		public Ray ScreenPointToRay(Vector3 pos)
		{
			float x = (2 * (pos.x - rect.x * Screen.width) / pixelWidth - 1) * TanHalf * aspect;
			float y = (2 * (pos.y - rect.y * Screen.height) / pixelHeight - 1) * TanHalf;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			if (Math.Abs(p.z) < 1e-6f) p.z = 1e-6f;
			float x = (p.x / (p.z * TanHalf * aspect) + 1) / 2 * pixelWidth + rect.x * Screen.width;
			float y = (p.y / (p.z * TanHalf) + 1) / 2 * pixelHeight + rect.y * Screen.height;
			return new Vector3(x, y, p.z);
		}
	}
}
