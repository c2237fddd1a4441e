// Stands in for the Unity engine (not here): Component, Behaviour, MonoBehaviour and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public bool CompareTag(string tag) => gameObject.tag == tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal override void DestroyNow()
        {
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public virtual bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the named method to its first yield now, and on from there each frame
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Coroutine routine = new Coroutine((IEnumerator)method.Invoke(this, null));
            if (PlayerLoop.Step(routine))
            {
                coroutines.Add(routine);
            }
            return routine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            coroutines.Remove(routine);
        }
    }

    public sealed class Coroutine
    {
        private readonly IEnumerator routine;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        /// <summary>
        /// Goes on to the next yield unless the last one still waits; false once the routine has ended
        /// </summary>
        internal bool MoveNext() => routine.Current is CustomYieldInstruction wait && wait.keepWaiting || routine.MoveNext();
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSeconds : CustomYieldInstruction
    {
        private readonly float end;

        public WaitForSeconds(float seconds)
        {
            end = Time.time + seconds;
        }

        public override bool keepWaiting => Time.time < end;
    }
}
