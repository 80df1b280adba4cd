using System;
using System.Linq;
using System.Collections.Generic;
using Big;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public static class ObservableExt
{
    /// <summary>
    /// Folds the latest value of every source with combine (a sum, say); emits first once every
    /// source has a value, then on each change. No sources: a single default(T) (a sum of nothing).
    /// </summary>
    public static IObservable<T> CombineLatest<T>(this IEnumerable<IObservable<T>> sources, Func<T, T, T> combine)
    {
        var list = sources.ToList();
        return list.Count == 0 ? Observable.Return(default(T)) : list.CombineLatest().Select(values => values.Aggregate(combine));
    }

    /// <summary>
    /// A counter rolling to each new value: the first value comes at once; on each next one it
    /// waits delay seconds, then moves from the value shown to the new one over duration seconds
    /// of frames and ends exactly on it. A new value during a roll rolls on from where it is.
    /// </summary>
    public static IObservable<BigDouble> ToRollingObservable(this IObservable<BigDouble> source, float duration, float delay)
    {
        return Observable.Defer(() =>
        {
            BigDouble? shown = null;
            return source.Select(target =>
            {
                var from = shown ?? target;
                if (from == target) return Observable.Return(target);
                return Observable.Timer(TimeSpan.FromSeconds(delay))
                    .SelectMany(_ => Observable.EveryUpdate().Scan(0f, (elapsed, __) => elapsed + Time.deltaTime))
                    .TakeWhile(elapsed => elapsed < duration)
                    .Select(elapsed => from + (target - from) * (elapsed / duration))
                    .Concat(Observable.Return(target));
            })
            .Switch()
            .Do(value => shown = value);
        });
    }

    /// <summary>
    /// Presses of the button while it is interactable: a pointer down on it, or a pointer entering
    /// it while pressed (a finger sliding onto it).
    /// </summary>
    public static IObservable<Unit> ButtonDownsOrEnters(this Button button)
    {
        return button.OnPointerDownAsObservable()
            .Merge(button.OnPointerEnterAsObservable().Where(_ => Input.GetMouseButton(0)))
            .Where(_ => button.IsInteractable())
            .AsUnitObservable();
    }
}
