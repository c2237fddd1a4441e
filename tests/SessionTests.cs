/*
 * Checks two timers: the AI's under-attack flag and the session limit of twenty minutes. Each is
 * stepped with frames of known length. The session test then inspects the log and the screenshot
 * file written when the game quits.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

public class SessionTests : LevelTest
{
    [Test]
    public void UnderAttackLastsUnderAttackTime()
    {
        Run(1);
        AI.UnderAttack();

        // Over 1.9 s after the hit the flag must hold, and by 2.1 s it must be cleared.
        Run(19);
        Assert.That(AI.getHit, Is.True);
        Run(2);
        Assert.That(AI.getHit, Is.False);
    }

    [Test]
    public void AnotherHitStartsTheUnderAttackTimeAgain()
    {
        Run(1);
        AI.UnderAttack();
        Run(15);
        // The second hit comes 1.5 s after the first. The flag must outlast the first hit's end at
        // 3.0 s and clear by 3.6 s after the start.
        AI.UnderAttack();

        Run(15);
        Assert.That(AI.getHit, Is.True);
        Run(6);
        Assert.That(AI.getHit, Is.False);
    }

    [TestCase(true)]
    [TestCase(false)]
    public void PastTwentyMinutesTheSessionIsLoggedWithAScreenshotAndEnds(bool enemiesLeft)
    {
        if (!enemiesLeft)
        {
            // In the false case every enemy is removed, to show the limit applies with nothing
            // left to fight.
            Array.ForEach(Enemies, UnityEngine.Object.Destroy);
        }
        Run(1);
        // The clock reaches 1199.1 s and the game must not quit yet. The next 1 s frame crosses
        // 1200 s.
        PlayerLoop.Frame(1199f);
        Assert.That(quit, Is.False);

        PlayerLoop.Frame(1f);

        Assert.That(quit, Is.True);
        Assert.That(Log, Does.Contain("<p>Time to finish level reach more than 20 minutes</p>\n<p>Game: FPS Shooter, Level: level1</p>\n<p>Player position: "));
        Assert.That(Log, Does.Contain("<p>Screenshot: <img src='Screenshot.png'"));
        byte[] png = File.ReadAllBytes(Path.Combine(folder, "Screenshot.png"));
        Assert.That(png.Take(8), Is.EqualTo(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }));
        // The width and height fields of the PNG header, at byte offsets 16 and 20, must match the
        // screen size.
        Assert.That(BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), Is.EqualTo(Screen.width));
        Assert.That(BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)), Is.EqualTo(Screen.height));
    }
}
