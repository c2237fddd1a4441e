// Stands in for the Unity engine (not here): Transform, with world position and a forward direction under the world's up.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 worldPosition;
        private Vector3 worldForward = new Vector3(0f, 0f, 1f);

        /// <summary>
        /// World position; the children move with it
        /// </summary>
        public Vector3 position
        {
            get => worldPosition;
            set
            {
                Vector3 shift = value - worldPosition;
                worldPosition = value;
                foreach (Transform child in children)
                {
                    child.position += shift;
                }
            }
        }

        /// <summary>
        /// World forward direction; the children turn with it around this position
        /// </summary>
        public Vector3 forward
        {
            get => worldForward;
            set
            {
                List<(Vector3 offset, Vector3 forward)> locals = children.Select(child => (ToLocal(child.worldPosition - worldPosition), ToLocal(child.worldForward))).ToList();
                worldForward = value.normalized;
                for (int i = 0; i < children.Count; i++)
                {
                    children[i].position = worldPosition + ToWorld(locals[i].offset);
                    children[i].forward = ToWorld(locals[i].forward);
                }
            }
        }

        public Vector3 right => new Vector3(worldForward.z, 0f, -worldForward.x).normalized;

        /// <summary>
        /// Setting it keeps the world position
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Moves along its own axes
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position += ToWorld(translation);
        }

        public void LookAt(Transform target)
        {
            forward = target.position - position;
        }

        private Vector3 up => Vector3.Cross(worldForward, right);

        private Vector3 ToWorld(Vector3 local) => right * local.x + up * local.y + worldForward * local.z;

        private Vector3 ToLocal(Vector3 world) => new Vector3(Vector3.Dot(world, right), Vector3.Dot(world, up), Vector3.Dot(world, worldForward));
    }
}
