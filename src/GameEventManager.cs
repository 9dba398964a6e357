/// <summary>
/// Event manager keyed by GameEvent whose quit callback does nothing.
/// </summary>
public class GameEventManager : BaseEventManager<GameEvent>
{
    protected override void OnApplicationQuitCallback()
    {

    }
}
