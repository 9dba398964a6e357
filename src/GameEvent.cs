/// <summary>
/// The events of a match, raised and listened to through GameEventManager.
/// </summary>
public enum GameEvent
{
    RoundStart,
    FightStart,
    RoundEnd,
    EndOfRounds,
    PlayerOneGetHeadHit,
    PlayerTwoGetHeadHit,
    PlayerOneGetBodyHit,
    PlayerTwoGetBodyHit,
    PlayerOneWon,
    PlayerTwoWon,
    NoWinner
}
