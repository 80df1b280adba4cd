using System;
using UniRx;
using UnityEngine;

/// <summary>
/// The stream's backdrop, which follows the player's location.
/// </summary>
public class BackdropController : MonoBehaviour
{
    /// <summary>
    /// The location whose backdrop is shown (backdrops are named "BG_" + location).
    /// </summary>
    public IObservable<string> ResolvedLocation
    {
        get { return Observable.Never<string>(); }
    }
}
