using UnityEngine;

/// <summary>
/// Kept across the levels, it switches on each level's player AI
/// </summary>
public class AIPlayerPersistent : MonoBehaviour
{
    /// <summary>
    /// Keep across levels
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Switch on the level's AI player when it is off
    /// </summary>
    private void Update()
    {
        AIPlayer aiPlayer = FindObjectOfType<AIPlayer>();

        if (!aiPlayer.isActive)
        {
            aiPlayer.isActive = true;
            aiPlayer.InitParameters();
        }
    }
}
