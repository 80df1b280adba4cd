using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The stream's backdrop, which follows the player's location.
/// </summary>
public class BackdropController : MonoBehaviour
{
    [Inject] PlayerData player;

    /// <summary>
    /// The location whose backdrop is shown (backdrops are named "BG_" + location): the player's
    /// location once set, each change once.
    /// </summary>
    public IObservable<string> ResolvedLocation
    {
        get { return player.Location.Where(l => !string.IsNullOrEmpty(l)).DistinctUntilChanged(); }
    }
}
