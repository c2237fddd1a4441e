// Stands in for the Unity engine (not here): rigidbodies and box colliders with no simulation, ray casts and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 16,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints { get; set; }

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
    }

    /// <summary>
    /// A world box around its transform's position
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal Vector3 min => transform.position - size * 0.5f;

        internal Vector3 max => transform.position + size * 0.5f;
    }

    public class Renderer : Component
    {
        public Material material { get; } = new Material();
    }

    public class Material : Object
    {
        public Color color { get; set; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }

        public float distance { get; internal set; }
    }

    public static class Physics
    {
        private static HashSet<(BoxCollider, BoxCollider)> overlapping = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// The nearest box along the ray, but those on layer 2 (Ignore Raycast) and one that holds the origin
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { distance = Mathf.Infinity };
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f)
            {
                return false;
            }
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Vector3 min = box.min, max = box.max;
                float near = 0f, far = Mathf.Infinity;
                bool holdsOrigin = Slab(origin.x, 0f, min.x, max.x, ref near, ref far) && Slab(origin.y, 0f, min.y, max.y, ref near, ref far) && Slab(origin.z, 0f, min.z, max.z, ref near, ref far);
                if (box.gameObject.layer == 2 || holdsOrigin)
                {
                    continue;
                }
                if (Slab(origin.x, dir.x, min.x, max.x, ref near, ref far) && Slab(origin.y, dir.y, min.y, max.y, ref near, ref far) && Slab(origin.z, dir.z, min.z, max.z, ref near, ref far) && near < hitInfo.distance)
                {
                    hitInfo.transform = box.transform;
                    hitInfo.distance = near;
                }
            }
            return hitInfo.transform;
        }

        /// <summary>
        /// Narrows the ray's [near, far] to one axis of a box; false when the ray misses it
        /// </summary>
        private static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (direction == 0f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }

        /// <summary>
        /// Sends OnTriggerEnter / OnTriggerExit to both objects when a trigger box starts or stops overlapping another box
        /// </summary>
        internal static void SendTriggers()
        {
            BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>();
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && Overlap(boxes[i], boxes[j]))
                    {
                        now.Add((boxes[i], boxes[j]));
                    }
                }
            }
            foreach ((BoxCollider a, BoxCollider b) in now.Except(overlapping))
            {
                PlayerLoop.SendAll(a.gameObject, "OnTriggerEnter", b);
                PlayerLoop.SendAll(b.gameObject, "OnTriggerEnter", a);
            }
            foreach ((BoxCollider a, BoxCollider b) in overlapping.Except(now))
            {
                PlayerLoop.SendAll(a.gameObject, "OnTriggerExit", b);
                PlayerLoop.SendAll(b.gameObject, "OnTriggerExit", a);
            }
            overlapping = now;
        }

        /// <summary>
        /// Strictly: boxes that only touch do not overlap
        /// </summary>
        private static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y && aMin.z < bMax.z && bMin.z < aMax.z;
        }
    }
}
