using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays Unity's part for one scene: builds it, feeds it timed input, runs its frames and prints
/// what a player would see and hear, until the match is decided, the time is up or the scene asks
/// for another.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Returns the word after the flag, or the fallback when the flag is absent or is the last
        // word.
        string Option(string name, string fallback)
        {
            var at = Array.IndexOf(args, name);
            return at >= 0 && at + 1 < args.Length ? args[at + 1] : fallback;
        }

        // The first word names the scene unless it is itself a flag, so "--p1 Robot" alone still
        // plays Game.
        var sceneName = args.Length > 0 && !args[0].StartsWith("--") ? args[0] : "Game";
        if (sceneName == "Help") Scenes.Help();
        else if (sceneName == "About") Scenes.About();
        else if (sceneName == "Game") Scenes.Game(Enum.Parse<Players.Mode>(Option("--p1", "Player")), Enum.Parse<Players.Mode>(Option("--p2", "Robot")), int.Parse(Option("--round", "10")));
        else throw new ArgumentException("SCENE is one of Game, Help, About");
        // The platform and editor flag are set after the scene is built and before its first
        // frame, in the same order the tests use.
        Application.platform = Enum.Parse<RuntimePlatform>(Option("--platform", Application.platform.ToString()));
        Application.isEditor = args.Contains("--editor");

        // Lines with fewer than two words or starting with "#" are skipped. The rest are sorted by
        // time, and the sort is stable, so lines with equal times keep their file order. For
        // example, "1.5 key W down" is applied once 1.5 seconds have passed.
        var input = new Queue<string[]>(Option("--input", null) is string path
            ? File.ReadAllLines(path).Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(words => words.Length > 1 && !words[0].StartsWith("#")).OrderBy(words => Number(words[0]))
            : Enumerable.Empty<string[]>());
        // Help and About have neither fighters nor ends, so both lists are empty there and no
        // status or ending is printed.
        var fighters = new[] { GameObject.Find("PlayerOne"), GameObject.Find("PlayerTwo") }.Where(f => f != null).ToList();
        var ends = new[] { GameObject.Find("GoldBelt"), GameObject.Find("NoWinner") }.Where(e => e != null).ToList();
        var audioMixer = GameObject.Find("GameSceneController")?.GetComponent<GameSceneController>().audioMixer;
        // decided stays at MaxValue until a match ending is seen.
        float nextStatus = 1, decided = float.MaxValue;

        Engine.Run(Number(Option("--seconds", "3600")), () =>
        {
            // Every line whose time has come is applied before this frame, so lines with equal
            // times land in the same frame.
            while (input.Count > 0 && Number(input.Peek()[0]) <= Time.time)
            {
                Apply(input.Dequeue());
            }
            if (Time.time >= nextStatus)
            {
                // Adding one second, rather than restarting from Time.time, keeps status lines on
                // whole seconds.
                nextStatus += 1;
                fighters.ForEach(f => Engine.Log(f.name + " at " + (Vector2)f.transform.position + " facing " + Facing(f.transform) + (f.activeSelf ? ", active" : ", inactive")));
            }
            // The time of the first ending is kept, and the run lasts one more second so whatever
            // follows the ending still gets printed.
            if (decided == float.MaxValue && Time.time > 0 && ends.Any(e => e.activeSelf)) decided = Time.time;
            return Time.time >= decided + 1;
        });

        if (Engine.requestedScene != null) Console.WriteLine(Engine.requestedScene + " was asked for; it is not part of this code, so this ends.");
        // GetFloat is false when the mixer exposes no such parameter, and then nothing is printed.
        if (audioMixer != null && audioMixer.GetFloat("MusicVol", out var musicVolume)) Console.WriteLine("MusicVol " + musicVolume);
    }

    /// <summary>
    /// One line of input: "SECONDS key KEYCODE down|up", "SECONDS touch OBJECT down|drag|up X Y" or
    /// "SECONDS click OBJECT".
    /// </summary>
    private static void Apply(string[] words)
    {
        // Any key action other than "down" releases the key. A line with an unknown second word
        // does nothing, and one with too few words throws.
        if (words[1] == "key" && words[3] == "down") Engine.Press(Enum.Parse<KeyCode>(words[2]));
        else if (words[1] == "key") Engine.Release(Enum.Parse<KeyCode>(words[2]));
        else if (words[1] == "touch") Scenes.Touch(words[2], words[3], new Vector2(Number(words[4]), Number(words[5])));
        else if (words[1] == "click") Scenes.Click(words[2]);
    }

    private static float Number(string number)
    {
        // Invariant culture makes "0.5" parse the same on every machine.
        return float.Parse(number, CultureInfo.InvariantCulture);
    }

    private static string Facing(Transform fighter)
    {
        // Rotates the fighter's right axis. An x above 0.5 means within 60 degrees of right: a 180
        // degree turn about y gives left, and a 90 degree turn about z gives up.
        var ahead = fighter.rotation * new Vector3(1, 0, 0);
        return ahead.x > 0.5f ? "right" : ahead.x < -0.5f ? "left" : ahead.y > 0 ? "up" : "down";
    }
}
