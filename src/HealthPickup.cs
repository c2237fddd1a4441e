using UnityEngine;

/// <summary>
/// A health pickup
/// </summary>
public class HealthPickup : MonoBehaviour
{
}
