/*
 * Builds whole game, help and about scenes, drives them with timed engine runs, key holds, touches
 * and clicks, and checks the outcome through the engine's trace lines, named scene objects and
 * fighter positions. Engine.Run takes a time budget and an optional stop condition, so most waits
 * end as soon as an expected trace line or object state shows up. The constructor shortens rounds
 * through static GameConsts fields before every test. Hold, Traced, Index, Icons and Reach are
 * shared probes that turn keys, trace suffixes, result icons and glove offsets into simple values
 * for the asserts.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each job of the game, in a scene built as the example builds it, driven by keys, touches and
/// clicks, with short rounds.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this resets the static round settings every
    /// time, including after a test that lowers roundsCount to 1.
    /// </summary>
    public JobTests()
    {
        GameConsts.roundDelay = 0.3f;
        GameConsts.roundsCount = 2;
    }

    [Fact]
    public void MatchWithoutHitsIsDrawnRoundByRound()
    {
        Scenes.Game(Players.Mode.Player, Players.Mode.Player, 1);
        var one = GameObject.Find("PlayerOne").transform;
        var noWinner = GameObject.Find("NoWinner");
        // The gong marks the round's start; waiting on it makes the fighters controllable before
        // anything is moved.
        Engine.Run(5, () => Traced("plays Gong"));
        // Moving the fighter mid-round shows that the next round puts it back: after round 2
        // starts it is at (-1, -0.5) again, not at the origin.
        one.position = Vector3.zero;
        Engine.Run(5, () => Traced("RoundText shows \"2\""));
        Assert.Equal(new Vector2(-1, -0.5f), (Vector2)one.position);
        Engine.Run(10, () => noWinner.activeSelf);

        // With two rounds and no hits, each round ends even, so the match ends with NoWinner, a
        // Boo and two EqualIcon children under each results panel.
        Assert.True(noWinner.activeSelf && Traced("GameSceneController plays Boo"));
        Assert.True(Index("RoundText shows \"1\"") < Index("plays Gong"));
        // The timer counts down only after the gong, so 00:01 must appear after it and before
        // 00:00.
        Assert.True(Index("plays Gong") < Index("Timer shows \"00:01\"") && Index("Timer shows \"00:01\"") < Index("Timer shows \"00:00\""));
        Assert.Equal(2, Icons("PlayerOneResults", "EqualIcon"));
        Assert.Equal(2, Icons("PlayerTwoResults", "EqualIcon"));
    }

    [Fact]
    public void KeyboardFightIsWonByHeadHits()
    {
        // With a single round, the first round won decides the match and brings up the gold belt.
        GameConsts.roundsCount = 1;
        Scenes.Game(Players.Mode.Player, Players.Mode.Player, 3);
        var one = GameObject.Find("PlayerOne").transform;
        var two = GameObject.Find("PlayerTwo").transform;
        var goldBelt = GameObject.Find("GoldBelt");
        Engine.Run(5, () => Traced("plays Gong"));
        // Each entry is a key, the fighter it drives and the unit direction it should move that
        // fighter along.
        foreach (var (key, fighter, x, y) in new[]
        {
            (KeyCode.W, one, 0, 1), (KeyCode.S, one, 0, -1), (KeyCode.A, one, -1, 0), (KeyCode.D, one, 1, 0),
            (KeyCode.UpArrow, two, 0, 1), (KeyCode.DownArrow, two, 0, -1), (KeyCode.LeftArrow, two, -1, 0), (KeyCode.RightArrow, two, 1, 0)
        })
        {
            var before = fighter.position;
            Hold(key, 0.1f);
            var moved = fighter.position - before;
            // The dot product of the displacement with the direction must exceed 0.1: for D on
            // player one, (1, 0), moved.x alone has to pass 0.1 after a 0.1 s hold.
            Assert.True(moved.x * x + moved.y * y > 0.1f, key + " moves");
        }
        // A tap is down for one frame, and of two frames in a row one has no physics step.
        Hold(KeyCode.LeftControl, 0);
        Hold(KeyCode.RightControl, 0);
        // Both control keys should have started a punch, which shows as a glove pushed more than
        // 0.3 forward; waiting stops as soon as both do.
        Engine.Run(0.3f, () => Reach(one) > 0.3f && Reach(two) > 0.3f);
        Assert.True(Reach(one) > 0.3f && Reach(two) > 0.3f);
        // Lets both punches finish before walking in, so the next punch starts from idle.
        Engine.Run(0.6f);

        // Walks player one right until the horizontal gap is under 1.25, close enough for the
        // punch to land.
        Hold(KeyCode.D, 2, () => two.position.x - one.position.x < 1.25f);
        Hold(KeyCode.LeftControl, 0.5f, () => Traced("PlayerOneHits shows \"1\""));
        Assert.True(Traced("PlayerTwo plays HitHead"));
        var hitAt = two.position;
        // A fighter just hit in the head ignores its move keys: holding LeftArrow for 0.2 s leaves
        // player two exactly where the hit left it.
        Hold(KeyCode.LeftArrow, 0.2f);
        Assert.Equal(hitAt, two.position);
        Engine.Run(10, () => goldBelt.activeSelf);

        Assert.Equal(1, Icons("PlayerOneResults", "WinIcon"));
        Assert.True(goldBelt.activeSelf && !two.gameObject.activeSelf);
        // After the win, player two is hidden and player one stands at (0, -3.3).
        Assert.Equal(new Vector2(0, -3.3f), (Vector2)one.position);

        // A second match, after the counter is disabled and enabled, starts from no round wins.
        var hits = GameObject.Find("PlayersHits");
        hits.SetActive(false);
        hits.SetActive(true);
        // Ending a round right after the fight starts, with no hits counted, must give a draw.
        GameEventManager.TriggerEvent(GameEvent.FightStart);
        GameEventManager.TriggerEvent(GameEvent.RoundEnd);
        Assert.True(GameObject.Find("NoWinner").activeSelf);
    }

    [Fact]
    public void RobotMovesAndPunchesByItself()
    {
        Scenes.Game(Players.Mode.Player, Players.Mode.Robot, 5);
        var robot = GameObject.Find("PlayerTwo").transform;
        var start = robot.position;
        var punched = false;
        // |= keeps a punch seen at any step, since the gloves may be back at rest by the time the
        // robot has also moved away from its start.
        Engine.Run(5, () => (punched |= Reach(robot) > 0.3f) && robot.position != start);
        Assert.True(punched);
        Assert.NotEqual(start, robot.position);
    }

    [Fact]
    public void TouchControlsDriveTheFighterOnMobileOnly()
    {
        Scenes.Game(Players.Mode.Player, Players.Mode.Robot, 5);
        // The platform is set after the scene is built and before it runs, and the scene still
        // shows player one's on-screen controls.
        Application.platform = RuntimePlatform.Android;
        var one = GameObject.Find("PlayerOne").transform;
        Engine.Run(5, () => Traced("plays Gong"));
        Assert.False(GameObject.Find("PlayerTwoOnScreenControls").activeSelf);
        Assert.Equal(GameObject.Find("PlayerTwoOnScreenControls/FireButton").transform.position, GameObject.Find("PlayerOneOnScreenControls/FireButton").transform.position);

        // A drag from x 150 to x 50 pulls the joystick fully left; after 0.2 s the fighter is past
        // x -1.2, left of the x -1 start spot the drawn-match test checks.
        Scenes.Touch("PlayerOneOnScreenControls/Joystick", "down", new Vector2(150, 150));
        Scenes.Touch("PlayerOneOnScreenControls/Joystick", "drag", new Vector2(50, 150));
        Engine.Run(0.2f);
        Scenes.Touch("PlayerOneOnScreenControls/Joystick", "up", new Vector2(50, 150));
        Assert.True(one.position.x < -1.2f);
        Scenes.Click("PlayerOneOnScreenControls/FireButton");
        Engine.Run(0.3f, () => Reach(one) > 0.3f);
        Assert.True(Reach(one) > 0.3f);

        // A second scene with no platform set has no on-screen controls, and the A key moves the
        // fighter instead.
        Scenes.Game(Players.Mode.Player, Players.Mode.Robot, 5);
        one = GameObject.Find("PlayerOne").transform;
        Engine.Run(5, () => Traced("plays Gong"));
        Assert.Null(GameObject.Find("OnScreenControls"));
        Hold(KeyCode.A, 0.2f);
        Assert.True(one.position.x < -1.2f);
    }

    [Fact]
    public void HelpShowsThePlatformsControls()
    {
        // Each entry is a platform, whether OnScreenControls should exist and whether
        // OnlyDesktopControls should exist in the help scene.
        foreach (var (platform, onScreen, onlyDesktop) in new[]
        {
            (RuntimePlatform.LinuxPlayer, false, true), (RuntimePlatform.WebGLPlayer, false, false), (RuntimePlatform.Android, true, true)
        })
        {
            Scenes.Help();
            // Set before the zero-length run so the help scene reads this platform when it first
            // runs.
            Application.platform = platform;
            Engine.Run(0);
            // PlatformText shows the enum name as is, such as "WebGLPlayer".
            Assert.Equal(platform.ToString(), GameObject.Find("PlatformText").GetComponent<Text>().text);
            Assert.Equal(onScreen, GameObject.Find("OnScreenControls") != null);
            Assert.Equal(onlyDesktop, GameObject.Find("OnlyDesktopControls") != null);
        }
        AssertEscapeGoesToMainMenu();
    }

    [Fact]
    public void AboutGoesBackWithEscape()
    {
        Scenes.About();
        Engine.Run(0);
        AssertEscapeGoesToMainMenu();
    }

    [Fact]
    public void GameStartsWithARingLogoAndQuieterMusic()
    {
        Scenes.Game(Players.Mode.Player, Players.Mode.Robot, 5);
        var scene = GameObject.Find("GameSceneController").GetComponent<GameSceneController>();
        Engine.Run(0.5f);
        Assert.Contains(GameObject.Find("RingLogo").GetComponent<SpriteRenderer>().sprite, scene.ringLogos);
        // GetFloat returns false for an unknown exposed parameter, so the first assert also proves
        // MusicVol exists.
        Assert.True(scene.audioMixer.GetFloat("MusicVol", out var musicVolume));
        Assert.Equal(-14, musicVolume);
        AssertEscapeGoesToMainMenu();
    }

    /// <summary>
    /// Shared end check: tapping Escape plays the click sound and asks the engine for the MainMenu
    /// scene.
    /// </summary>
    private static void AssertEscapeGoesToMainMenu()
    {
        Hold(KeyCode.Escape, 0);
        // Gives the scene one run to react to the tap before the trace and the requested scene are
        // read.
        Engine.Run(0);
        Assert.True(Traced("SoundManager plays Click"));
        Assert.Equal("MainMenu", Engine.requestedScene);
    }

    /// <summary>
    /// Presses, runs for the given seconds or until stop is true, then releases; a stop of null
    /// means the full time, and zero seconds makes a one-frame tap.
    /// </summary>
    private static void Hold(KeyCode key, float seconds, Func<bool> stop = null)
    {
        Engine.Press(key);
        Engine.Run(seconds, stop);
        Engine.Release(key);
    }

    private static bool Traced(string end)
    {
        // Matches by suffix, so "plays Gong" finds the line whatever object name comes first,
        // while "PlayerTwo plays HitHead" pins the object.
        return Engine.trace.Any(line => line.EndsWith(end));
    }

    private static int Index(string end)
    {
        // Gives the first matching line's position, or -1 when no line matches.
        return Engine.trace.FindIndex(line => line.EndsWith(end));
    }

    private static int Icons(string results, string icon)
    {
        // Enumerating a Transform yields only its direct children, so icons nested deeper are not
        // counted.
        return GameObject.Find(results).transform.Cast<Transform>().Count(t => t.gameObject.name == icon);
    }

    /// <summary>
    /// How far forward the fighter's further glove is.
    /// </summary>
    private static float Reach(Transform fighter)
    {
        // Local positions make the reach independent of where the fighter stands on the ring.
        return Math.Max(fighter.Find("RightGlove").localPosition.x, fighter.Find("LeftGlove").localPosition.x);
    }
}
