/*
 * Prepares the fight scene's on-screen controls according to platform and player modes, then
 * drives the match through GameEvent messages. OnEnable resets the round counter and subscribes
 * handlers, which OnDisable removes again. Start lowers the music, picks a ring logo and fires
 * RoundStart. Each RoundStart increments the round, shows its number, waits, plays the gong and
 * fires FightStart. Each RoundEnd either starts another round or fires EndOfRounds, and the win
 * and no-winner events show an overlay with a sound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class GameSceneController : SceneController
{
    public GameObject onScreenControls;
    public GameObject playerOneOnScreenControls;
    public GameObject playerTwoOnScreenControls;
    public GameObject ringLogo;
    public Sprite[] ringLogos;
    public GameObject round;
    public GameObject roundText;
    public GameObject noWinner;
    public GameObject goldBelt;
    public AudioMixer audioMixer;
    public AudioClip gongSound;
    public AudioClip clapsSound;
    public AudioClip buuuSound;

    private int currentRingLogo;
    private int currentRound;

    private void OnEnable()
    {
        Debug.Log("GameSceneController::OnEnable()");

        #region Controls
        var platform = Application.platform;
        // On-screen controls are kept only on Android, iPhone or in the editor, and are destroyed
        // on every other platform.
        if (!(platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer || Application.isEditor))
        {
            Debug.Log("not mobile device .. destroy on screen controls ...");
            if (onScreenControls.gameObject != null)
            {
                DestroyImmediate(onScreenControls);
            }
            Debug.Log("destroy .. done");
        }
        else
        {
            onScreenControls.SetActive(true);
            var playerOneMode = Players.instance.GetPlayerOne().mode;
            var playerTwoMode = Players.instance.GetPlayerTwo().mode;
            // Only player one is human: player one's fire button takes over the position and rect
            // layout of player two's fire button, then player two's controls are hidden.
            if (playerOneMode == Players.Mode.Player && playerTwoMode != Players.Mode.Player)
            {
                var fireButton = playerOneOnScreenControls.transform.Find("FireButton");
                var fireButtonTwo = playerTwoOnScreenControls.transform.Find("FireButton");
                fireButton.transform.position = fireButtonTwo.transform.position;
                CopyRectTransformdata(fireButtonTwo.GetComponent<RectTransform>(), fireButton.GetComponent<RectTransform>());
                SetActiveControls(playerTwoOnScreenControls, false);
            }
            else if (playerOneMode != Players.Mode.Player && playerTwoMode == Players.Mode.Player)
            {
                var joystick = playerOneOnScreenControls.transform.Find("Joystick");
                var joystick2 = playerTwoOnScreenControls.transform.Find("Joystick");
                joystick2.transform.position = joystick.transform.position;
                CopyRectTransformdata(joystick.GetComponent<RectTransform>(), joystick2.GetComponent<RectTransform>());
                SetActiveControls(playerOneOnScreenControls, false);
            }
            else if (playerOneMode != Players.Mode.Player && playerTwoMode != Players.Mode.Player)
            {
                if (onScreenControls != null)
                {
                    SetActiveControls(onScreenControls, false);
                }
            }
        }
        #endregion Controls

        // Starts at 0 so the first RoundStart raises it to 1.
        currentRound = 0;
        round.SetActive(false);
        goldBelt.SetActive(false);
        noWinner.SetActive(false);
        // Unity runs OnEnable before Start, so these listeners are registered before Start fires
        // the first RoundStart.
        GameEventManager.StartListening(GameEvent.RoundStart, OnRoundStart);
        GameEventManager.StartListening(GameEvent.RoundEnd, OnRoundEnd);
        GameEventManager.StartListening(GameEvent.PlayerOneWon, OnEventPlayerWon);
        GameEventManager.StartListening(GameEvent.PlayerTwoWon, OnEventPlayerWon);
        GameEventManager.StartListening(GameEvent.NoWinner, OnEventNoWinner);
    }

    private void OnDisable()
    {
        GameEventManager.StopListening(GameEvent.RoundStart, OnRoundStart);
        GameEventManager.StopListening(GameEvent.RoundEnd, OnRoundEnd);
        GameEventManager.StopListening(GameEvent.PlayerOneWon, OnEventPlayerWon);
        GameEventManager.StopListening(GameEvent.PlayerTwoWon, OnEventPlayerWon);
        GameEventManager.StopListening(GameEvent.NoWinner, OnEventNoWinner);
    }

    void Start()
    {
        Debug.Log("GameSceneController::Start()");
        StartCoroutine(MusicVolumeDown());
        ChangeRing();
        GameEventManager.TriggerEvent(GameEvent.RoundStart);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            GoMainMenu();
        }
    }

    public void GoMainMenu()
    {
        SoundManager.Click();
        LoadScene(SceneType.MainMenu);
    }

    public void ChangeRing()
    {
        // Random.Range with ints excludes the upper bound, so the roll is 0 to 11, wrapped onto
        // the array, e.g. with 5 logos a roll of 7 gives index 2.
        currentRingLogo = Random.Range(0, 12) % ringLogos.Length;

        ringLogo.GetComponent<SpriteRenderer>().sprite = ringLogos[currentRingLogo];
    }

    #region Events 
    private void OnEventPlayerWon()
    {
        goldBelt.SetActive(true);
        GetComponent<AudioSource>().PlayOneShot(clapsSound);
    }

    private void OnEventNoWinner()
    {
        noWinner.SetActive(true);
        GetComponent<AudioSource>().PlayOneShot(buuuSound);
    }

    private void OnRoundStart()
    {
        currentRound += 1;
        StartCoroutine(RoundNumber());
    }

    private void OnRoundEnd()
    {
        // With roundsCount 3, the ends of rounds 1 and 2 fire RoundStart, which raises the count
        // again, and the end of round 3 fires EndOfRounds.
        GameEventManager.TriggerEvent(currentRound == GameConsts.roundsCount ? GameEvent.EndOfRounds : GameEvent.RoundStart);
    }

    #endregion Events

    IEnumerator RoundNumber()
    {
        // The round number text is set before the banner becomes visible.
        roundText.GetComponent<TMP_Text>().text = currentRound.ToString();
        round.SetActive(true);
        roundText.SetActive(true);
        
        // Waits roundDelay seconds (2 by default) before the gong and FightStart, so the fight
        // begins only after the banner has been shown.
        yield return new WaitForSeconds(GameConsts.roundDelay);
        GetComponent<AudioSource>().PlayOneShot(gongSound);
        GameEventManager.TriggerEvent(GameEvent.FightStart);

        yield return null;
    }

    void CopyRectTransformdata(RectTransform source, RectTransform dest)
    {
        // Copies anchors, anchored position, size and pivot, but not rotation or scale.
        dest.anchorMin = source.anchorMin;
        dest.anchorMax = source.anchorMax;
        dest.anchoredPosition = source.anchoredPosition;
        dest.sizeDelta = source.sizeDelta;
        dest.pivot = source.pivot;
    }

    void SetActiveControls(GameObject gameObject, bool active)
    {
        gameObject.SetActive(active);
    }

    IEnumerator MusicVolumeDown()
    {
        float value;
        audioMixer.GetFloat("MusicVol", out value);
        // Lowers MusicVol one unit every 0.01 s, starting from the truncated current value and
        // ending at -14, e.g. from 0 that is 15 steps. If the value is already -15 or lower,
        // nothing is set.
        for (var i = (int)value; i > -15; i -= 1)
        {
            yield return new WaitForSeconds(0.01f);
            audioMixer.SetFloat("MusicVol", i);
        }
    }
}
