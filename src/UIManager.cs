using UnityEngine;

/// <summary>
/// The gameplay UI; its children are the popups
/// </summary>
public class UIManager : MonoBehaviour
{
}
