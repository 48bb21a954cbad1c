// Stand-in for Unity's Physics, Collider, RaycastHit and LayerMask: rays are tested against the enabled colliders of active objects in the scene.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get { return m_Collider; } }
    }

    /// The prefabs that give colliders their shapes are not written: a collider is a unit box
    /// around its transform (scaled and turned with it).
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// Slab test in the collider's local space, the hit brought back to world space.
        internal bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            var toLocal = transform.worldToLocalMatrix;
            var o = toLocal.MultiplyPoint3x4(ray.origin);
            var d = toLocal.MultiplyVector(ray.direction);
            if (d.sqrMagnitude == 0f) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < -0.5f || o[i] > 0.5f) return false;
                    continue;
                }
                float t1 = (-0.5f - o[i]) / d[i], t2 = (0.5f - o[i]) / d[i];
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                tmin = Mathf.Max(tmin, t1);
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0f) return false;
            var point = transform.TransformPoint(o + d * Mathf.Max(tmin, 0f));
            float distance = Vector3.Distance(ray.origin, point);
            if (distance > maxDistance) return false;
            hit = new RaycastHit { m_Collider = this, point = point, distance = distance };
            return true;
        }
    }

    public static class Physics
    {
        /// The nearest hit among the colliders on the layers of the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in Player.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.m_components.OfType<Collider>())
                {
                    RaycastHit h;
                    if (c.enabled && c.Intersect(ray, maxDistance, out h)) hits.Add(h);
                }
            }
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Count > 0;
        }
    }

    public static class LayerMask
    {
        static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        /// Built-in layers keep Unity's numbers; the project's own layers (set in its project settings, not here) get 8, 9, ... in the order they are first named.
        public static int NameToLayer(string layerName)
        {
            int i = s_names.IndexOf(layerName);
            if (i >= 0) return i;
            if (s_names.Count >= 32) return -1;
            s_names.Add(layerName);
            return s_names.Count - 1;
        }
    }
}
