/// <summary>
/// A change of the app's state, when it happened (UTC ticks), and the state before it (null for
/// the start). Playing: now playing (the start or a resume); pausing: from playing to paused;
/// resuming: from paused to playing.
/// </summary>
public class ApplicationStateTransition
{
    public enum State
    {
        PLAYING,
        PAUSED
    }

    public readonly State? oldState;
    public readonly State newState;
    public readonly long timestampTicks;

    public ApplicationStateTransition(State? oldState, State newState, long timestampTicks)
    {
        this.oldState = oldState;
        this.newState = newState;
        this.timestampTicks = timestampTicks;
    }

    public bool IsPlaying() => newState == State.PLAYING;

    public bool IsPausing() => oldState == State.PLAYING && newState == State.PAUSED;

    public bool IsResuming() => oldState == State.PAUSED && newState == State.PLAYING;
}
