// Stands in for the Unity engine (not here): the NavMesh as walkable rectangles on the ground (y = 0), each its own region, and the agent that walks it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public class NavMeshPath
    {
        internal Vector3 end;

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }

        public float distance { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Stand-in only: the walkable areas (x, z), set by the host; loading a scene clears them
        /// </summary>
        public static readonly List<Rect> areas = new List<Rect>();

        /// <summary>
        /// Invalid from no area, complete within the area of the source, else partial to the point of that area nearest the target
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            Rect? area = AreaAt(sourcePosition);
            path.status = area == null ? NavMeshPathStatus.PathInvalid : Contains(area.Value, targetPosition) ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
            path.end = area == null ? sourcePosition : Closest(area.Value, targetPosition);
            return area != null;
        }

        /// <summary>
        /// True when the straight line leaves the area of the source
        /// </summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            Rect? area = AreaAt(sourcePosition);
            hit = new NavMeshHit();
            return area == null || !Contains(area.Value, targetPosition);
        }

        /// <summary>
        /// The nearest border point of the area under the position, and its distance
        /// </summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit();
            Rect? area = AreaAt(sourcePosition);
            if (area == null)
            {
                return false;
            }
            Rect r = area.Value;
            Vector3 p = sourcePosition;
            Vector3[] edges = { new Vector3(r.x, 0f, p.z), new Vector3(r.x + r.width, 0f, p.z), new Vector3(p.x, 0f, r.y), new Vector3(p.x, 0f, r.y + r.height) };
            hit.position = edges.OrderBy(edge => Flat(edge - p)).First();
            hit.distance = Flat(hit.position - p);
            return true;
        }

        internal static Rect? AreaAt(Vector3 position) => areas.Where(area => Contains(area, position)).Cast<Rect?>().FirstOrDefault();

        internal static bool Contains(Rect area, Vector3 p) => p.x >= area.x && p.x <= area.x + area.width && p.z >= area.y && p.z <= area.y + area.height;

        internal static Vector3 Closest(Rect area, Vector3 p) => new Vector3(Math.Clamp(p.x, area.x, area.x + area.width), 0f, Math.Clamp(p.z, area.y, area.y + area.height));

        /// <summary>
        /// Length on the ground: heights are not looked at
        /// </summary>
        internal static float Flat(Vector3 v) => new Vector3(v.x, 0f, v.z).magnitude;
    }

    public class NavMeshAgent : Behaviour
    {
        private Vector3 destination;

        public float speed { get; set; } = 3.5f;

        public float angularSpeed { get; set; } = 120f;

        public float acceleration { get; set; } = 8f;

        public float stoppingDistance { get; set; }

        public bool isStopped { get; set; }

        public bool pathPending => false;

        public bool hasPath { get; private set; }

        public float remainingDistance { get; private set; }

        public bool isOnNavMesh => enabled && NavMesh.AreaAt(transform.position) != null;

        /// <summary>
        /// On enabling, the agent snaps onto the nearest area
        /// </summary>
        public override bool enabled
        {
            get => base.enabled;
            set
            {
                if (value && !base.enabled && NavMesh.areas.Count > 0)
                {
                    Vector3 p = transform.position;
                    transform.position = NavMesh.areas.Select(area => NavMesh.Closest(area, p)).OrderBy(point => NavMesh.Flat(point - p)).First();
                }
                base.enabled = value;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            NavMeshPath path = new NavMeshPath();
            if (!isOnNavMesh || !NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, path))
            {
                return false;
            }
            destination = path.end;
            hasPath = true;
            remainingDistance = NavMesh.Flat(destination - transform.position);
            return true;
        }

        /// <summary>
        /// One frame's walk along the path at speed, facing where it walks, up to the stopping distance
        /// </summary>
        internal void Walk(float deltaTime)
        {
            if (!enabled || !hasPath || isStopped)
            {
                return;
            }
            Vector3 way = destination - transform.position;
            way.y = 0f;
            remainingDistance = way.magnitude;
            if (remainingDistance > stoppingDistance)
            {
                float step = Math.Min(speed * deltaTime, remainingDistance - stoppingDistance);
                transform.position += way.normalized * step;
                transform.forward = way.normalized;
                remainingDistance -= step;
            }
        }
    }
}
