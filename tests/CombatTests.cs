/*
 * Drives the AI through its combat states and checks each by the state it reports, where the
 * player stands and faces, whether the active weapon fires, and the log lines it writes. Each test
 * starts from the level that LevelTest loads. The tests move or strip enemies and pickups, then
 * step simulated time. Unreachable targets are built with an area or an enemy placed off the
 * NavMesh.
 */
using NUnit.Framework;
using UnityEngine;
using UnityEngine.AI;

public class CombatTests : LevelTest
{
    [Test]
    public void AnEnemyInsideTheListenRadiusAndOutsideTheAttackRadiusIsChased()
    {
        // Ten frames of 0.1 s give one simulated second. By then the AI must be chasing, must have
        // moved past z 2, and must not yet be firing.
        Run(10);

        Assert.That(AI.aiState, Is.EqualTo(AIPlayer.AIState.Chase));
        Assert.That(Player.position.z, Is.GreaterThan(2f));
        Assert.That(Weapons.activeWeapon.aiFire, Is.False);
    }

    [Test]
    public void InTheAttackRadiusTheAIFacesTheEnemyAndFiresTheGunWhenTheRayHitsIt()
    {
        Run(60);

        Vector3 toEnemy = (AI.target.position - Player.position).normalized;
        Assert.That(AI.aiState, Is.EqualTo(AIPlayer.AIState.Attack));
        // A dot product above 0.99 between two unit vectors means the player faces within about 8
        // degrees of the enemy.
        Assert.That(Vector3.Dot(Player.forward, toEnemy), Is.GreaterThan(0.99f));
        Assert.That(Weapons.activeWeapon.aiFire, Is.True);
        Assert.That(Log, Does.Contain("<p>Firing the weapon</p>"));
    }

    [Test]
    public void AMeleeWeaponHitsOnlyWithinItsStopDistance()
    {
        // Ten bullets is not more than ten, so the gun in slot 0 does not pull the AI off the
        // melee weapon made current in slot 1.
        Weapons.weapons[0].bulletsLeft = 10;
        Weapons.weapons[1].ammo = 1;
        Weapons.CurrentWeaponIndex = 1;
        GameObject enemy = OnlyEnemyAt(new Vector3(0f, 0f, 40f));

        Assert.That(RunUntil(() => AI.aiState == AIPlayer.AIState.Attack), Is.True);
        // The AI is already attacking more than 10 units away, but a melee weapon must hold its
        // fire until it closes in.
        Assert.That(Distance(Player.position, enemy.transform.position), Is.GreaterThan(10f));
        Assert.That(Weapons.activeWeapon.aiFire, Is.False);

        // The 1.01 bound leaves a little slack over the stop distance. One more frame is run so
        // the firing decision can follow the arrival.
        Assert.That(RunUntil(() => Distance(Player.position, enemy.transform.position) < 1.01f), Is.True);
        Run(1);
        Assert.That(Weapons.activeWeapon.id, Is.EqualTo(WeaponID.Katana));
        Assert.That(Weapons.activeWeapon.aiFire, Is.True);
    }

    [Test]
    public void AnEnemyThatCannotBeReachedMakesTheAIRetreatBesideItselfThenGoIdle()
    {
        UnreachableEnemyAt(450f);

        // RunUntil allows up to 600 frames, so the AI has 60 simulated seconds to give up on the
        // enemy 450 units away.
        Assert.That(RunUntil(() => AI.aiState == AIPlayer.AIState.Retreat), Is.True);
        Vector3 start = Player.position;
        float startTime = Time.time;
        Assert.That(Log, Does.Contain("<p>Raycast target: No reachable</p>"));

        Assert.That(RunUntil(() => AI.aiState != AIPlayer.AIState.Retreat), Is.True);
        Assert.That(AI.aiState, Is.EqualTo(AIPlayer.AIState.Idle));
        // The retreat point lies beside the AI, so it moves only 1 to 7.5 units. The retreat takes
        // about 4 s, with a tolerance of roughly one and a half frames.
        Assert.That(Distance(Player.position, start), Is.InRange(1f, 7.5f));
        Assert.That(Time.time - startTime, Is.EqualTo(4f).Within(0.15f));
    }

    [Test]
    public void WithinTheSafeDistanceTheAIKeepsAttackingAnUnreachableEnemy()
    {
        UnreachableEnemyAt(300f);

        // With the enemy 300 units away, 200 frames (20 s) must pass without any retreat.
        Assert.That(RunUntil(() => AI.aiState == AIPlayer.AIState.Retreat, 200), Is.False);
        Assert.That(AI.aiState, Is.EqualTo(AIPlayer.AIState.Attack));
    }

    [Test]
    public void WithAPartialPathAtAnAreasEdgeTheAIJumpsForward()
    {
        // The added area starts at x and z 50.5. The test passes only once the player is inside
        // it.
        NavMesh.areas.Add(new Rect(50.5f, 50.5f, 50f, 50f));
        OnlyEnemyAt(new Vector3(60f, 0f, 60f));

        Assert.That(RunUntil(() => Player.position.x > 50.5f && Player.position.z > 50.5f), Is.True);
        Assert.That(Log, Does.Contain("<p>AI is on Off Mesh Link... Jumping Forward</p>"));
    }

    /// <summary>
    /// The only enemy, off the NavMesh, its body under the AI's ray; no pickups
    /// </summary>
    private static void UnreachableEnemyAt(float z)
    {
        // With every pickup gone, the enemy is the only goal the AI has left.
        foreach (string pickup in new[] { "HealthPickup", "AmmoPickupC17", "WeaponPickupC17", "CubePickup" })
        {
            Object.Destroy(GameObject.Find(pickup));
        }
        // The enemy's BoxCollider is shrunk to a unit cube.
        OnlyEnemyAt(new Vector3(0f, 0f, z)).GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
    }
}
