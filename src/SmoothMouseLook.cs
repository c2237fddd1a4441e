using UnityEngine;

/// <summary>
/// The camera's look from the input
/// </summary>
public class SmoothMouseLook : MonoBehaviour
{
}
