// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the frame operators
// (EveryUpdate, TimerFrame, IntervalFrame, NextFrame, DelayFrame, ObserveEveryValueChanged), which
// count engine Steps (one tick per EngineHost.AfterLateUpdate; every FrameCountType counts the same
// ticks), and the ties to object life (TakeUntilDestroy, TakeUntilDisable).
//
// Counting: a subscription made during frame F sees tick 1 at the end of F (when made outside a
// Step: at the end of the next Step). TimerFrame(n) fires on tick n+1, NextFrame on tick 2,
// EveryUpdate on ticks 2, 3, ..., IntervalFrame(n) on ticks n+1, 2n+1, ..., DelayFrame(n) sends
// each value on the (n+1)-th tick after it came.
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        /// <summary>The frame counter (0, 1, 2, ...) once per frame, from the next frame on.</summary>
        public static IObservable<long> EveryUpdate() => EveryFrame();
        public static IObservable<long> EveryFixedUpdate() => EveryFrame();
        public static IObservable<long> EveryEndOfFrame() => EveryFrame();

        static IObservable<long> EveryFrame() =>
            Create<long>(o =>
            {
                long count = 0;
                return FrameTicker.SchedulePeriodic(2, 1, () => o.OnNext(count++));
            });

        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Create<long>(o => FrameTicker.Schedule(Math.Max(0, dueTimeFrameCount) + 1, () =>
            {
                o.OnNext(0L);
                o.OnCompleted();
            }));

        public static IObservable<long> TimerFrame(int dueTimeFrameCount, int periodFrameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Create<long>(o =>
            {
                long count = 0;
                return FrameTicker.SchedulePeriodic(Math.Max(0, dueTimeFrameCount) + 1, Math.Max(1, periodFrameCount), () => o.OnNext(count++));
            });

        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            var period = Math.Max(1, intervalFrameCount);
            return TimerFrame(period, period, frameCountType);
        }

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) =>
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

        /// <summary>The property's value now and then once per frame when it changed. A source
        /// that is a UnityEngine.Object completes the stream once destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector,
            FrameCountType frameCountType = FrameCountType.Update) where TSource : class =>
            Create<TProperty>(o =>
            {
                bool Gone() => source == null || (source is UnityEngine.Object u && u == null);
                if (Gone())
                {
                    o.OnCompleted();
                    return Disposable.Empty;
                }
                var current = propertySelector(source);
                o.OnNext(current);
                return FrameTicker.SchedulePeriodic(1, 1, () =>
                {
                    if (Gone())
                    {
                        o.OnCompleted();
                        return;
                    }
                    var v = propertySelector(source);
                    if (EqualityComparer<TProperty>.Default.Equals(v, current)) return;
                    current = v;
                    o.OnNext(v);
                });
            });

        /// <summary>Completes the stream when the GameObject is destroyed (at once if it is gone).</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) =>
            Rx.TakeUntil(source, DestroySignal(target));

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) =>
            Rx.TakeUntil(source, target == null ? Return(Unit.Default) : DestroySignal(target.gameObject));

        /// <summary>Completes the stream when the component's GameObject is disabled or destroyed.</summary>
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) =>
            target == null ? Empty<T>() : Rx.TakeUntil(source, Rx.Merge(target.OnDisableAsObservable(), DestroySignal(target.gameObject)));

        /// <summary>One Unit when the engine destroys the object (at once if it is already gone).</summary>
        internal static IObservable<Unit> DestroySignal(GameObject target) =>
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
