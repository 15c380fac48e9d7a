// The console host: it builds the scenes and plays the devices, contacts and frames, a command a line.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Drives the game scripts from the console without a real engine. The static Game sets up prefab
// templates and a scene builder once. Each input line becomes a message to the buttons, a player
// or the newest fireball. Frames of 0.02 seconds are then stepped and a text snapshot is printed.
// Objects are looked up by name on every command. The loop ends when Application.quitting sets
// quit or input runs out.
Console.WriteLine(Game.start());
string line;
while (!Game.quit && (line = Console.ReadLine()) != null)
{
    Console.WriteLine(Game.command(line));
}

public static class Game
{
    const float step = 0.02f;
    public static bool quit;
    // Made before the first scene is loaded, the prefabs stay out of every scene.
    static GameObject hud_prefab = new GameObject("hud", typeof(TextMeshProUGUI), typeof(Image)), death_effect_prefab = new GameObject("death effect"),
        spawn_point_prefab = new GameObject("spawn point"), player_prefab = new GameObject("player", typeof(Rigidbody2D), typeof(Animator), typeof(AudioSource), typeof(SpriteRenderer), typeof(Collider2D), typeof(PlayerInput)) { tag = "Player" };

    /// <summary>
    /// Runs before start, so the scene list and the load handler exist before the menu loads. The
    /// tests read the list's order as build indices, for example level3 as 4.
    /// </summary>
    static Game()
    {
        SceneManager.scenesInBuild = new[] { "menu", "levelSelect", "level1", "level2", "level3", "level4" };
        SceneManager.sceneLoaded += build;
        Application.quitting += () => quit = true;

        playerContainerUI hud = hud_prefab.AddComponent<playerContainerUI>();
        (hud.score_txt, hud.health_bar_fill) = (hud.GetComponent<TextMeshProUGUI>(), hud.GetComponent<Image>());
        playerControler player = player_prefab.AddComponent<playerControler>();
        (player.cur_hp, player.max_hp, player.move_speed, player.jump_force, player.max_jumps, player.attack_rate, player.projectile_speed) = (3, 3, 5, 10, 2, 0.5f, 12);
        // The fireball template deals 1 damage. Copying a player keeps this reference as it is,
        // because it is not one of the player's own components.
        player.progectile_prefab = new GameObject("fireball", typeof(Rigidbody2D), typeof(Collider2D));
        player.progectile_prefab.AddComponent<fireball>().damage = 1;
        // No hierarchy is kept, so the muzzle is the player's own position.
        (player.rig, player.anim, player.taunt, player.muzzle) = (player.GetComponent<Rigidbody2D>(), player.GetComponent<Animator>(), player.GetComponent<AudioSource>(), player.transform);
    }

