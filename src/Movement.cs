using UnityEngine;

/// <summary>
/// The player's movement from the input
/// </summary>
public class Movement : MonoBehaviour
{
}
