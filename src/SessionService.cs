using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's sessions: whether this is a new player and the time played. Each transition into
/// playing (the start or a resume) starts a session; each pause adds the session to the time played.
/// </summary>
public class SessionService : IInitializable
{
    [Inject]
    private PlayerData player;
    [Inject]
    private ApplicationStateService applicationStateService;
    [Inject]
    private TimeService timeService;
    [Inject(Id = "Root")]
    private GameObject root;

    /// <summary>
    /// At the start: true for a player that was never saved.
    /// </summary>
    public IObservable<bool> newUser
    {
        get { return applicationStateService.StateTransition.Where(t => t.oldState == null).Select(_ => player.LastSaved == 0); }
    }

    public void Initialize()
    {
        applicationStateService.StateTransition.Where(t => t.IsPlaying()).Subscribe(t =>
        {
            player.LastSessionStart.Value = t.timestampTicks;
            player.DaysRetained.Value = (int)TimeSpan.FromTicks(t.timestampTicks - player.InstallTime).TotalDays;
            player.SessionNumber.Value++;
        }).AddTo(root);
        applicationStateService.StateTransition.Where(t => t.IsPausing()).Subscribe(t =>
        {
            player.TicksPlayed += t.timestampTicks - player.LastSessionStart.Value;
        }).AddTo(root);
    }

    public long TicksInCurrentSession()
    {
        return timeService.NowTicks() - player.LastSessionStart.Value;
    }

    public long TicksPlayedInLifetime()
    {
        return player.TicksPlayed + TicksInCurrentSession();
    }

    /// <summary>
    /// Zero before the first save.
    /// </summary>
    public long TicksSinceLastSave()
    {
        return player.LastSaved > 0 ? timeService.NowTicks() - player.LastSaved : 0L;
    }
}
