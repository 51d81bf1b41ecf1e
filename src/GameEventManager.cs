using System;

/// <summary>
/// Hands game events to every listener at once, in subscription order.
/// </summary>
public class GameEventManager
{
    public event Action<GameEvent> OnGameEvent;

    public void Emit(GameEventType type, object context = null, int value = 0)
    {
        Emit(new GameEvent(type, context, value));
    }

    public void Emit(GameEvent gameEvent)
    {
        var handler = OnGameEvent;
        if (handler != null)
        {
            handler(gameEvent);
        }
    }
}
