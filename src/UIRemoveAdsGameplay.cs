using UnityEngine;

/// <summary>
/// The remove ads popup shown on death
/// </summary>
public class UIRemoveAdsGameplay : MonoBehaviour
{
    /// <summary>
    /// Revive the player for a video and close the popup
    /// </summary>
    public void WatchVideo()
    {
        FPSPlayer player = FindObjectOfType<FPSPlayer>();
        player.hitPoints = player.maximumHitPoints;
        gameObject.SetActive(false);
    }
}
