// Stands in for the Unity engine (not here): Application, Time, Screen, Debug (to Player.log), Gizmos and the inspector attributes.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string productName { get; set; }

        public static string identifier { get; set; }

        public static string version { get; set; }

        /// <summary>
        /// Set by the host to a folder it makes
        /// </summary>
        public static string persistentDataPath { get; set; } = Environment.CurrentDirectory;

        public static event Action quitting;

        /// <summary>
        /// Raises quitting; the host stops on it
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Screen
    {
        public static int width => 1440;

        public static int height => 900;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "Player.log"), message + "\n");
        }

        public static void LogWarning(object message) => Log(message);

        public static void LogError(object message) => Log(message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => Log(string.Format(format, args));

        /// <summary>
        /// Draws nothing: no renderer stands in
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        /// <summary>
        /// Draws nothing: no renderer stands in
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing: no editor stands in
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    public class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
