using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The result screen at the end of a level
/// </summary>
public class ResultScreenController : MonoBehaviour
{
    /// <summary>
    /// Load the next level: level1, level2, ...
    /// </summary>
    public void NextLevel()
    {
        int level = int.Parse(SceneManager.GetActiveScene().name.Substring(5));
        SceneManager.LoadScene("level" + (level + 1));
    }
}
