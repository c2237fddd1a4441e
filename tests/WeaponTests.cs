/*
 * Checks weapon choice. A melee weapon is swapped for a gun that has ammo to spare, and a gun that
 * runs dry makes the AI cycle to the next weapon.
 */
using NUnit.Framework;
using UnityEngine;

public class WeaponTests : LevelTest
{
    [Test]
    public void AMeleeWeaponIsSwappedForAGunWithMoreThanTenBullets()
    {
        // The melee weapon in slot 1 is made current. Only the gun's own ammo decides whether it
        // gets swapped within three frames.
        Weapons.weapons[1].ammo = 1;
        Weapons.CurrentWeaponIndex = 1;

        Run(3);

        Assert.That(Weapons.activeWeapon.id, Is.EqualTo(WeaponID.MP5));
        Assert.That(Log, Does.Contain("<p>Changing weapon: Current 0, desired 0</p>"));
    }

    [Test]
    public void WithTheAmmoOutTheAICiclesToTheNextWeapon()
    {
        OnlyEnemyAt(new Vector3(0f, 0f, 20f));
        // The gun in slot 0 has nothing left at all. The AI has up to five seconds to cycle to the
        // Katana and log it.
        Weapons.weapons[0].ammo = 0;
        Weapons.weapons[0].bulletsLeft = 0;

        Assert.That(RunUntil(() => Weapons.activeWeapon.id == WeaponID.Katana, 50), Is.True);
        Assert.That(Log, Does.Contain("<p>Switching weapons</p>"));
        Assert.That(Log, Does.Contain("Cicling weapon: 0, Weapon: Katana"));
    }
}
