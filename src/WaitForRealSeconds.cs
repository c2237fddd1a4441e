using UnityEngine;

/// <summary>
/// Waits on real time, whatever the game's time does
/// </summary>
public class WaitForRealSeconds : CustomYieldInstruction
{
    private readonly float endTime;

    public WaitForRealSeconds(float seconds)
    {
        endTime = Time.realtimeSinceStartup + seconds;
    }

    public override bool keepWaiting => Time.realtimeSinceStartup < endTime;
}
