using UnityEngine;

/// <summary>
/// The match settings: who fights on each side, and how long a round lasts.
/// </summary>
public class Players : MonoBehaviour
{
    public enum Mode
    {
        Player,
        Robot
    }

    public enum Characters
    {
        WhiteBlackShorts,
        BlackWhiteShorts
    }

    /// <summary>
    /// Serializable lets Unity show and save each side's fields in the inspector.
    /// </summary>
    [System.Serializable]
    public class Player
    {
        public Mode mode;
        public Characters character;
        public Color glovesColor;
    }

    /// <summary>
    /// Each Awake overwrites this, so it holds the last Players to wake.
    /// </summary>
    public static Players instance;

    public Player playerOne = new Player();
    public Player playerTwo = new Player();
    [Tooltip("length of one round in seconds")] public int oneRoundTimePeriod = 30;

    void Awake()
    {
        instance = this;
    }

    public Player GetPlayerOne()
    {
        return playerOne;
    }

    public Player GetPlayerTwo()
    {
        return playerTwo;
    }

    public int GetOneRoundTimePeriod()
    {
        return oneRoundTimePeriod;
    }
}
