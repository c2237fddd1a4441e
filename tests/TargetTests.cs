/*
 * Checks how the AI picks targets. It picks the nearest enemy, skips unreachable pickups, and when
 * enemies are past the safe distance goes to pickups in a fixed order. When health runs low it
 * looks for health.
 */
using NUnit.Framework;
using UnityEngine;

public class TargetTests : LevelTest
{
    [Test]
    public void NearestEnemyIsTheTargetAndUnreachablePickupsAreSkipped()
    {
        // The health pickup is moved off to x 80 and the ammo pickup is lifted 100 units up, so
        // only those two should be logged as unreachable.
        Object.FindObjectOfType<HealthPickup>().transform.position = new Vector3(80f, 0f, 0f);
        Object.FindObjectOfType<AmmoPickupC17>().transform.position = new Vector3(-6f, 100f, -6f);

        Run(3);

        // The enemy at z 40 is the nearest one.
        Assert.That(AI.target.position.z, Is.EqualTo(40f));
        Assert.That(Log, Does.Contain("<p>Health Pickup HealthPickup is not reachable</p>"));
        Assert.That(Log, Does.Contain("<p>Ammo Pickup AmmoPickupC17 is not reachable</p>"));
        Assert.That(Log, Does.Not.Contain("Weapon Pickup WeaponPickupC17 is not reachable"));
    }

    [Test]
    public void WithTheOnlyEnemyBeyondTheSafeDistanceTheAIStopsOnTheClosestHealthPickup()
    {
        OnlyEnemyAt(new Vector3(0f, 0f, 450f));
        Vector3 health = Object.FindObjectOfType<HealthPickup>().transform.position;

        // Fifty frames give five seconds to reach the pickup, within 0.1 units.
        Run(50);

        Assert.That(AI.aiState, Is.EqualTo(AIPlayer.AIState.PickupHealthMode));
        Assert.That(Distance(Player.position, health), Is.LessThan(0.1f));
        Assert.That(Log, Does.Contain("<p>Going to the Health pickup</p>"));
    }

    [Test]
    public void ATargetThatMovesBeyondTheSafeDistanceLeavesTheAIFreeToPickUp()
    {
        GameObject enemy = OnlyEnemyAt(new Vector3(0f, 0f, 20f));
        Run(1);
        // The move happens after the first frame, so the AI has already taken this enemy as its
        // target before it leaves the safe distance.
        enemy.transform.position = new Vector3(0f, 0f, 450f);
        Vector3 health = Object.FindObjectOfType<HealthPickup>().transform.position;

        Run(50);

        Assert.That(Distance(Player.position, health), Is.LessThan(0.1f));
    }

    [Test]
    public void AfterTheTargetGoesMissingACubeBeyondItsPickupDistanceIsLeft()
    {
        Enemies[1].transform.position = new Vector3(0f, 0f, 450f);
        Run(10);
        // The second enemy is far away. Destroying the current target after one second leaves no
        // near enemy.
        Object.Destroy(AI.target.gameObject);

        Run(50);

        Assert.That(Log, Does.Not.Contain("Pickup closest cube"));
    }

    /// <summary>
    /// Each case removes every pickup that ranks above the expected one, so the AI must go to the
    /// next one in the order.
    /// </summary>
    [TestCase("HealthPickup", "CubePickup", "Pickup closest cube")]
    [TestCase("HealthPickup CubePickup", "WeaponPickupC17", "Pickup closest weapon")]
    [TestCase("HealthPickup CubePickup WeaponPickupC17", "AmmoPickupC17", "Pickup closest ammo")]
    public void PickupsComeInTheOrderHealthCubeWeaponAmmo(string taken, string next, string entry)
    {
        OnlyEnemyAt(new Vector3(0f, 0f, 450f));
        foreach (string name in taken.Split(' '))
        {
            Object.Destroy(GameObject.Find(name));
        }
        Vector3 pickup = GameObject.Find(next).transform.position;

        Run(50);

        Assert.That(Distance(Player.position, pickup), Is.LessThan(0.1f));
        Assert.That(Log, Does.Contain(entry));
    }

    [TestCase(20f)]
    [TestCase(40f)]
    public void WithHealthBelowMinimumNearAnEnemyTheAIFindsTheHealthPickup(float enemyDistance)
    {
        OnlyEnemyAt(new Vector3(0f, 0f, enemyDistance));
        Run(1);
        // Health is set to zero only after one frame, once the AI has already set up against the
        // enemy at 20 or 40.
        Object.FindObjectOfType<FPSPlayer>().hitPoints = 0f;
        Vector3 health = Object.FindObjectOfType<HealthPickup>().transform.position;

        Run(10);

        Assert.That(AI.aiState, Is.EqualTo(AIPlayer.AIState.FindItems));
        Assert.That(Log, Does.Contain("Finding Health pickup"));
        // The player must end at least one unit closer to the health pickup than the origin is.
        Assert.That(Distance(Player.position, health), Is.LessThan(Distance(Vector3.zero, health) - 1f));
    }
}
