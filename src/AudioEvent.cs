/// <summary>
/// A request to the audio engine: play or stop the named event, or set its value (a volume,
/// 0 to 1).
/// </summary>
public class AudioEvent
{
    public readonly string eventName;
    public readonly AUDIOEVENTACTION action;
    public readonly float value;

    public AudioEvent(string eventName, AUDIOEVENTACTION action)
    {
        this.eventName = eventName;
        this.action = action;
    }

    public AudioEvent(string eventName, float value)
    {
        this.eventName = eventName;
        action = AUDIOEVENTACTION.SetValue;
        this.value = value;
    }
}
