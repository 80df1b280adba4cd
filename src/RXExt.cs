using System;
using UniRx;
using UnityEngine;

public static class RXExt
{
    /// <summary>
    /// Shows the target while the source says true, hides it while it says false.
    /// </summary>
    public static IDisposable SubscribeToActive(this IObservable<bool> source, GameObject target)
    {
        return source.Subscribe(target.SetActive);
    }

    /// <summary>
    /// True while both are true; emits once both have a value.
    /// </summary>
    public static IObservable<bool> And(this IObservable<bool> a, IObservable<bool> b)
    {
        return a.CombineLatest(b, (x, y) => x && y);
    }

    /// <summary>
    /// True while either is true; emits once both have a value.
    /// </summary>
    public static IObservable<bool> Or(this IObservable<bool> a, IObservable<bool> b)
    {
        return a.CombineLatest(b, (x, y) => x || y);
    }

    /// <summary>
    /// Deactivates the object at once, so its components' OnDisable run and it leaves the screen
    /// (and FindObjectOfType), then destroys it at the end of the frame, which ends what was
    /// added to it (AddTo) with OnDestroy.
    /// </summary>
    public static void DestroyAndNotify(this GameObject go)
    {
        go.SetActive(false);
        UnityEngine.Object.Destroy(go);
    }
}
