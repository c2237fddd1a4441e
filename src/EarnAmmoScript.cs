using UnityEngine;

/// <summary>
/// The earn ammo popup
/// </summary>
public class EarnAmmoScript : MonoBehaviour
{
    public int rewardAmmo = 30;

    /// <summary>
    /// Give the reward to the weapon in hand and close the popup
    /// </summary>
    public void RewardAmmo()
    {
        FindObjectOfType<PlayerWeapons>().activeWeapon.ammo += rewardAmmo;
        gameObject.SetActive(false);
    }
}
