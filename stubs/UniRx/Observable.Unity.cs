// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the frame operators
// (EveryUpdate, TimerFrame, IntervalFrame, NextFrame, DelayFrame), which count engine Steps (one
// tick per EngineHost.AfterLateUpdate), and the tie to object life (TakeUntilDestroy).
//
// Counting: a subscription made during frame F sees tick 1 at the end of F (when made outside a
// Step: at the end of the next Step). TimerFrame(n) fires on tick n+1, NextFrame on tick 2,
// EveryUpdate on ticks 2, 3, ..., IntervalFrame(n) on ticks n+1, 2n+1, ..., DelayFrame(n) sends
// each value on the (n+1)-th tick after it came.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        /// <summary>The frame counter (0, 1, 2, ...) once per frame, from the next frame on.</summary>
        public static IObservable<long> EveryUpdate() => IntervalFrame(1);

        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Create<long>(o => FrameTicker.Schedule(Math.Max(0, dueTimeFrameCount) + 1, () =>
            {
                o.OnNext(0L);
                o.OnCompleted();
            }));

        public static IObservable<long> IntervalFrame(int intervalFrameCount)
        {
            var period = Math.Max(1, intervalFrameCount);
            return Create<long>(o =>
            {
                long count = 0;
                return FrameTicker.SchedulePeriodic(period + 1, period, () => o.OnNext(count++));
            });
        }

        public static IObservable<Unit> NextFrame() =>
            Create<Unit>(o => FrameTicker.Schedule(2, () =>
            {
                o.OnNext(Unit.Default);
                o.OnCompleted();
            }));

        /// <summary>Sends each value (and the completion) frameCount frames later; errors at once.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            var ticks = Math.Max(0, frameCount) + 1;
            return Create<T>(o =>
            {
                var cancelled = false;
                var subscription = source.Subscribe(new Relay<T>(
                    v => FrameTicker.Schedule(ticks, () => { if (!cancelled) o.OnNext(v); }),
                    e => { cancelled = true; o.OnError(e); },
                    () => FrameTicker.Schedule(ticks, () => { if (!cancelled) o.OnCompleted(); })));
                return Disposable.Create(() =>
                {
                    cancelled = true;
                    subscription.Dispose();
                });
            });
        }

        /// <summary>Completes the stream when the GameObject is destroyed (at once if it is gone).</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) =>
            Rx.TakeUntil(source, DestroySignal(target));

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) =>
            TakeUntilDestroy(source, target == null ? null : target.gameObject);

        /// <summary>One Unit when the engine destroys the object (at once if it is already gone).</summary>
        static IObservable<Unit> DestroySignal(GameObject target) =>
            Create<Unit>(o =>
            {
                if (target == null)
                {
                    o.OnNext(Unit.Default);
                    o.OnCompleted();
                    return Disposable.Empty;
                }
                var active = true;
                target.OnDestroyNotify(() =>
                {
                    if (!active) return;
                    active = false;
                    o.OnNext(Unit.Default);
                    o.OnCompleted();
                });
                return Disposable.Create(() => active = false);
            });
    }
}
