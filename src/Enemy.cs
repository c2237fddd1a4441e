using UnityEngine;

/// <summary>
/// An enemy
/// </summary>
public class Enemy : MonoBehaviour
{
}
