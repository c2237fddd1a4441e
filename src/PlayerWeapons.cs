using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weapons that the player carries and the one in hand
/// </summary>
public class PlayerWeapons : MonoBehaviour
{
    public List<Weapon> weapons = new List<Weapon>();
    public int CurrentWeaponIndex;

    public Weapon activeWeapon => weapons[CurrentWeaponIndex];

    /// <summary>
    /// Take the next weapon, round to the first after the last
    /// </summary>
    public void SwitchToNext()
    {
        CurrentWeaponIndex = (CurrentWeaponIndex + 1) % weapons.Count;
    }
}
