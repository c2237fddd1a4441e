/*
 * Gives every test a fresh level and the helpers to step it and inspect it. SetUp clears every
 * root object, seeds the random generator, hooks the quit event and starts the game in a new
 * temporary folder. TearDown undoes the hook and deletes that folder. The AI, weapon and enemy
 * properties look their objects up again on each access, so they follow scene loads and destroyed
 * objects. Frames always advance 0.1 s.
 */
using System;
using System.IO;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Each test plays a fresh level1, as the host builds it, in its own temporary folder
/// </summary>
public abstract class LevelTest
{
    protected string folder;
    protected bool quit;

    [SetUp]
    public void LoadLevel()
    {
        // FindObjectsOfTypeAll also returns inactive objects. Only the roots are destroyed, so
        // leftovers from a previous test cannot show up in this one.
        foreach (Transform root in Resources.FindObjectsOfTypeAll<Transform>())
        {
            if (root.parent == null)
            {
                Object.Destroy(root.gameObject);
            }
        }
        folder = Path.Combine(Path.GetTempPath(), "aiplayer-test-" + Guid.NewGuid().ToString("N"));
        // A fixed seed makes each run take the same random choices.
        UnityEngine.Random.InitState(1);
        quit = false;
        // The handler is removed in TearDown, so a finished test cannot set the quit flag of a
        // later one.
        Application.quitting += OnQuit;
        Game.Start(folder);
    }

    [TearDown]
    public void RemoveFolder()
    {
        Application.quitting -= OnQuit;
        // The delete is recursive, so the logs and the screenshot go with the folder.
        Directory.Delete(folder, true);
    }

    private void OnQuit()
    {
        quit = true;
    }

    protected static AIPlayer AI => Object.FindObjectOfType<AIPlayer>();

    protected static PlayerWeapons Weapons => Object.FindObjectOfType<PlayerWeapons>();

    protected static Transform Player => AI.transform;

    /// <summary>
    /// The whole text log is read again on each access.
    /// </summary>
    protected string Log => File.ReadAllText(Path.Combine(folder, "playerAILog.txt"));

    protected static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.Frame(0.1f);
        }
    }

    /// <summary>
    /// Runs frames until the condition holds; false when it never did
    /// </summary>
    protected static bool RunUntil(Func<bool> condition, int maxFrames = 600)
    {
        // The condition is checked before each frame, so a condition already true costs no frames.
        // The last call decides the result after the budget runs out.
        for (int i = 0; i < maxFrames && !condition(); i++)
        {
            PlayerLoop.Frame(0.1f);
        }
        return condition();
    }

    /// <summary>
    /// An inspector field of the AI player
    /// </summary>
    protected static T Field<T>(string name) => (T)Info(name).GetValue(AI);

    protected static void SetField(string name, object value) => Info(name).SetValue(AI, value);

    /// <summary>
    /// A missing field name makes GetField return null, and the next GetValue or SetValue call then
    /// throws.
    /// </summary>
    private static FieldInfo Info(string name) => typeof(AIPlayer).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    protected static GameObject[] Enemies => Array.ConvertAll(Object.FindObjectsOfType<Enemy>(), enemy => enemy.gameObject);

    /// <summary>
    /// Leaves one enemy, at the position
    /// </summary>
    protected static GameObject OnlyEnemyAt(Vector3 position)
    {
        // The level needs at least two enemies, or the index throws. The second one is destroyed
        // and the list is queried again before the first is taken.
        Object.Destroy(Enemies[1]);
        GameObject enemy = Enemies[0];
        enemy.transform.position = position;
        return enemy;
    }

    protected static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
}
