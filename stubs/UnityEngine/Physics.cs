// Stand-in for the Unity engine: colliders and raycasts (oriented boxes only, no physics simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Raycasts take the enabled BoxColliders that FindObjectsOfType returns and slab-test the ray
    /// in each box's scaled local space.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            RaycastHit[] hits = RaycastAll(ray);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        /// <summary>Enabled BoxColliders on active scene objects that the ray enters, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (box.enabled && Intersect(box, ray, out float d))
                    hits.Add(new RaycastHit { point = ray.GetPoint(d), distance = d, collider = box });
            }
            // Hits are sorted nearest first, where Unity's RaycastAll gives them in no set order.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Slab test in the box's local space; a ray starting inside the box does not hit it, as in Unity.</summary>
        private static bool Intersect(BoxCollider box, Ray ray, out float distance)
        {
            distance = 0;
            Transform t = box.transform;
            Vector3 s = t.lossyScale;
            if (s.x == 0 || s.y == 0 || s.z == 0) return false;
            Quaternion inv = Quaternion.Inverse(t.rotation);
            Vector3 o = inv * (ray.origin - t.position), d = inv * ray.direction;
            float[] oa = { o.x / s.x - box.center.x, o.y / s.y - box.center.y, o.z / s.z - box.center.z };
            float[] da = { d.x / s.x, d.y / s.y, d.z / s.z };
            float[] half = { Math.Abs(box.size.x) / 2, Math.Abs(box.size.y) / 2, Math.Abs(box.size.z) / 2 };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (da[i] == 0)
                {
                    if (Math.Abs(oa[i]) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - oa[i]) / da[i], t2 = (half[i] - oa[i]) / da[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            distance = tmin;
            return tmin <= tmax && tmin >= 0;
        }
    }
}
