/*
 * Shows a mm:ss countdown for one round, starting on FightStart with the period from Players, and
 * when the elapsed seconds pass that period it clears the text and raises RoundEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TimeController : MonoBehaviour
{
    private System.DateTime startTime;
    private int roundTimePeriod;

    void OnEnable()
    {
        roundTimePeriod = Players.instance.GetOneRoundTimePeriod();

        this.gameObject.GetComponent<TMP_Text>().text = "";

        BaseEventManager<GameEvent>.StartListening(GameEvent.FightStart, OnFightStart);
    }

    private void OnDisable()
    {
        BaseEventManager<GameEvent>.StopListening(GameEvent.FightStart, OnFightStart);
    }

    private void OnFightStart()
    {
        UpdateTimeText(roundTimePeriod);
        StartCoroutine(TimerCoroutine());
    }

    private void UpdateTimeText(int seconds)
    {
        System.TimeSpan t = System.TimeSpan.FromSeconds(seconds);
        this.gameObject.GetComponent<TMP_Text>().text = t.ToString(@"mm\:ss");
    }

    /// <summary>
    /// Elapsed time is wall-clock DateTime, checked every 0.1 s, so time scale does not slow it.
    /// With a 60 s period the loop still runs at 60 elapsed seconds, showing 00:00, and exits at
    /// 61, so the round lasts about 61 s.
    /// </summary>
    private IEnumerator TimerCoroutine()
    {
        startTime = System.DateTime.Now;

        int seconds = 0;
        do
        {
            UpdateTimeText(roundTimePeriod - seconds);

            yield return new WaitForSeconds(.1f);

            var diff = System.DateTime.Now - startTime;
            seconds = (int) diff.TotalSeconds;
        } while (seconds <= roundTimePeriod);
        
        this.gameObject.GetComponent<TMP_Text>().text = "";

        BaseEventManager<GameEvent>.TriggerEvent(GameEvent.RoundEnd);
    }
}