    /// <summary>
    /// Runs on every scene load. The menu and level select get only the object that receives button
    /// messages. A level gets the manager, spawn points at x -4, 0 and 4, a clock, and bare floor,
    /// ledge and wall colliders that commands find by name.
    /// </summary>
    static void build(Scene scene)
    {
        if (scene.name == "menu" || scene.name == "levelSelect")
        {
            new GameObject("buttons", typeof(buttonControler));
            return;
        }
        playerManager manager = new GameObject("manager").AddComponent<playerManager>();
        manager.player_colors = new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0) };
        manager.spawn_points = new[] { -4, 0, 4 }.Select(x => Object.Instantiate(spawn_point_prefab, new Vector3(x, 2, 0), Quaternion.identity).transform).ToArray();
        manager.text_time = new GameObject("clock").AddComponent<TextMeshProUGUI>();
        manager.round_time = 60;
        manager.player_container_prefab = hud_prefab;
        manager.player_container_parent = new GameObject("huds").transform;
        manager.deathEffectPrefab = death_effect_prefab;
        new GameObject("floor", typeof(Collider2D));
        new GameObject("ledge", typeof(Collider2D));
        new GameObject("wall", typeof(Collider2D));
    }

    public static string start()
    {
        // Cleared so a run can start again after quit. The load itself happens in the frame that
        // wait runs, since Frame first applies pending loads.
        quit = false;
        SceneManager.LoadScene("menu");
        return wait(0);
    }

    /// <summary>
    /// Steps whole frames until the asked time is reached, then one more. So wait 0 runs one frame
    /// and wait 0.6 about 30; float rounding of t may add one.
    /// </summary>
    static string wait(float seconds)
    {
        for (float t = step; t < seconds; t += step)
        {
            Engine.Frame(step);
        }
        Engine.Frame(step);
        return screen();
    }

    public static string command(string line)
    {
        // The padding makes word[1] and word[2] exist for short commands. word[^3] is the last
        // word typed: -1 for "move 0 -1", but the player name 0 for "jump 0", and "floor" for
        // "leave 0 floor", which fails to parse and leaves value 0.
        string[] word = (line + " _ _").Split();
        GameObject buttons = GameObject.Find("buttons"), manager = GameObject.Find("manager"), other = GameObject.Find(word[2]);
        playerControler player = GameObject.Find(word[1])?.GetComponent<playerControler>();
        fireball ball = Object.FindObjectsOfType<fireball>().LastOrDefault();
        float.TryParse(word[^3], out float value);
        switch (word[0])
        {
            case "random" or "quit" when buttons != null:
                buttons.SendMessage(word[0] == "quit" ? "on_quit" : "random_level");
                break;
            // Scene names work only while buttons exist; in a level they fall through to the help
            // text.
            case string name when buttons != null && SceneManager.scenesInBuild.Contains(name):
                buttons.SendMessage("On_click", name);
                break;
            // A new device joins: the player prefab is copied and handed to the manager.
            case "join" when manager != null && playerManager.instance.players.Count < 4:
                GameObject copy = Object.Instantiate(player_prefab, new Vector3(), Quaternion.identity);
                // The name is the player count before joining, so players are named 0 to 3.
                copy.name = playerManager.instance.players.Count.ToString();
                playerManager.instance.on_player_join(copy.GetComponent<PlayerInput>());
                break;
            case "move" or "jump" or "attack" or "taunt" when player != null:
                player.gameObject.SendMessage($"on_{word[0]}_input", new InputAction.CallbackContext { phase = InputActionPhase.Performed, value = value });
                break;
            case "touch" or "leave" when player != null && other != null:
                // The contact's height is the player's own height plus value, so a negative value
                // puts the touched object below the player.
                ContactPoint2D[] contacts = { new ContactPoint2D { point = new Vector2(0, player.transform.position.y + value) } };
                player.gameObject.SendMessage(word[0] == "touch" ? "OnCollisionEnter2D" : "OnCollisionExit2D", new Collision2D { gameObject = other, contacts = contacts });
                break;
            case "hit" when ball != null && GameObject.Find(word[1])?.GetComponent<Collider2D>() is Collider2D target:
                ball.gameObject.SendMessage("OnTriggerEnter2D", target);
                break;
            case "fall" when player != null:
                player.transform.position = new Vector3(player.transform.position.x, -11, 0);
                break;
            case "wait":
                return wait(value);
            default:
                // Unknown words, and commands whose guard fails (such as a fifth join), return
                // this help and run no frame.
                return "commands: menu, levelSelect, level1..level4, random, quit, join, move|jump|attack|taunt <n> [value],"
                    + " touch|leave <n> floor|ledge|wall [height beside the player's], hit <n>|wall, fall <n>, wait <seconds>";
        }
        return quit ? "quit" : wait(0);
    }

    static string xy(float x, float y) => $"({x:0.##}, {y:0.##})";

    /// <summary>
    /// Lists the scene and its build index, then each manager's clock with one line per player,
    /// then the fireballs, and a last line while an object named "death effect" exists.
    /// </summary>
    public static string screen()
    {
        Scene scene = SceneManager.GetActiveScene();
        string text = $"scene {scene.name} ({scene.buildIndex})";
        foreach (playerManager manager in Object.FindObjectsOfType<playerManager>())
        {
            text += " clock " + manager.text_time.text;
            foreach (playerControler p in manager.players)
            {
                Color c = p.container.score_txt.color;
                text += $"\nplayer {p.gameObject.name}: hud ({c.r} {c.g} {c.b}) {p.container.score_txt.text} bar {p.container.health_bar_fill.fillAmount:0.##}"
                    + $" at {xy(p.transform.position.x, p.transform.position.y)} velocity {xy(p.rig.velocity.x, p.rig.velocity.y)} facing {p.transform.localScale.x}"
                    + $" is_moving {p.anim.GetBool("is_moving")} is_jumping {p.anim.GetBool("is_jumping")}";
            }
        }
        foreach (fireball ball in Object.FindObjectsOfType<fireball>())
        {
            Vector2 velocity = ball.GetComponent<Rigidbody2D>().velocity;
            text += $"\nfireball of player {ball.owner.gameObject.name} velocity {xy(velocity.x, velocity.y)}";
        }
        return text + (GameObject.Find("death effect") != null ? "\ndeath effect" : "");
    }
}
