using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The app's state: the last transition between playing and paused (none before the start), and
/// the operations the game waits for.
/// </summary>
public class ApplicationStateService
{
    [Inject]
    private TimeService timeService;

    /// <summary>
    /// The last state transition; HasValue is false until the start.
    /// </summary>
    public ReactiveProperty<ApplicationStateTransition> StateTransition = Observable.Never<ApplicationStateTransition>().ToReactiveProperty();

    public ReactiveCollection<LoadingOperation> LoadingOperations = new ReactiveCollection<LoadingOperation>();

    /// <summary>
    /// The start: the app is now playing.
    /// </summary>
    public void HandleStart()
    {
        ChangeState(ApplicationStateTransition.State.PLAYING);
    }

    /// <summary>
    /// The engine's pause and focus messages reach the service through a listener in the scene.
    /// </summary>
    [Inject]
    private void AddListener()
    {
        new GameObject("ApplicationStateListener").AddComponent<ApplicationStateListener>().service = this;
    }

    /// <summary>
    /// The app went to the background or lost focus (paused) or came back (not paused).
    /// </summary>
    public void HandlePause(bool paused)
    {
        ChangeState(paused ? ApplicationStateTransition.State.PAUSED : ApplicationStateTransition.State.PLAYING);
    }

    /// <summary>
    /// Publishes a transition to newState from the current state; a state that does not change
    /// publishes nothing.
    /// </summary>
    private void ChangeState(ApplicationStateTransition.State newState)
    {
        ApplicationStateTransition.State? oldState = StateTransition.HasValue ? StateTransition.Value.newState : (ApplicationStateTransition.State?)null;
        if (oldState == newState)
        {
            return;
        }
        StateTransition.Value = new ApplicationStateTransition(oldState, newState, timeService.NowTicks());
    }
}
