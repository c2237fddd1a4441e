// Stands in for the Unity engine (not here): scenes by name; the host builds each one on sceneLoaded.
using System;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        private static Scene activeScene;
        internal static string pendingScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => activeScene;

        /// <summary>
        /// Loads the scene at the end of the frame (at once outside a frame)
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (PlayerLoop.inFrame)
            {
                pendingScene = sceneName;
            }
            else
            {
                Load(sceneName);
            }
        }

        /// <summary>
        /// Destroys what is not kept, clears the NavMesh and makes the new scene active
        /// </summary>
        internal static void Load(string sceneName)
        {
            foreach (GameObject obj in GameObject.all.Where(obj => obj.transform.parent == null && !obj.dontDestroyOnLoad).ToList())
            {
                obj.DestroyNow();
            }
            NavMesh.areas.Clear();
            activeScene = new Scene { name = sceneName };
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}
