using UnityEngine;

/// <summary>
/// Snaps the aim onto enemies
/// </summary>
public class AimingSnap : MonoBehaviour
{
}
