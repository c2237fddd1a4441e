using UnityEngine;

/// <summary>
/// A weapon pickup
/// </summary>
public class WeaponPickupC17 : MonoBehaviour
{
}
