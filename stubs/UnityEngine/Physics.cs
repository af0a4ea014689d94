// Stand-in for Unity's physics on box colliders only: each box is axis-aligned at its transform's
// position plus center, with the absolute size. Raycasts, a sphere cast and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Two paths use the boxes. The casts clip a ray against each enabled box of an active object
	/// in the mask, axis by axis, and report where it enters. SendTriggers pairs each trigger with
	/// the boxes it overlaps and compares the pairs with the previous step's Host.contacts.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal Vector3 Min(float grow)
		{
			Vector3 c = transform.position + center;
			return new Vector3(c.x - Mathf.Abs(size.x) / 2 - grow, c.y - Mathf.Abs(size.y) / 2 - grow, c.z - Mathf.Abs(size.z) / 2 - grow);
		}

		internal Vector3 Max(float grow)
		{
			Vector3 c = transform.position + center;
			return new Vector3(c.x + Mathf.Abs(size.x) / 2 + grow, c.y + Mathf.Abs(size.y) / 2 + grow, c.z + Mathf.Abs(size.z) / 2 + grow);
		}
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
		public Vector3 point, normal;
		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public static class Physics
	{
		const float Epsilon = 1e-4f;

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return Cast(origin, direction, distance, layerMask, 0).Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			List<RaycastHit> hits = Cast(origin, direction, distance, layerMask, 0);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			hit = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hit, distance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return Cast(origin, direction, distance, layerMask, 0).ToArray();
		}

		public static bool SphereCast(Ray ray, float radius, float distance, int layerMask)
		{
			// The sphere is taken as the box grown by the radius on every side, so near a box's
			// edges and corners it hits where Unity's sphere would pass by.
			return Cast(ray.origin, ray.direction, distance, layerMask, radius).Count > 0;
		}

		static IEnumerable<BoxCollider> Boxes()
		{
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
				if (box.enabled) yield return box;
		}

		/// <summary>Hits in the colliders' order, as unordered as Unity's RaycastAll; a box the ray starts inside is not hit.</summary>
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float distance, int layerMask, float grow)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			foreach (BoxCollider box in Boxes())
			{
				if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
				Vector3 min = box.Min(grow), max = box.Max(grow);
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = Get(origin, i), d = Get(dir, i), lo = Get(min, i), hi = Get(max, i);
					if (Mathf.Abs(d) < 1e-6f)
					{
						miss = o <= lo + Epsilon || o >= hi - Epsilon;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > enter) { enter = t1; axis = i; }
					exit = Math.Min(exit, t2);
				}
				// Starting inside, grazing an edge, behind or beyond the distance is no hit.
				if (miss || axis < 0 || enter < -Epsilon || exit - enter <= Epsilon || enter > distance) continue;
				Vector3 normal = Vector3.zero;
				Set(ref normal, axis, Get(dir, axis) > 0 ? -1 : 1);
				float at = Math.Max(enter, 0);
				hits.Add(new RaycastHit { collider = box, distance = at, point = origin + dir * at, normal = normal });
			}
			return hits;
		}

		static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		static void Set(ref Vector3 v, int i, float value)
		{
			if (i == 0) v.x = value; else if (i == 1) v.y = value; else v.z = value;
		}

		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3 amin = a.Min(0), amax = a.Max(0), bmin = b.Min(0), bmax = b.Max(0);
			for (int i = 0; i < 3; i++)
				if (Math.Min(Get(amax, i), Get(bmax, i)) - Math.Max(Get(amin, i), Get(bmin, i)) <= Epsilon) return false;
			return true;
		}

		/// <summary>After FixedUpdate: Enter on the first step of an overlap with a trigger, Stay while it lasts, Exit when it ends.</summary>
		internal static void SendTriggers()
		{
			// No Rigidbody is needed for a pair here, unlike Unity, which sends trigger messages
			// only when one side of the pair has one.
			List<BoxCollider> boxes = new List<BoxCollider>(Boxes());
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (BoxCollider trigger in boxes)
			{
				if (!trigger.isTrigger) continue;
				foreach (BoxCollider other in boxes)
				{
					if (other == trigger || other.gameObject == trigger.gameObject || !Overlap(trigger, other)) continue;
					if (other.isTrigger && now.Contains((other, trigger))) continue;
					now.Add((trigger, other));
					string message = Host.contacts.Contains((trigger, other)) || Host.contacts.Contains((other, trigger)) ? "OnTriggerStay" : "OnTriggerEnter";
					Send(trigger, other, message);
				}
			}
			foreach ((Collider, Collider) pair in Host.contacts)
				if (!now.Contains(pair) && !now.Contains((pair.Item2, pair.Item1)) && pair.Item1 && pair.Item2)
					Send(pair.Item1, pair.Item2, "OnTriggerExit");
			Host.contacts = now;
		}

		static void Send(Collider trigger, Collider other, string message)
		{
			foreach (Component c in trigger.gameObject.components.ToArray())
				if (c is MonoBehaviour m) Host.Send(m, message, other);
			foreach (Component c in other.gameObject.components.ToArray())
				if (c is MonoBehaviour m) Host.Send(m, message, trigger);
		}
	}
}
