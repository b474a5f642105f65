/*
 * Drives the Game and menu scenes through Program.Boot and Program.Play as standard input would,
 * then checks the positions, texts, flags and timeScale the scripts leave behind. Every test
 * begins from Boot, which empties the engine, so none sees another's objects. Routes rest on the
 * map in Program: the player covers about 0.1 per frame, and walls have no colliders, so it walks
 * through them while creatures keep to the walkable grid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of ../shared/JOBS.md through the start's scenes and frames, then the rules they
// rest on. The engine's state is static, so all tests stay in this one class and run in turn.
public class JobTests
{
    /// <summary>
    /// Read through the player each time, since every Boot builds new objects.
    /// </summary>
    static creatureManager Manager => Program.player.gameManager.GetComponent<creatureManager>();
    /// <summary>
    /// Only clones are found; the prefab is never in Engine.objects.
    /// </summary>
    static List<chaserController> Creatures => Engine.objects.Select(o => o.GetComponent<chaserController>()).Where(c => c != null).ToList();
    static Vector2 PlayerAt => Program.player.transform.position;
    static string DoorText => Program.doorPrompt.activeSelf ? Program.doorPrompt.GetComponent<TextMeshProUGUI>().text : "hidden";

    // The Game scene, with no creature unless asked for
    static void Game(bool creatures = false)
    {
        Program.Boot();
        Program.Play("play");
        // A 1000 s wait means no creature spawns within any test's frames.
        if (!creatures) Manager.minWaitTime = Manager.maxWaitTime = 1000f;
    }

    static chaserController WaitForCreature()
    {
        // At most 200 frames, 4 s of game time; Single also fails if more than one has come.
        for (int frame = 0; frame < 200 && Creatures.Count == 0; frame++) Program.Play(".");
        return Creatures.Single();
    }

    [Fact]
    public void Move()
    {
        Game();
        // 9 moving frames at 0.1 take x from 1 to 1.9.
        Program.Play("d 10");
        // The first frame's FixedUpdate comes before the Update that reads the axes
        Assert.Equal(1.9f, PlayerAt.x, 3);
        Assert.True(Program.player.animator.GetBool("isMoving"));
        Program.Play("wa");
        // "wa" is (-1, 1), normalized to (-0.707, 0.707).
        Assert.Equal(0.707f, Program.player.lastMovementDirection.y, 3);
        Assert.Equal(-0.707f, Program.player.lastMovementDirection.x, 3);
        Program.Play(".");
        Assert.True(Program.player.animator.GetBool("isIdle"));
        // Standing still keeps the last direction.
        Assert.Equal(-0.707f, Program.player.lastMovementDirection.x, 3);
    }

    [Fact]
    public void KeyIsCollected()
    {
        Game();
        // Down to the lower corridor, right past x = 9 and up through the wall row to the key at
        // (9, 5), never crossing the Sensor at (3, 5).
        Program.Play("s 20");
        Program.Play("d 80");
        Program.Play("w 20");
        Assert.Equal("1", Program.player.textMeshProUGUI.text);
        Assert.Null(GameObject.Find("Key"));
    }

    [Fact]
    public void DoorIsLockedThenOpensWithAKey()
    {
        Game();
        Program.Play("s 20");
        // Stops near x = 6 in the corridor above the door, inside its 1.5 overlap.
        Program.Play("d 50");
        Assert.True(Program.doorPrompt.activeSelf);
        Program.Play("e");
        Assert.Equal("Locked", DoorText);
        // Three more to the right is out of the door's reach, so the prompt hides.
        Program.Play("d 30");
        Assert.Equal("hidden", DoorText);
        Program.Play("w 20");
        Program.Play("s 20");
        // With the key fetched from (9, 5), the route comes back over the door.
        Program.Play("a 30");
        Assert.Equal("Press E to Open", DoorText);
        Program.Play("enter");
        Assert.Null(GameObject.Find("Door"));
        Assert.Equal(0, Program.player.keyCount);
    }

    [Fact]
    public void SensorAndWinStageToggleTheDangerZone()
    {
        Game();
        // Two to the right reaches the Sensor at (3, 5); the later route ends on WinStage at (8,
        // 3).
        Program.Play("d 20");
        Assert.True(Program.player.gameManager.activeSelf);
        Program.Play("s 20");
        Program.Play("d 50");
        Assert.False(Program.player.gameManager.activeSelf);
    }

    [Fact]
    public void CreatureSpawnsOnAWalkableNodeAndChases()
    {
        // Before the player has ever moved, no direction is its front
        Game(true);
        Program.player.gameManager.SetActive(true);
        WaitForCreature();
        Game(true);
        Program.Play("d 20");
        chaserController creature = WaitForCreature();
        Vector2 at = creature.transform.position;
        // A creature starts on a node centre, so its coordinates are whole numbers.
        Assert.True(AstarPath.active.walkable[(int)at.x, (int)at.y]);
        Assert.True(creature.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void CreatureFollowsThePlayerAroundWallsFasterAndLouderNearIt()
    {
        // Until the first creature comes in the corridor below the player's, behind the wall
        chaserController creature;
        do
        {
            // Spawn places are random, so the scene is rebuilt until one lands at y = 3.
            Game(true);
            Program.Play("d 20");
            creature = WaitForCreature();
        }
        while (creature.transform.position.y != 3f);
        // No more spawns, so Creatures keeps only this one.
        Program.player.gameManager.SetActive(false);
        // The player ends near x = 6 and stays there.
        Program.Play("d 30");
        var samples = new List<(float distance, float speed, float volume)>();
        while (Time.timeScale > 0 && Creatures.Count > 0)
        {
            Program.Play(".");
            Vector2 at = creature.transform.position;
            // Mid-step a creature lies between node centres, so it is rounded to the nearest one.
            Assert.True(AstarPath.active.walkable[(int)Math.Round(at.x), (int)Math.Round(at.y)]);
            samples.Add((Vector2.Distance(at, PlayerAt), creature.speed, creature.GetComponent<AudioSource>().volume));
        }
        // Caught where the player went after the first path was made, with its sound stopped
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(6f, PlayerAt.x, 3);
        Assert.False(creature.GetComponent<AudioSource>().isPlaying);
        var near = samples.MinBy(s => s.distance);
        var far = samples.MaxBy(s => s.distance);
        Assert.True(near.speed > far.speed);
        Assert.True(near.volume > far.volume);
    }

    [Fact]
    public void CreatureTouchingThePlayerLoses()
    {
        Game(true);
        Program.Play("d 20");
        for (int frame = 0; frame < 1000 && Time.timeScale > 0; frame++) Program.Play(".");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Program.loseScreen.activeSelf);
        Assert.False(Program.player.playable);
    }

    [Fact]
    public void FinishWinsAndTheScreenFadesIn()
    {
        Game();
        Program.Play("s 20");
        Program.Play("d 50");
        Program.Play("s 20");
        Assert.True(Program.player.winUI.activeSelf);
        Assert.False(Program.player.playable);
        for (int frame = 0; frame < 220; frame++)
        {
            // The player is no longer playable, so holding right leaves it at x = 6.
            Program.Play("d");
            CanvasGroup button = Program.winScreen.buttoneElements[0];
            // In every frame the buttons take input exactly when fully opaque, and they stay
            // invisible until the background is opaque.
            Assert.Equal(button.alpha >= 1f, button.interactable);
            Assert.True(button.alpha == 0f || Program.winScreen.background.color.a == 1f);
        }
        Assert.True(Program.winScreen.buttoneElements.All(b => b.interactable && b.blocksRaycasts));
        Assert.Equal(1f, Program.winScreen.blackOverlay.color.a);
        Assert.Equal(1f, Program.winScreen.textElements[0].color.a);
        Assert.Equal(6f, PlayerAt.x, 3);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        Game();
        Program.Play("esc");
        Assert.True(Program.menu.gamePaused && Program.menu.pauseMenuUI.activeSelf);
        Program.Play("d 10");
        // At timeScale 0 no FixedUpdate runs, so the player stays at x = 1.
        Assert.Equal(1f, PlayerAt.x, 3);
        // A second esc resumes; the next esc pauses again so that the resume button can be
        // checked.
        Program.Play("esc");
        Assert.Equal(1f, Time.timeScale);
        Program.Play("esc");
        Program.Play("resume");
        Assert.False(Program.menu.gamePaused || Program.menu.pauseMenuUI.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void NoPauseOverTheWinScreenNorOutsideTheGame()
    {
        Program.Boot();
        // Title has no game to pause.
        Program.Play("esc");
        Assert.Equal(1f, Time.timeScale);
        Game();
        Program.Play("s 20");
        Program.Play("d 50");
        Program.Play("s 20");
        Program.Play("esc");
        Assert.False(Program.menu.gamePaused);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MenuButtonsLoadScenesByBuildIndex()
    {
        Program.Boot();
        // Button order and indices follow the build list set in Boot.
        foreach (var (button, scene) in new[] { ("credits", 2), ("title", 0), ("instructions", 3), ("play", 1) })
        {
            Program.Play(button);
            Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }
        Program.Play("d 10");
        Program.Play("esc");
        Program.Play("restart");
        Assert.Equal(1f, Time.timeScale);
        // Restart rebuilds Game, so the player is back at its start.
        Assert.Equal(1f, PlayerAt.x, 3);
        Program.Play("quit");
        Assert.True(Application.quit);
    }

    [Fact]
    public void MenuMusicPersistsAcrossMenusOnly()
    {
        Program.Boot();
        audioManager music = audioManager.Instance;
        Program.Play("credits");
        Program.Play("title");
        Assert.Same(music, audioManager.Instance);
        // Title was built twice, yet only one music object is left.
        Assert.Single(Engine.objects, o => o.GetComponent<audioManager>() != null);
        Program.Play("play");
        Assert.True(audioManager.Instance == null);
        Program.Play("title");
        Assert.True(audioManager.Instance != null && audioManager.Instance != music);
    }

    [Fact]
    public void SpawnsKeepTheirDistanceOutOfThePlayersFrontArcAndWarnWithNoPlace()
    {
        Game();
        Program.Play("wd 60");
        // A 200 by 200 grid 0.1 apart spans 0 to 19.9, so any spot lies within half a diagonal,
        // about 0.0707, of a node; this is why the bounds allow 0.08.
        AstarPath.active.walkable = new bool[200, 200];
        AstarPath.active.nodeSize = 0.1f;
        foreach (int x in Enumerable.Range(0, 200)) foreach (int y in Enumerable.Range(0, 200)) AstarPath.active.walkable[x, y] = true;
        // A 0.01 s wait is less than one 0.02 s frame, so a creature comes every frame: 10 in 10
        // frames.
        Manager.minWaitTime = Manager.maxWaitTime = 0.01f;
        Program.player.gameManager.SetActive(true);
        var seen = new HashSet<chaserController>();
        for (int frame = 0; frame < 10; frame++)
        {
            Program.Play(".");
            foreach (chaserController creature in Creatures.Where(seen.Add))
            {
                Vector2 offset = (Vector2)creature.transform.position - PlayerAt;
                Assert.True(Vector2.Angle(Program.player.lastMovementDirection, offset) > 28f);
                Assert.InRange(offset.magnitude, Manager.minSpawnDistance - 0.08f, Manager.spawnRadius + 0.08f);
            }
        }
        Assert.Equal(10, seen.Count);

        // With no walkable node left, no spawn place can be found.
        AstarPath.active.walkable = new bool[200, 200];
        var output = new StringWriter();
        // The warning goes to standard output, so the console is swapped to capture it and
        // restored afterwards.
        Console.SetOut(output);
        Program.Play(".");
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("Could not find valid spawn position for creature.", output.ToString());
        Assert.Equal(10, Creatures.Count);
    }

    [Fact]
    public void CreatureThatCannotTouchThePlayerLeavesAfterItsChase()
    {
        Game(true);
        Program.Play("d 20");
        // After ten frames down, the first still moving right, the player is at about y = 4.1.
        // That is 0.9 from the nearest node row, more than the 0.8 at which two 0.8 boxes overlap.
        Program.Play("s 10");
        chaserController creature = WaitForCreature();
        Program.player.gameManager.SetActive(false);
        AudioSource sound = creature.GetComponent<AudioSource>();
        // 240 frames is 4.8 s of game time and the chase is still on; by 20 frames later the
        // creature has left and its sound has stopped.
        Program.Play(". 240");
        Assert.True(creature != null && sound.isPlaying);
        Program.Play(". 20");
        Assert.True(creature == null && !sound.isPlaying);
        Assert.Equal(1f, Time.timeScale);
    }
}
