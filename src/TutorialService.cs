using System.Collections.Generic;
using UniRx;
using Zenject;

/// <summary>
/// The tutorial's steps: their names, the player's step (PlayerData.TutorialStep) and the
/// completion flags that gate the screens.
/// </summary>
public class TutorialService
{
    [Inject]
    private PlayerData player;

    /// <summary>
    /// Step names, indexed by step number.
    /// </summary>
    public List<string> TutorialData = new List<string>();

    public ReactiveProperty<bool> InitialTutorialComplete = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> PlayerGoalsTutorialComplete = new ReactiveProperty<bool>(false);

    public void NextTutorialStep()
    {
        player.TutorialStep.Value++;
    }

    public void SkipAllTutorials()
    {
    }
}
