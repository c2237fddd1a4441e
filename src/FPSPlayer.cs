using UnityEngine;

/// <summary>
/// The player's health
/// </summary>
public class FPSPlayer : MonoBehaviour
{
    public float hitPoints = 100f;
    public float maximumHitPoints = 100f;
}
