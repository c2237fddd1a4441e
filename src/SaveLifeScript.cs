using UnityEngine;

/// <summary>
/// The save me popup
/// </summary>
public class SaveLifeScript : MonoBehaviour
{
    /// <summary>
    /// Revive the player and close the popup
    /// </summary>
    public void SaveLife()
    {
        FPSPlayer player = FindObjectOfType<FPSPlayer>();
        player.hitPoints = player.maximumHitPoints;
        gameObject.SetActive(false);
    }
}
