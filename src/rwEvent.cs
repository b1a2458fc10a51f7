/// <summary>
/// The running count of one kind of event for one player profile: this game's total, the
/// lifetime total (saved with the profile) and when it last happened.
/// </summary>
public class rwEvent
{
    private rwEventType eventType;
    private long gameTotal;
    private long lifetimeTotal;
    private float lastOccurrenceTime;
    private bool hasOccurred;

    public rwEvent(rwEventType type)
    {
        eventType = type;
    }

    public rwEventType EventType
    {
        get { return eventType; }
    }

    public long GetGameTotal()
    {
        return gameTotal;
    }

    public long GetLifetimeTotal()
    {
        return lifetimeTotal;
    }

    public bool HasOccurred
    {
        get { return hasOccurred; }
    }

    public float LastOccurrenceTime
    {
        get { return lastOccurrenceTime; }
    }

    // counts toward both this game and the lifetime total
    public void Increment(int amount, float time)
    {
        gameTotal += amount;
        lifetimeTotal += amount;
        lastOccurrenceTime = time;
        hasOccurred = true;
    }

    // a loaded profile starts a fresh game with its saved lifetime total
    public void Load(long savedLifetimeTotal)
    {
        lifetimeTotal = savedLifetimeTotal;
        gameTotal = 0;
        hasOccurred = false;
    }
}
