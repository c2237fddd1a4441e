using UnityEngine;

/// <summary>
/// The player's touch input
/// </summary>
public class InputControl : MonoBehaviour
{
}
