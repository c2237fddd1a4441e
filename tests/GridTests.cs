/*
 * Checks the AI's grid of cells around the player and its dummy target sphere. The grid array is
 * read once by reflection, and the same cell objects are checked again after the enemy moves. The
 * dummy's colour comes from the colour array set before the level runs.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;

public class GridTests : LevelTest
{
    [Test]
    public void AnEnemyNextToThePlayerTagsItsGridCell()
    {
        GameObject enemy = Game.AddEnemy(new Vector3(0f, 0f, 1f));

        Run(1);

        // The array holds the live cell objects, so the tags read later reflect the frame that was
        // just run.
        GameObject[] grid = Field<GameObject[]>("gridObjects");
        Assert.That(grid[0].tag, Is.EqualTo("Enemy"));
        // An enemy one unit ahead of the player must tag exactly one cell, and that cell must be
        // the first.
        Assert.That(grid.Count(cell => cell.tag == "Enemy"), Is.EqualTo(1));

        enemy.transform.position = new Vector3(0f, 0f, 10f);
        Run(1);
        Assert.That(grid[0].tag, Is.EqualTo("Untagged"));
    }

    [Test]
    public void TheDummyTargetStandsAtTheDestinationColouredByPathStatus()
    {
        // These colours replace the AI's own. The enemy at z 40 must give index 0, and after it is
        // moved to z 80 it must give index 1.
        Color[] colors = { Color.green, Color.yellow, Color.magenta };
        SetField("useDummyTarget", true);
        SetField("dummyTargetColor", colors);
        GameObject enemy = OnlyEnemyAt(new Vector3(0f, 0f, 40f));

        Run(20);

        // The dummy target is looked up by its object name, Sphere.
        Renderer dummy = GameObject.Find("Sphere").GetComponent<Renderer>();
        Assert.That(Distance(dummy.transform.position, enemy.transform.position), Is.LessThan(0.01f));
        Assert.That(dummy.material.color, Is.EqualTo(colors[0]));

        enemy.transform.position = new Vector3(0f, 0f, 80f);
        Run(2);
        Assert.That(Distance(dummy.transform.position, enemy.transform.position), Is.LessThan(0.01f));
        Assert.That(dummy.material.color, Is.EqualTo(colors[1]));
    }
}
