/*
 * Checks that the AI answers the level's popups. It opens them by their child index paths under
 * UI, runs frames and checks that each popup closed. It also checks the effects of answering:
 * health, ammo, the die counter and the scene loaded through the result screen's continue button.
 */
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PopupTests : LevelTest
{
    [Test]
    public void EachPopupIsAnsweredAndTheDeathCountedOnce()
    {
        Run(1);
        FPSPlayer player = Object.FindObjectOfType<FPSPlayer>();
        player.hitPoints = 0f;
        Transform ui = GameObject.Find("UI").transform;
        // The popups are reached by fixed child indices under UI, so any change to that hierarchy
        // breaks these paths.
        Transform[] popups = { ui.GetChild(3), ui.GetChild(7), ui.GetChild(0).GetChild(9), ui.GetChild(0).GetChild(10), ui.GetChild(0).GetChild(12) };
        foreach (Transform popup in popups)
        {
            popup.gameObject.SetActive(true);
        }

        // A single frame must close all five popups.
        Run(1);

        foreach (Transform popup in popups)
        {
            Assert.That(popup.gameObject.activeSelf, Is.False, popup.name);
        }
        // Answering the popups must restore full health, leave the active weapon with 120 ammo,
        // and count the death exactly once.
        Assert.That(player.hitPoints, Is.EqualTo(player.maximumHitPoints));
        Assert.That(Weapons.activeWeapon.ammo, Is.EqualTo(120));
        Assert.That(Field<int>("dieCounter"), Is.EqualTo(1));
    }

    [Test]
    public void ADeathIsCountedOnceWithinItsTwoSeconds()
    {
        Run(1);
        GameObject saveMe = GameObject.Find("UI").transform.GetChild(0).GetChild(10).gameObject;

        // The popup reopens three times within 0.3 s, which is well inside two seconds, so only
        // one death may be counted.
        for (int i = 0; i < 3; i++)
        {
            saveMe.SetActive(true);
            Run(1);
        }

        Assert.That(Field<int>("dieCounter"), Is.EqualTo(1));
    }

    [Test]
    public void TheResultScreensContinueButtonLoadsTheNextLevel()
    {
        Run(1);
        ResultScreenStand().SetActive(true);

        // Two frames must be enough to press continue and load the next level. AI is looked up
        // again, so it checks the object in level2.
        Run(2);

        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("level2"));
        Assert.That(AI.isActive, Is.True);
        Assert.That(Log, Does.Contain("Active scene is <b>level2</b>"));
    }

    [Test]
    public void WithoutItsContinueButtonTheResultScreenStays()
    {
        Run(1);
        GameObject resultScreen = ResultScreenStand();
        // This path hides only the continue button, and the test expects the scene to stay
        // unchanged.
        resultScreen.transform.GetChild(0).GetChild(11).GetChild(2).gameObject.SetActive(false);
        resultScreen.SetActive(true);

        Run(2);

        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("level1"));
    }

    /// <summary>
    /// FindObjectsOfTypeAll can find the controller while it is inactive. Its parent is the object
    /// that gets shown.
    /// </summary>
    private static GameObject ResultScreenStand() => Resources.FindObjectsOfTypeAll<ResultScreenController>()[0].transform.parent.gameObject;
}
