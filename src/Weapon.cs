using UnityEngine;

/// <summary>
/// A weapon of the player: ammo in reserve, bullets in the magazine, and whether the AI fires it
/// </summary>
public class Weapon : MonoBehaviour
{
    public WeaponID id;
    public int ammo;
    public int bulletsLeft;
    public bool aiFire;
}
