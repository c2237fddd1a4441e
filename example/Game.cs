/*
 * Sets the application up, then hooks BuildLevel to scene loading and loads level1, so BuildLevel
 * runs after each scene load. An object made before the first load is kept across loads.
 * BuildLevel adds fresh objects each time: the player, cameras, weapons, numbered UI objects with
 * some popups hidden, enemies and pickups.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part, as Unity does it when it loads this game: the application's settings and the levels, built from code
/// </summary>
public static class Game
{
    /// <summary>
    /// Set the application up in the folder, create the persistent AI object and load level1
    /// </summary>
    public static void Start(string folder)
    {
        // Must come before the template copy, whose destination lies in this folder; a folder that
        // already exists is kept.
        Directory.CreateDirectory(folder);
        Application.productName = "FPS Shooter";
        Application.identifier = "com.fpsshooter.game";
        Application.version = "1.0";
        Application.persistentDataPath = folder;
        AIPlayer.outputPath = folder + "/";
        // As a tester puts the template on the device
        File.Copy(Path.Combine(AppContext.BaseDirectory, "playerAILogTemplate.html"), Path.Combine(folder, "playerAILogTemplate.html"), true);

        // Its Awake runs inside AddComponent and marks the object to be kept, so it outlives every
        // later scene load.
        new GameObject("PlayerAIPersistent").AddComponent<AIPlayerPersistent>();
        // Removing first leaves a single subscription if Start runs again; removing a handler that
        // is not subscribed does nothing.
        SceneManager.sceneLoaded -= BuildLevel;
        SceneManager.sceneLoaded += BuildLevel;
        SceneManager.LoadScene("level1");
    }

    /// <summary>
    /// Build a level: what the AI player looks up by name, type and child index, a NavMesh area, enemies and pickups
    /// </summary>
    public static void BuildLevel(Scene scene, LoadSceneMode mode)
    {
        // Spans x and z from -50 to 50, which holds every enemy and pickup position placed below.
        NavMesh.areas.Add(new Rect(-50f, -50f, 100f, 100f));

        GameObject player = new GameObject("Player");
        player.AddComponent<FPSPlayer>();
        player.AddComponent<InputControl>();
        player.AddComponent<Movement>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<NavMeshAgent>();
        player.AddComponent<AIPlayer>();

        new GameObject("FPS Camera").AddComponent<SmoothMouseLook>();
        new GameObject("SnapAimingObject").AddComponent<AimingSnap>();
        new GameObject("Main Camera").AddComponent<Camera>();

        PlayerWeapons playerWeapons = new GameObject("FPS Weapons").AddComponent<PlayerWeapons>();
        // MP5 lands at index 0, so it is the active weapon while CurrentWeaponIndex keeps its
        // default 0; SwitchToNext then goes 0, 1, 0.
        playerWeapons.weapons.Add(AddWeapon(playerWeapons, WeaponID.MP5, 90, 30));
        playerWeapons.weapons.Add(AddWeapon(playerWeapons, WeaponID.Katana, 0, 0));

        GameObject ui = new GameObject("UI");
        ui.AddComponent<UIManager>();
        GameObject[] uiChildren = AddChildren(ui, 8);
        GameObject[] popups = AddChildren(uiChildren[0], 13);
        popups[9].AddComponent<EarnAmmoScript>();
        popups[10].AddComponent<SaveLifeScript>();
        popups[12].AddComponent<UIRemoveAdsGameplay>();
        uiChildren[7].AddComponent<RateUsManager>();
        // Hidden only after the scripts are added, so any Awake they have ran while their objects
        // were still active.
        foreach (GameObject popup in new[] { popups[9], popups[10], popups[12], uiChildren[3], uiChildren[7] })
        {
            popup.SetActive(false);
        }

        GameObject resultScreen = new GameObject("UI (Result Screen)");
        GameObject screen = AddChildren(resultScreen, 1)[0];
        screen.AddComponent<ResultScreenController>();
        // Makes screen children 0 to 11, then three children under child 11; the third, "UI
        // (Result Screen) 0 11 2", is renamed "Continue".
        AddChildren(AddChildren(screen, 12)[11], 3)[2].name = "Continue";
        resultScreen.SetActive(false);

        AddEnemy(new Vector3(0f, 0f, 40f));
        AddEnemy(new Vector3(30f, 0f, -40f));
        AddPickup<HealthPickup>(new Vector3(6f, 0f, -6f));
        AddPickup<AmmoPickupC17>(new Vector3(-6f, 0f, -6f));
        AddPickup<WeaponPickupC17>(new Vector3(-6f, 0f, 6f));
        AddPickup<CubePickup>(new Vector3(1f, 0f, -1f));
    }

    /// <summary>
    /// An Enemy-tagged enemy with a body that reaches above the AI's ray
    /// </summary>
    public static GameObject AddEnemy(Vector3 position)
    {
        GameObject enemy = new GameObject("Enemy");
        enemy.tag = "Enemy";
        enemy.transform.position = position;
        enemy.AddComponent<Enemy>();
        // The box is centred on the position: at y 0 it spans y from -1.5 to 1.5.
        enemy.AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 1f);
        return enemy;
    }

    /// <summary>
    /// Named after the id, for example "MP5"; the caller, not this method, adds the weapon to the
    /// weapons list.
    /// </summary>
    private static Weapon AddWeapon(PlayerWeapons playerWeapons, WeaponID id, int ammo, int bulletsLeft)
    {
        GameObject weaponObject = new GameObject(id.ToString());
        weaponObject.transform.parent = playerWeapons.transform;
        Weapon weapon = weaponObject.AddComponent<Weapon>();
        weapon.id = id;
        weapon.ammo = ammo;
        weapon.bulletsLeft = bulletsLeft;
        return weapon;
    }

    private static void AddPickup<T>(Vector3 position) where T : MonoBehaviour, new()
    {
        GameObject pickup = new GameObject(typeof(T).Name);
        pickup.transform.position = position;
        pickup.AddComponent<T>();
    }

    private static GameObject[] AddChildren(GameObject parent, int count)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            // Each child is named the parent's name plus its index, for example "UI 3"; a count of
            // 0 gives an empty array.
            GameObject child = new GameObject(parent.name + " " + i);
            child.transform.parent = parent.transform;
            return child;
        }).ToArray();
    }
}
