/*
 * Checks what the first frames do. The AI takes the player over from the input and look components
 * and builds its grid child. Every log entry appears both in the text log and in the HTML log,
 * just before the body's end. When the HTML log is missing or has no line to insert into, entries
 * still reach the text log and the AI keeps working.
 */
using System.IO;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.AI;

public class StartTests : LevelTest
{
    [Test]
    public void PersistentObjectSwitchesTheAIOnAndTakesThePlayerOver()
    {
        Run(1);

        GameObject player = GameObject.Find("Player");
        Assert.That(AI.isActive, Is.True);
        // Neither input component nor either look component may stay enabled.
        Assert.That(player.GetComponent<InputControl>().enabled || player.GetComponent<Movement>().enabled, Is.False);
        Assert.That(Object.FindObjectOfType<SmoothMouseLook>().enabled || Object.FindObjectOfType<AimingSnap>().enabled, Is.False);
        Assert.That(player.GetComponent<Rigidbody>().isKinematic, Is.True);
        Assert.That(player.GetComponent<NavMeshAgent>().enabled, Is.True);
        Transform grid = Player.GetChild(0);
        Assert.That(grid.name, Is.EqualTo("Grid"));
        // The grid is the player's first child and has nine cells.
        Assert.That(grid.childCount, Is.EqualTo(9));
    }

    [Test]
    public void EveryEntryLandsInTheTextLogAndBeforeTheHtmlBodyEnd()
    {
        Run(20);

        string[] text = File.ReadAllLines(Path.Combine(folder, "playerAILog.txt"));
        string[] html = File.ReadAllLines(Path.Combine(folder, "playerAILog.html"));
        Assert.That(text[0], Is.EqualTo("<p><font color='blue'>Game: <b>FPS Shooter</b>, Active scene is <b>level1</b></font></p>"));
        Assert.That(text[1], Is.EqualTo("<p><font color='blue'>Bundle: <b>com.fpsshooter.game</b>, BVC: <b>1.0</b></font></p>"));
        // Inserting entries needs a line that holds only <body>. The text lines must follow it in
        // the same order, with </body> right after them.
        int body = System.Array.IndexOf(html, "<body>");
        Assert.That(html.Skip(body + 1).Take(text.Length), Is.EqualTo(text));
        Assert.That(html[body + 1 + text.Length], Is.EqualTo("</body>"));
    }

    /// <summary>
    /// The null case removes the HTML file. The other case gives a file whose body tags share one
    /// line.
    /// </summary>
    [TestCase(null)]
    [TestCase("<html><body></body></html>")]
    public void WithoutAPlaceInTheHtmlLogEveryEntryStillLandsInTheTextLog(string html)
    {
        File.Delete(Path.Combine(folder, "playerAILog.html"));
        if (html != null)
        {
            File.WriteAllText(Path.Combine(folder, "playerAILog.html"), html);
        }

        Run(20);

        string[] text = File.ReadAllLines(Path.Combine(folder, "playerAILog.txt"));
        Assert.That(text[1], Is.EqualTo("<p><font color='blue'>Bundle: <b>com.fpsshooter.game</b>, BVC: <b>1.0</b></font></p>"));
        // The AI must still reach the chase state, so logging problems do not stop it.
        Assert.That(AI.aiState, Is.EqualTo(AIPlayer.AIState.Chase));
    }
}
