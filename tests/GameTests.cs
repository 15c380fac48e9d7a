/*
 * Tests the game through the same command strings as the console host. They read results from the
 * returned snapshot, from live objects, and from console output captured when the class loads.
 * Parallel runs are disabled because Game, Engine and the manager instance are static and shared.
 * Each test restarts from the menu through Game.start or level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Collects console output from every test and is never cleared, so checks on it use Contains
    /// or EndsWith.
    /// </summary>
    static StringWriter log = new();

    static GameTests() => Console.SetOut(log);

    /// <summary>
    /// Runs the lines in order and returns only the last command's snapshot.
    /// </summary>
    static string play(params string[] lines) => lines.Aggregate("", (_, line) => Game.command(line));

    static List<playerControler> level(params string[] lines)
    {
        Game.start();
        play(lines.Prepend("level1").ToArray());
        return playerManager.instance.players;
    }

    [Fact]
    public void menu_button_opens_its_scene()
    {
        Game.start();
        Assert.StartsWith("scene level3 (4)", play("level3"));
    }

    [Fact]
    public void random_level_loads_a_level_and_logs_its_index()
    {
        Game.start();
        // The build index sits between the brackets of the header, as in "scene level2 (3)".
        string index = play("random").Split('(', ')')[1];
        Assert.InRange(int.Parse(index), 2, 5);
        Assert.EndsWith(index + Environment.NewLine, log.ToString());
    }

    [Fact]
    public void quit_ends_the_run()
    {
        Game.start();
        Assert.Equal("quit", play("quit"));
    }

    [Fact]
    public void joining_players_get_their_colour_hud_and_spawn_point()
    {
        Assert.Equal(playerManager.instance.player_colors[1], level("join", "join")[1].GetComponent<SpriteRenderer>().color);
        Assert.Matches(@"player 0: hud \(1 0 0\) 0 bar 1 at \(-?\d, 2\).*\n.*player 1: hud \(0 0 1\) 0 bar 1 at \(-?\d, 2\)", Game.screen());
    }

    [Fact]
    public void running_sets_speed_animation_and_facing()
    {
        // Never having touched ground, the player still counts as jumping. The velocity -5 is
        // move_speed 5 times the input -1.
        level("join", "move 0 -1");
        Assert.Contains("velocity (-5, 0) facing -1 is_moving False is_jumping True", Game.screen());
        Assert.Contains("facing -1 is_moving True is_jumping False", play("touch 0 floor -1"));
        Assert.Contains("velocity (0, 0) facing 1 is_moving False", play("move 0 1", "move 0 0"));
    }

    [Fact]
    public void jumps_run_out_and_only_ground_below_refills_them()
    {
        playerControler p = level("join", "jump 0")[0];
        p.rig.velocity = new Vector2(0, -3);
        Assert.Contains("velocity (0, 10)", play("jump 0"));
        p.rig.velocity = new Vector2(0, -3);
        // A contact above the player (height +1) does not refill jumps, so this third jump leaves
        // the velocity at -3.
        Assert.Contains("velocity (0, -3) facing 1 is_moving False is_jumping True", play("touch 0 wall 1", "jump 0"));
        // After leaving the floor, the ledge still below the player keeps it grounded and refills
        // its jumps.
        play("touch 0 floor -1", "touch 0 ledge -1", "leave 0 floor", "jump 0");
        Assert.Contains("velocity (0, 10) facing 1 is_moving False is_jumping False", Game.screen());
        Assert.Contains("is_jumping True", play("leave 0 ledge"));
    }

    [Fact]
    public void shooting_makes_a_fireball_once_per_attack_rate()
    {
        // The wait passes attack_rate 0.5, so the first attack fires. The second, one frame later,
        // is refused. Facing left gives -12.
        playerControler p = level("join", "wait 0.6", "move 0 -1", "attack 0", "attack 0")[0];
        fireball ball = UnityEngine.Object.FindObjectsOfType<fireball>().Single();
        Assert.Equal((p, p.muzzle.position, -12f), (ball.owner, ball.transform.position, ball.GetComponent<Rigidbody2D>().velocity.x));
        play("wait 0.5", "attack 0");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<fireball>().Length);
    }

    [Fact]
    public void fireball_harms_players_only_and_is_gone_on_any_contact_or_after_5_seconds()
    {
        level("join", "join", "wait 0.6", "attack 0");
        // One damage out of 3 hit points leaves a bar of 0.67, and the fireball is gone.
        Assert.Contains("player 1: hud (0 0 1) 0 bar 0.67", play("hit 1"));
        Assert.DoesNotContain("fireball", Game.screen());
        // Hitting the wall changes neither bar, and no fireball line follows the last player.
        Assert.Matches(@"bar 1 at .*\n.*bar 0.67 at [^\n]*$", play("wait 0.6", "attack 0", "hit wall"));
        Assert.Contains("fireball", play("wait 0.6", "attack 0", "wait 4.9"));
        Assert.DoesNotContain("fireball", play("wait 0.2"));
    }

    [Fact]
    public void knock_out_scores_for_the_shooter_and_respawns_the_victim()
    {
        // With 1 hit point left, a single hit knocks player 1 out.
        level("join", "join", "wait 0.6", "attack 0")[1].cur_hp = 1;
        string screen = play("hit 1");
        Assert.Contains("player 0: hud (1 0 0) 1", screen);
        Assert.Matches(@"player 1: hud \(0 0 1\) 0 bar 1 at \((-4|0|4), 2\) velocity \(0, -5\)", screen);
        Assert.EndsWith("death effect", play("wait 1.4"));
        Assert.DoesNotContain("death effect", play("wait 0.1"));
        // The knockout clears the credit, so the later fall gives player 0 nothing more.
        Assert.Contains("player 0: hud (1 0 0) 1", play("fall 1"));
    }

    [Fact]
    public void a_fall_credits_the_last_attacker_or_costs_the_victim_a_point()
    {
        List<playerControler> p = level("join", "join", "wait 0.6", "attack 0", "hit 1");
        // After a non-fatal hit, a fall scores for the shooter and restores the victim's full bar.
        Assert.Matches(@"hud \(1 0 0\) 1 .*\n.*hud \(0 0 1\) 0 bar 1 ", play("fall 1"));
        p[1].score = 1;
        // With no attacker recorded, a fall costs the victim a point, and the second fall shows
        // the score staying at 0.
        Assert.Contains("player 1: hud (0 0 1) 0", play("fall 1"));
        Assert.Contains("player 1: hud (0 0 1) 0", play("fall 1"));
    }

    [Fact]
    public void taunt_plays_its_sound_and_logs_the_line()
    {
        Assert.True(level("join", "taunt 0")[0].taunt.isPlaying);
        Assert.Contains("your father smells of elderberrys", log.ToString());
    }

    [Fact]
    public void round_clock_starts_with_the_first_player_and_ends_in_level_select()
    {
        level("wait 1");
        Assert.Contains("clock 60", Game.screen());
        // The clock runs only once a player has joined.
        Assert.Contains("clock 59", play("join"));
        Assert.StartsWith("scene levelSelect", play("wait 60"));
    }
}
