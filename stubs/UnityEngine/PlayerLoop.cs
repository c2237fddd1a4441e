// Stands in for the Unity engine (not here): the frame loop, the one stand-in-only entry for the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static bool inFrame;
        internal static readonly List<Object> destroys = new List<Object>();

        /// <summary>
        /// Runs one frame in Unity's order: Start, Update, coroutines, agents, trigger messages, then the frame's destroys and scene load
        /// </summary>
        public static void Frame(float deltaTime)
        {
            inFrame = true;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && IsRunning(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (IsRunning(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                foreach (Coroutine routine in behaviour.coroutines.ToArray())
                {
                    if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy && !Step(routine))
                    {
                        behaviour.coroutines.Remove(routine);
                    }
                }
            }
            foreach (NavMeshAgent agent in Object.FindObjectsOfType<NavMeshAgent>())
            {
                agent.Walk(deltaTime);
            }
            Physics.SendTriggers();
            inFrame = false;
            foreach (Object obj in destroys)
            {
                obj.DestroyNow();
            }
            destroys.Clear();
            string sceneName = SceneManager.pendingScene;
            SceneManager.pendingScene = null;
            if (sceneName != null)
            {
                SceneManager.Load(sceneName);
            }
        }

        private static bool IsRunning(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        /// <summary>
        /// Calls a message by name, private ones too; an exception is written to Player.log and the frame goes on
        /// </summary>
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void SendAll(GameObject target, string message, Collider other)
        {
            foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!target.destroyed)
                {
                    Send(behaviour, message, other);
                }
            }
        }

        /// <summary>
        /// Runs a coroutine on; an exception ends it and is written to Player.log
        /// </summary>
        internal static bool Step(Coroutine routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }
    }
}
