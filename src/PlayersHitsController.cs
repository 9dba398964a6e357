/*
 * Keeps the score. Each head hit on the opponent adds one point in the current round, shown in two
 * texts, and at RoundEnd the higher count wins the round and adds a win icon under that player's
 * results, while a tie adds an equal icon to both. At EndOfRounds the round-win totals decide
 * whether PlayerOneWon, PlayerTwoWon or NoWinner is raised. Points reset on FightStart, and round
 * wins and icons reset on enable.
 */
using TMPro;
using UnityEngine;

public class PlayersHitsController : MonoBehaviour
{
    public TMP_Text playerOneHitsText;
    public TMP_Text playerTwoHitsText;

    public GameObject winPrefab;
    public GameObject equalPrefab;

    public GameObject playerOneResults;
    public GameObject playerTwoResults;

    private int playerOneHitsCount, playerTwoHitsCount;
    private int playerOneRoundWins, playerTwoRoundWins;

    void OnEnable()
    {
        // Clears round wins and result icons left from a previous match.
        playerOneRoundWins = playerTwoRoundWins = 0;
        // Unity's Destroy is deferred to the end of the frame, so removing children while
        // iterating them works.
        foreach (Transform t in playerOneResults.transform)
        {
            Destroy(t.gameObject);
        }

        foreach (Transform t in playerTwoResults.transform)
        {
            Destroy(t.gameObject);
        }

        BaseEventManager<GameEvent>.StartListening(GameEvent.FightStart, OnEventFightStart);

        // A head hit on player two is a point for player one and the reverse; body-hit events are
        // not subscribed, so they never score.
        BaseEventManager<GameEvent>.StartListening(GameEvent.PlayerTwoGetHeadHit, OnEventPlayerOneGetPoint);
        BaseEventManager<GameEvent>.StartListening(GameEvent.PlayerOneGetHeadHit, OnEventPlayerTwoGetPoint);

        BaseEventManager<GameEvent>.StartListening(GameEvent.RoundEnd, OnEventRoundEnd);
        BaseEventManager<GameEvent>.StartListening(GameEvent.EndOfRounds, OnEventEndOfRounds);
    }

    private void OnDisable()
    {
        BaseEventManager<GameEvent>.StopListening(GameEvent.FightStart, OnEventFightStart);

        BaseEventManager<GameEvent>.StopListening(GameEvent.PlayerTwoGetHeadHit, OnEventPlayerOneGetPoint);
        BaseEventManager<GameEvent>.StopListening(GameEvent.PlayerOneGetHeadHit, OnEventPlayerTwoGetPoint);

        BaseEventManager<GameEvent>.StopListening(GameEvent.RoundEnd, OnEventRoundEnd);
        BaseEventManager<GameEvent>.StopListening(GameEvent.EndOfRounds, OnEventEndOfRounds);
    }

    private void Start()
    {
    }

    private void OnEventFightStart()
    {
        playerOneHitsCount = 0;
        playerOneHitsText.text = playerOneHitsCount.ToString();

        playerTwoHitsCount = 0;
        playerTwoHitsText.text = playerTwoHitsCount.ToString();
    }

    private void OnEventPlayerOneGetPoint()
    {
        playerOneHitsCount++;
        playerOneHitsText.text = playerOneHitsCount.ToString();
    }

    private void OnEventPlayerTwoGetPoint()
    {
        playerTwoHitsCount++;
        playerTwoHitsText.text = playerTwoHitsCount.ToString();
    }

    /// <summary>
    /// E.g. 3 hits to 1 adds a win icon and a round win to player one; any tie, including 0 to 0,
    /// gives both an equal icon and neither a round win.
    /// </summary>
    private void OnEventRoundEnd()
    {
        if (playerOneHitsCount > playerTwoHitsCount)
        {
            Instantiate(winPrefab, playerOneResults.transform);
            playerOneRoundWins++;
        }
        else if (playerOneHitsCount < playerTwoHitsCount)
        {
            Instantiate(winPrefab, playerTwoResults.transform);
            playerTwoRoundWins++;
        }
        else
        {
            Instantiate(equalPrefab, playerOneResults.transform);
            Instantiate(equalPrefab, playerTwoResults.transform);
        }
    }

    /// <summary>
    /// E.g. round wins 2 to 1 raise PlayerOneWon; equal totals, including 0 to 0, raise NoWinner.
    /// </summary>
    private void OnEventEndOfRounds()
    {
        if (playerOneRoundWins > playerTwoRoundWins)
        {
            BaseEventManager<GameEvent>.TriggerEvent(GameEvent.PlayerOneWon);
        }
        else if (playerOneRoundWins < playerTwoRoundWins)
        {
            BaseEventManager<GameEvent>.TriggerEvent(GameEvent.PlayerTwoWon);
        }
        else
        {
            BaseEventManager<GameEvent>.TriggerEvent(GameEvent.NoWinner);
        }
    }
}
