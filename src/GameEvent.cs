/// <summary>
/// One game event: its id (a GameEventType constant), an optional context object and a number
/// (points, a count or a level number, depending on the event).
/// </summary>
public class GameEvent
{
    public int type;
    public object context;
    public int value;

    public GameEvent(int type, object context = null, int value = 0)
    {
        this.type = type;
        this.context = context;
        this.value = value;
    }

    public override string ToString()
    {
        return string.Format("GameEvent({0}, {1}, {2})", type, context, value);
    }
}
