using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes from its real classes as the Unity scenes hold them, and hands touches
/// and clicks to their objects as Unity's event system would. Art and sounds are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The sprites of PlayerController.allFrames, in the order that TransitionManager's header gives.
    /// </summary>
    private static readonly string[] frames = { "Idle", "RightPunch1", "RightPunch2", "RightPunch3", "LeftPunch1", "LeftPunch2", "LeftPunch3", "Hit1", "Hit2" };

    /// <summary>
    /// Objects are made in the order that their listeners must run in: on RoundEnd the hit counter
    /// decides the round and the fighters reset before GameSceneController moves on.
    /// </summary>
    public static void Game(Players.Mode playerOne, Players.Mode playerTwo, int roundSeconds)
    {
        Engine.NewScene();
        var players = Make("Players").AddComponent<Players>();
        players.playerOne = new Players.Player { mode = playerOne, character = Players.Characters.WhiteBlackShorts, glovesColor = new Color(1, 0, 0, 1) };
        players.playerTwo = new Players.Player { mode = playerTwo, character = Players.Characters.BlackWhiteShorts, glovesColor = new Color(0, 0, 1, 1) };
        players.oneRoundTimePeriod = roundSeconds;
        AddSoundManager();
        Make("GameEventManager").AddComponent<GameEventManager>();

        var hits = Make("PlayersHits").AddComponent<PlayersHitsController>();
        hits.playerOneHitsText = Make("PlayerOneHits", hits.transform).AddComponent<TMP_Text>();
        hits.playerTwoHitsText = Make("PlayerTwoHits", hits.transform).AddComponent<TMP_Text>();
        hits.playerOneResults = Make("PlayerOneResults", hits.transform);
        hits.playerTwoResults = Make("PlayerTwoResults", hits.transform);
        hits.winPrefab = Icon("WinIcon");
        hits.equalPrefab = Icon("EqualIcon");

        // A glove lines up with the other's head when the two stand one unit apart vertically.
        var one = Fighter("PlayerOne", true, -1, -0.5f);
        var two = Fighter("PlayerTwo", false, 1, 0.5f);
        one.otherPlayer = two.transform;
        two.otherPlayer = one.transform;

        var timer = Make("Timer");
        timer.AddComponent<TMP_Text>();
        timer.AddComponent<TimeController>();

        var controls = Make("OnScreenControls", null, 0, 0, true);
        var controlsOne = Controls("PlayerOneOnScreenControls", controls.transform, 150, 450, one);
        var controlsTwo = Controls("PlayerTwoOnScreenControls", controls.transform, 1770, 1470, two);

        var ringLogo = Make("RingLogo");
        ringLogo.AddComponent<SpriteRenderer>();
        var round = Make("Round");
        var roundText = Make("RoundText", round.transform);
        roundText.AddComponent<TMP_Text>();
        var audioMixer = new AudioMixer { name = "AudioMixer" };
        audioMixer.SetFloat("MusicVol", 0);

        var sceneObject = Make("GameSceneController");
        sceneObject.AddComponent<AudioSource>();
        var scene = sceneObject.AddComponent<GameSceneController>();
        scene.onScreenControls = controls;
        scene.playerOneOnScreenControls = controlsOne;
        scene.playerTwoOnScreenControls = controlsTwo;
        scene.ringLogo = ringLogo;
        scene.ringLogos = Enumerable.Range(1, 5).Select(n => new Sprite { name = "RingLogo" + n }).ToArray();
        scene.round = round;
        scene.roundText = roundText;
        scene.noWinner = Make("NoWinner");
        scene.goldBelt = Make("GoldBelt");
        scene.audioMixer = audioMixer;
        scene.gongSound = new AudioClip { name = "Gong" };
        scene.clapsSound = new AudioClip { name = "Claps" };
        scene.buuuSound = new AudioClip { name = "Boo" };
    }

    public static void Help()
    {
        Engine.NewScene();
        AddSoundManager();
        var help = Make("HelpSceneController").AddComponent<HelpSceneController>();
        help.onScreenControls = Make("OnScreenControls");
        help.onlyDesktopControls = Make("OnlyDesktopControls");
        help.platformText = Make("PlatformText").AddComponent<Text>();
    }

    public static void About()
    {
        Engine.NewScene();
        AddSoundManager();
        Make("AboutSceneController").AddComponent<AboutSceneController>();
    }

    /// <summary>
    /// A pointer going down, dragging or going up at a screen point on an active object.
    /// </summary>
    public static void Touch(string path, string phase, Vector2 position)
    {
        var target = GameObject.Find(path);
        if (target == null || !target.activeInHierarchy) return;
        var eventData = new PointerEventData { position = position };
        if (phase == "down") target.GetComponent<IPointerDownHandler>()?.OnPointerDown(eventData);
        if (phase == "drag") target.GetComponent<IDragHandler>()?.OnDrag(eventData);
        if (phase == "up") target.GetComponent<IPointerUpHandler>()?.OnPointerUp(eventData);
    }

    public static void Click(string path)
    {
        var target = GameObject.Find(path);
        if (target != null && target.activeInHierarchy) target.GetComponent<Button>().onClick.Invoke();
    }

    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, bool rect = false)
    {
        var made = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        made.transform.parent = parent;
        made.transform.localPosition = new Vector3(x, y, 0);
        return made;
    }

    private static void AddSoundManager()
    {
        var sound = Make("SoundManager");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundManager>().clickSound = new AudioClip { name = "Click" };
    }

    private static GameObject Icon(string name)
    {
        var icon = Make(name);
        icon.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        return icon;
    }

    /// <summary>
    /// A fighter facing the other, its head collider at its centre and its gloves to either side
    /// ahead of it; a full punch reaches a head a short step ahead.
    /// </summary>
    private static PlayerController Fighter(string name, bool playerOne, float x, float y)
    {
        var body = Make(name, null, x, y);
        body.transform.rotation = Quaternion.Euler(0, 0, playerOne ? 0 : 180);
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<Rigidbody2D>();
        body.AddComponent<AudioSource>();
        Make("RightGlove", body.transform, 0.3f, -0.8f).AddComponent<SpriteRenderer>();
        Make("LeftGlove", body.transform, 0.3f, 0.8f).AddComponent<SpriteRenderer>();
        Make("ColliderHead", body.transform).AddComponent<CircleCollider2D>().radius = 0.4f;
        Make("ColliderRightGlove", body.transform, 0.3f, -0.8f).AddComponent<CircleCollider2D>().radius = 0.25f;
        Make("ColliderLeftGlove", body.transform, 0.3f, 0.8f).AddComponent<CircleCollider2D>().radius = 0.25f;

        var fighter = body.AddComponent<PlayerController>();
        fighter.playerOne = playerOne;
        fighter.allFrames = frames.Select(frame => new Sprite { name = name + frame }).ToArray();
        fighter.hitHeadSound = new AudioClip { name = "HitHead" };
        fighter.hitBodySounds = new[] { new AudioClip { name = "HitBody" } };
        fighter.groanSounds = new[] { new AudioClip { name = "Groan" } };
        return fighter;
    }

    /// <summary>
    /// One fighter's set: a joystick with its background, and a fire button that punches.
    /// </summary>
    private static GameObject Controls(string name, Transform parent, float joystickX, float fireButtonX, PlayerController fighter)
    {
        var set = Make(name, parent, 0, 0, true);
        var joystick = Make("Joystick", set.transform, joystickX, 150, true).AddComponent<FixedJoystick>();
        joystick.background = (RectTransform)Make("Background", joystick.transform, 0, 0, true).transform;
        joystick.background.sizeDelta = new Vector2(200, 200);
        fighter.joystick = joystick;
        Make("FireButton", set.transform, fireButtonX, 150, true).AddComponent<Button>().onClick.AddListener(fighter.OnPunch);
        return set;
    }
}
