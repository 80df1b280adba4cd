using System;
using UniRx;

/// <summary>
/// The player's sessions: whether this is a new player and the time played.
/// </summary>
public class SessionService
{
    public IObservable<bool> newUser = Observable.Never<bool>();

    public long TicksInCurrentSession()
    {
        return 0L;
    }

    public long TicksPlayedInLifetime()
    {
        return 0L;
    }

    public long TicksSinceLastSave()
    {
        return 0L;
    }
}
