using UnityEngine;

/// <summary>
/// An ammo pickup
/// </summary>
public class AmmoPickupC17 : MonoBehaviour
{
}
