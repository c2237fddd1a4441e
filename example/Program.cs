using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs the game's frames, as Unity does, and shows the AI player each second
/// </summary>
public static class Program
{
    /// <summary>
    /// One optional argument: the game seconds to run (60 by default); the session limit ends it past 1200
    /// </summary>
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 60f;
        string folder = Path.Combine(Environment.CurrentDirectory, "PlayerAILogs");
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }

        bool quit = false;
        Application.quitting += () => quit = true;
        Game.Start(folder);

        for (int frame = 1; frame <= seconds * 10f && !quit; frame++)
        {
            PlayerLoop.Frame(0.1f);
            if (frame % 10 == 0)
            {
                AIPlayer ai = UnityEngine.Object.FindObjectOfType<AIPlayer>();
                Weapon weapon = UnityEngine.Object.FindObjectOfType<PlayerWeapons>().activeWeapon;
                Console.WriteLine("{0,5:F0}s {1}: {2,-14} at {3}, target: {4}, {5} fires: {6}", Time.time, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, ai.aiState, ai.transform.position, ai.target ? ai.target.name + " " + ai.target.position : "none", weapon.id, weapon.aiFire);
            }
        }
        Console.WriteLine(quit ? "Session ended by the AI player" : "Stopped after {0} s", seconds);
        Console.WriteLine("Logs: " + folder);
    }
}
