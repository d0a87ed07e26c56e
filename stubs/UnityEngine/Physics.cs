// Stand-in for Unity's physics (colliders, raycasts, trigger messages); not the real engine.
// Colliders are axis-aligned boxes; there is no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => new Bounds(transform.position + transform.rotation * center, size);
    }

    public class Rigidbody : Component { }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        private static List<Collider> Colliders() =>
            Host.objects.Where(g => g.Live).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Hits(origin, direction, maxDistance, layerMask).Any();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) =>
            Hits(origin, direction, maxDistance, ~0).ToArray();

        // A collider that holds the origin is not hit, as in Unity.
        private static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders())
            {
                Bounds b = c.bounds;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || b.Contains(origin)) continue;
                if (b.IntersectRay(origin, dir, out float d) && d <= maxDistance)
                    yield return new RaycastHit { collider = c, distance = d };
            }
        }

        /// <summary>OnTriggerEnter/Exit for pairs of overlapping enabled colliders where one is a trigger.</summary>
        internal static void Step()
        {
            List<Collider> all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && all[i].bounds.Intersects(all[j].bounds))
                        now.Add((all[i], all[j]));
            foreach ((Collider a, Collider b) in now.Where(p => !overlaps.Contains(p)).ToList()) Message("OnTriggerEnter", a, b);
            // A pair that ends because a collider was disabled or destroyed gets no exit, as in Unity.
            foreach ((Collider a, Collider b) in overlaps.Where(p => !now.Contains(p)).ToList())
                if (all.Contains(a) && all.Contains(b)) Message("OnTriggerExit", a, b);
            overlaps.Clear();
            overlaps.UnionWith(now);
        }

        // Trigger messages reach disabled scripts too, as in Unity.
        private static void Message(string message, Collider a, Collider b)
        {
            foreach (Component c in a.gameObject.components.ToArray()) if (c.awoken) Host.Send(c, message, b);
            foreach (Component c in b.gameObject.components.ToArray()) if (c.awoken) Host.Send(c, message, a);
        }
    }
}
