using UnityEngine;

/// <summary>
/// The rate us popup
/// </summary>
public class RateUsManager : MonoBehaviour
{
    /// <summary>
    /// Close the popup
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
