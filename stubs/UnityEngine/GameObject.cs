// Stands in for the Unity engine (not here): GameObject, its components and the search by name.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get; private set; } = true;

        public Transform transform { get; }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag in this stub; Unity also runs Awake and OnEnable of scripts that
        /// become active, and OnDisable when they go inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Adds a component; a MonoBehaviour gets its Awake at once when the object is active
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                PlayerLoop.Send(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => all.FirstOrDefault(obj => obj.name == name && obj.activeInHierarchy);

        /// <summary>
        /// A new object with a Renderer; nothing draws it
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject primitive = new GameObject(type.ToString());
            // Only a Renderer in this stub; Unity's primitive also gets a mesh and a collider, a
            // SphereCollider for a sphere.
            primitive.AddComponent<Renderer>();
            return primitive;
        }

        internal override void DestroyNow()
        {
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            transform.parent = null;
            all.Remove(this);
            destroyed = true;
        }
    }
}
