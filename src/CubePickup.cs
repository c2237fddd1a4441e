using UnityEngine;

/// <summary>
/// A cube dropped to pick up
/// </summary>
public class CubePickup : MonoBehaviour
{
}
