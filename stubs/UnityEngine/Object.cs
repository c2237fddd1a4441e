// Stands in for the Unity engine (not here): Object with Unity's null rule, Destroy and the lookups by type.
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object obj) => !IsNull(obj);

        public static bool operator ==(Object a, Object b) => IsNull(a) && IsNull(b) || ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => this == other as Object;

        public override int GetHashCode() => base.GetHashCode();

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj.destroyed;

        /// <summary>
        /// Destroys a GameObject with its children, or one component, at the end of the frame (at once outside a frame)
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (PlayerLoop.inFrame)
            {
                PlayerLoop.destroys.Add(obj);
            }
            else
            {
                obj.DestroyNow();
            }
        }

        /// <summary>
        /// Keeps the GameObject when another scene is loaded
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindAll<T>(false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindAll<T>(false);

        /// <summary>
        /// The components of type T, of active GameObjects only or of all of them
        /// </summary>
        internal static T[] FindAll<T>(bool includeInactive) where T : Object
        {
            return GameObject.all.Where(obj => includeInactive || obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<T>()).ToArray();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindAll<T>(true);
    }
}
