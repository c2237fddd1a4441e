using UnityEngine;

/// <summary>
/// A cell of the AI's detection grid: tagged "Enemy" while an enemy is in it
/// </summary>
public class GridObjectController : MonoBehaviour
{
    /// <summary>
    /// An enemy entered the cell
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            gameObject.tag = "Enemy";
        }
    }

    /// <summary>
    /// The enemy left the cell
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            gameObject.tag = "Untagged";
        }
    }
}
