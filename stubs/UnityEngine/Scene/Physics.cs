// Stand-in for UnityEngine.Physics, Ray, RaycastHit, LayerMask, Collider and BoxCollider (Unity 3.5/4.x API):
// ray and sphere casts against the enabled colliders of the active objects in the scene.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_origin;
		Vector3 m_direction;

		public Ray(Vector3 p_origin, Vector3 p_direction)
		{
			m_origin = p_origin;
			m_direction = p_direction.normalized;
		}

		public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }

		public override string ToString()
		{
			return "Origin: " + m_origin + ", Dir: " + m_direction;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		/// <summary>
		/// Unity returns the attached Rigidbody's transform when there is one; this stub always
		/// returns the collider's own transform.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	/// <summary>
	/// This stub leaves it empty, while Unity's LayerMask holds a value, converts to and from int
	/// and offers NameToLayer.
	/// </summary>
	public struct LayerMask
	{
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// colliders a cast may hit: enabled, on an active object, on a layer in the mask
		static IEnumerable<Collider> Candidates(int p_layerMask)
		{
			foreach (Collider l_c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				if (l_c.enabled && ((1 << l_c.gameObject.layer) & p_layerMask) != 0) yield return l_c;
			}
		}

		public static bool Raycast(Ray p_ray, out RaycastHit p_hit, float p_distance = Mathf.Infinity, int p_layerMask = DefaultRaycastLayers)
		{
			p_hit = new RaycastHit();
			bool l_found = false;
			foreach (Collider l_c in Candidates(p_layerMask))
			{
				RaycastHit l_hit;
				if (l_c.Cast(p_ray, 0f, p_distance, out l_hit) && (!l_found || l_hit.distance < p_hit.distance))
				{
					p_hit = l_hit;
					l_found = true;
				}
			}
			return l_found;
		}

		// every collider the swept sphere touches, in no particular order
		public static RaycastHit[] SphereCastAll(Ray p_ray, float p_radius, float p_distance = Mathf.Infinity, int p_layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> l_hits = new List<RaycastHit>();
			foreach (Collider l_c in Candidates(p_layerMask))
			{
				RaycastHit l_hit;
				if (l_c.Cast(p_ray, p_radius, p_distance, out l_hit)) l_hits.Add(l_hit);
			}
			return l_hits.ToArray();
		}
	}

	public class Collider : Component
	{
		bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

		/// <summary>
		/// The base returns a zero-size box at the transform's position, where Unity computes the
		/// collider's real world bounds.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// p_radius 0 is a ray cast; a ray that starts inside hits nothing, a sphere that starts inside hits at 0
		internal virtual bool Cast(Ray p_ray, float p_radius, float p_maxDistance, out RaycastHit p_hit)
		{
			// Only BoxCollider overrides this, so ray and sphere casts never hit any other
			// collider type here, unlike in Unity.
			p_hit = new RaycastHit();
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		// world centre, rotation and half size of the box
		void WorldBox(out Vector3 p_center, out Quaternion p_rotation, out Vector3 p_half)
		{
			Transform l_t = transform;
			p_center = l_t.TransformPoint(center);
			p_rotation = l_t.rotation;
			Vector3 l_s = Vector3.Scale(size, l_t.lossyScale) * 0.5f;
			p_half = new Vector3(Mathf.Abs(l_s.x), Mathf.Abs(l_s.y), Mathf.Abs(l_s.z));
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 l_c, l_h;
				Quaternion l_q;
				WorldBox(out l_c, out l_q, out l_h);
				Vector3 l_x = l_q * new Vector3(l_h.x, 0f, 0f), l_y = l_q * new Vector3(0f, l_h.y, 0f), l_z = l_q * new Vector3(0f, 0f, l_h.z);
				Vector3 l_e = new Vector3(Mathf.Abs(l_x.x) + Mathf.Abs(l_y.x) + Mathf.Abs(l_z.x),
					Mathf.Abs(l_x.y) + Mathf.Abs(l_y.y) + Mathf.Abs(l_z.y), Mathf.Abs(l_x.z) + Mathf.Abs(l_y.z) + Mathf.Abs(l_z.z));
				return new Bounds(l_c, l_e * 2f);
			}
		}

		// slab test in the box's frame against the box grown by the radius (corners count as square)
		internal override bool Cast(Ray p_ray, float p_radius, float p_maxDistance, out RaycastHit p_hit)
		{
			p_hit = new RaycastHit();
			Vector3 l_c, l_h;
			Quaternion l_q;
			WorldBox(out l_c, out l_q, out l_h);
			Quaternion l_inv = Quaternion.Inverse(l_q);
			Vector3 l_o = l_inv * (p_ray.origin - l_c);
			Vector3 l_d = l_inv * p_ray.direction;
			float l_tMin = float.NegativeInfinity, l_tMax = float.PositiveInfinity;
			Vector3 l_normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float l_half = l_h[i] + p_radius;
				if (Mathf.Abs(l_d[i]) < 1E-8f)
				{
					if (Mathf.Abs(l_o[i]) > l_half) return false;
					continue;
				}
				float l_t1 = (-l_half - l_o[i]) / l_d[i], l_t2 = (l_half - l_o[i]) / l_d[i];
				if (l_t1 > l_t2)
				{
					float l_tmp = l_t1;
					l_t1 = l_t2;
					l_t2 = l_tmp;
				}
				if (l_t1 > l_tMin)
				{
					l_tMin = l_t1;
					l_normal = Vector3.zero;
					l_normal[i] = l_d[i] > 0f ? -1f : 1f;
				}
				if (l_t2 < l_tMax) l_tMax = l_t2;
				if (l_tMin > l_tMax) return false;
			}
			if (l_tMax < 0f) return false;
			if (l_tMin < 0f)
			{
				if (p_radius <= 0f) return false;
				l_tMin = 0f;
			}
			if (l_tMin > p_maxDistance) return false;
			Vector3 l_p = l_o + l_d * l_tMin;
			l_p = new Vector3(Mathf.Clamp(l_p.x, -l_h.x, l_h.x), Mathf.Clamp(l_p.y, -l_h.y, l_h.y), Mathf.Clamp(l_p.z, -l_h.z, l_h.z));
			p_hit.point = l_c + l_q * l_p;
			p_hit.normal = l_q * l_normal;
			p_hit.distance = l_tMin;
			p_hit.collider = this;
			return true;
		}
	}
}
