// The start: plays the host's part for the scripts of src/. It sets the build list, builds each
// scene from the real classes and wires their fields as the scene would, then plays the frames
// that each line of standard input asks for and prints one status line after it.
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // # wall, P player, S Sensor, K key, W WinStage, D locked door, F Finish
    static readonly string[] map =
    {
        "#############",
        "#P.S.....K..#",
        "#.#########.#",
        "#.......W...#",
        "######D######",
        "#.....F.....#",
        "#############",
    };

    /// <summary>
    /// Each word calls a method on the current scene's MenuManager once, before that line's frames
    /// run.
    /// </summary>
    static readonly Dictionary<string, Action<MenuManager>> buttons = new Dictionary<string, Action<MenuManager>>
    {
        ["play"] = m => m.LoadGameScene(),
        ["credits"] = m => m.LoadCreditScene(),
        ["instructions"] = m => m.LoadInstructScene(),
        ["title"] = m => m.LoadTitleScene(),
        ["resume"] = m => m.UnPause(),
        ["restart"] = m => m.Restart(),
        ["quit"] = m => m.Quit(),
    };

    /// <summary>
    /// A key counts as pressed only in the first frame of its line, because Play clears keysDown
    /// after every frame.
    /// </summary>
    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        ["e"] = KeyCode.E,
        ["enter"] = KeyCode.KeypadEnter,
        ["esc"] = KeyCode.Escape,
    };

    public static MenuManager menu;  // The scene's MenuManager, that its buttons call
    /// <summary>
    /// These fields are set only by the Game builder, so they are read only while the active scene
    /// is Game.
    /// </summary>
    public static playerController player;
    public static GameObject doorPrompt, loseScreen;
    public static winScript winScreen;

    public static void Main()
    {
        Boot();
        Console.WriteLine(Status());
        string line;
        // The loop ends at the end of input or once the quit button has set Application.quit; one
        // status line is printed after booting and one after each input line.
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Play(line));
        }
    }

    // Starts at Title, with nothing left of an earlier run
    public static void Boot()
    {
        // Every object goes, including those kept by DontDestroyOnLoad, because a new run must not
        // inherit an earlier run's music object; LoadScene alone would spare it.
        Engine.DestroyNow(o => true);
        // Time and quit are static and outlive objects, so an earlier run that stopped time or
        // quit would carry over without this reset.
        Application.quit = false;
        Time.timeScale = 1f;
        // The menu buttons load scenes by build index, so this order sets the indices 0 to 3;
        // Credits and Instructions share one builder.
        SceneManager.buildScenes = new List<(string name, Action build)> { ("Title", Title), ("Game", Game), ("Credits", Menu), ("Instructions", Menu) };
        SceneManager.LoadScene(0);
    }

    // A word and an optional count of frames: held axes, a key pressed in the first frame, or a button
    public static string Play(string line)
    {
        // Examples: "wd 60" holds right and up for 60 frames; "e" is not a held word, so both axes
        // are 0 and E is down in frame 1 only; "play" calls the button, then runs one frame; an
        // empty line acts as ".", one idle frame. A second word that is not a number makes
        // int.Parse throw.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string word = words.Length > 0 ? words[0] : ".";
        // "esc" contains s but also e and c, so it holds no axis.
        bool held = word.All(c => "wasd.".Contains(c));
        Input.axes["Horizontal"] = held ? (word.Contains('d') ? 1 : 0) - (word.Contains('a') ? 1 : 0) : 0;
        Input.axes["Vertical"] = held ? (word.Contains('w') ? 1 : 0) - (word.Contains('s') ? 1 : 0) : 0;
        if (keys.TryGetValue(word, out KeyCode key)) Input.keysDown.Add(key);
        if (buttons.TryGetValue(word, out var button)) button(menu);
        // The loop stops as soon as a frame sets quit, even with frames left.
        for (int frame = 0; frame < (words.Length > 1 ? int.Parse(words[1]) : 1) && !Application.quit; frame++)
        {
            Engine.Frame();
            Input.keysDown.Clear();
        }
        return Status();
    }

    public static string Status()
    {
        string status = "scene " + SceneManager.GetActiveScene().name;
        if (SceneManager.GetActiveScene().name == "Game")
        {
            var creatures = Engine.objects.Select(o => o.GetComponent<chaserController>()).Where(c => c != null)
                .Select(c => $" {c.transform.position.x:0.00},{c.transform.position.y:0.00} speed {c.speed:0.00} volume {c.GetComponent<AudioSource>().volume:0.00}");
            status += $" | player {(Vector2)player.transform.position} | keys {player.textMeshProUGUI.text}"
                + $" | door {(doorPrompt.activeSelf ? doorPrompt.GetComponent<TextMeshProUGUI>().text : "hidden")}"
                + $" | paused {menu.gamePaused} | timeScale {Time.timeScale} | gameManager {(player.gameManager.activeSelf ? "active" : "inactive")}"
                + $" | creatures{string.Concat(creatures)}"
                + $" | win {(winScreen.gameObject.activeSelf ? $"{winScreen.background.color.a:0.00} buttons {(winScreen.buttoneElements[0].interactable ? "take input" : "shut")}" : "hidden")}"
                + $" | lose {(loseScreen.activeSelf ? "shown" : "hidden")}";
        }
        // The engine's == treats a destroyed instance as null, so music reads as gone once its
        // object has left.
        return status + $" | music {(audioManager.Instance != null ? "alive" : "gone")}";
    }

    /// <summary>
    /// A size above 0 adds a box collider, a trigger unless asked otherwise. These objects have no
    /// Rigidbody2D, so they get contact messages only from a body that has one.
    /// </summary>
    static GameObject Make(string name, float x = 0, float y = 0, string tag = "Untagged", float size = 0, bool trigger = true)
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, y, 0);
        if (size > 0)
        {
            var collider = o.AddComponent<Collider2D>();
            collider.size = new Vector2(size, size);
            collider.isTrigger = trigger;
        }
        return o;
    }

    // Credits and Instructions: no player, so the MenuManager sits on an inactive object
    static void Menu()
    {
        // Inactive, so the engine sends this MenuManager no Awake, Start or Update; the buttons in
        // Play still call its methods directly.
        var o = new GameObject("Menu");
        o.SetActive(false);
        menu = o.AddComponent<MenuManager>();
    }

    static void Title()
    {
        new GameObject("Music").AddComponent<audioManager>();
        Menu();
    }

    static void Game()
    {
        var astar = new GameObject("A*").AddComponent<AstarPath>();
        // The grid is 13 by 7, one node per map character.
        astar.walkable = new bool[map[0].Length, map.Length];

        // The player's gameManager object, with the creatureManager and its chaser prefab
        var prefab = new GameObject("Creature", false) { tag = "Creature" };
        prefab.AddComponent<Collider2D>().size = new Vector2(0.8f, 0.8f);
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<AudioSource>();
        prefab.AddComponent<Seeker>();
        var danger = new GameObject("GameManager");
        // Deactivated before its components are added, so their Awake waits until the object is
        // first activated, after the fields below have been set.
        danger.SetActive(false);
        danger.AddComponent<gameManager>();
        var creatures = danger.AddComponent<creatureManager>();
        creatures.creaturePrefab = prefab.AddComponent<chaserController>();
        creatures.minWaitTime = 1f;
        creatures.maxWaitTime = 2f;

        var keyCount = Make("KeyCount").AddComponent<TextMeshProUGUI>();
        doorPrompt = Make("DoorPrompt");
        doorPrompt.AddComponent<TextMeshProUGUI>();
        doorPrompt.SetActive(false);
        loseScreen = Make("LoseScreen");
        loseScreen.SetActive(false);

        // The win screen: background, overlay, a text and two buttons
        var win = Make("WinScreen");
        win.SetActive(false);
        win.AddComponent<Image>().color.a = 1f;
        winScreen = win.AddComponent<winScript>();
        winScreen.blackOverlay = Make("Overlay").AddComponent<Image>();
        winScreen.textElements = new List<Graphic> { Make("WinText").AddComponent<TextMeshProUGUI>() };
        winScreen.buttoneElements = new List<CanvasGroup> { Make("RestartButton").AddComponent<CanvasGroup>(), Make("TitleButton").AddComponent<CanvasGroup>() };

        for (int row = 0; row < map.Length; row++)
        {
            for (int x = 0; x < map[row].Length; x++)
            {
                int y = map.Length - 1 - row;
                char tile = map[row][x];
                // Walls and the door are walkable to no creature. They have no colliders, so they
                // do not stop the player.
                astar.walkable[x, y] = tile != '#' && tile != 'D';
                if (tile == 'S') Make("Sensor", x, y, "Sensor", 1);
                if (tile == 'K') Make("Key", x, y, "Key", 1);
                if (tile == 'W') Make("WinStage", x, y, "WinStage", 1);
                if (tile == 'F') Make("Finish", x, y, "Finish", 1);
                if (tile == 'D')
                {
                    // A 2.2 box against the player's 0.8 box overlaps when both offsets are under
                    // (2.2 + 0.8) / 2 = 1.5. From the corridor at y = 3 the door at y = 2 is 1
                    // away, so the prompt shows from the tile above it.
                    var door = Make("Door", x, y, "Door", 2.2f).AddComponent<doorScript>();
                    door.doorState = doorScript.AllStates.closed;
                    door.textGameobject = door.textReference = doorPrompt;
                }
                if (tile == 'P')
                {
                    // Not a trigger, so touching a creature, whose box is not a trigger either,
                    // gives OnCollision messages. Any pair with a trigger tile gives OnTrigger
                    // messages.
                    var o = Make("Player", x, y, "Player", 0.8f, false);
                    player = o.AddComponent<playerController>();
                    player.playable = true;
                    player.moveSpeed = 5f;
                    player.rb = o.AddComponent<Rigidbody2D>();
                    player.animator = o.AddComponent<Animator>();
                    player.textMeshProUGUI = keyCount;
                    player.winUI = win;
                    player.loseUI = loseScreen;
                    player.gameManager = danger;
                    creatures.player = o.transform;
                }
            }
        }

        var pauseMenu = Make("PauseMenu");
        pauseMenu.SetActive(false);
        // Built last so the player already exists to be wired in. It also replaces the menu of the
        // previous scene in the static field.
        menu = Make("Menu").AddComponent<MenuManager>();
        menu.pauseMenuUI = pauseMenu;
        menu.player = player.gameObject;
    }
}
