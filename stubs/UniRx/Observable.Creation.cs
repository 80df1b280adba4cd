// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the factory methods of
// Observable (Create, Return, Never, Empty, Throw, Defer, Range, Start, Timer, Interval, and the
// static Merge / Concat / CombineLatest / Zip / WhenAll forms). Time-based ones run on the
// frame-driven Scheduler.MainThread unless given another scheduler.
using System;
using System.Collections.Generic;
using System.Linq;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        static System.Reactive.Concurrency.IScheduler TimeBased => Scheduler.DefaultSchedulers.TimeBasedOperations.ToRx();
        static System.Reactive.Concurrency.IScheduler ConstantTime => Scheduler.DefaultSchedulers.ConstantTimeOperations.ToRx();
        static System.Reactive.Concurrency.IScheduler Iteration => Scheduler.DefaultSchedulers.Iteration.ToRx();

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) =>
            Rx.Create<T>(o => subscribe(o) ?? Disposable.Empty);

        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory) => Rx.Defer(observableFactory);

        public static IObservable<T> Empty<T>() => Rx.Empty<T>(ConstantTime);

        public static IObservable<T> Never<T>() => Rx.Never<T>();

        public static IObservable<T> Return<T>(T value) => Rx.Return(value, ConstantTime);

        public static IObservable<Unit> ReturnUnit() => Return(Unit.Default);

        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error, ConstantTime);

        public static IObservable<int> Range(int start, int count) => Rx.Range(start, count, Iteration);

        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source, Iteration);

        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source, IScheduler scheduler) =>
            Rx.ToObservable(source, scheduler.ToRx());

        /// <summary>Runs the function on the frame scheduler (next frame) and sends its result.</summary>
        public static IObservable<T> Start<T>(Func<T> function) => Rx.Start(function, TimeBased);

        public static IObservable<Unit> Start(Action action) =>
            Rx.Start(() => { action(); return Unit.Default; }, TimeBased);

        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, TimeBased);

        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler) => Rx.Timer(dueTime, scheduler.ToRx());

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Rx.Timer(dueTime, period, TimeBased);

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period, IScheduler scheduler) =>
            Rx.Timer(dueTime, period, scheduler.ToRx());

        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, TimeBased);

        public static IObservable<long> Interval(TimeSpan period, IScheduler scheduler) => Rx.Interval(period, scheduler.ToRx());

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);

        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);

        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) => Rx.Merge(sources);

        public static IObservable<T> Concat<T>(params IObservable<T>[] sources) => Rx.Concat(sources);

        public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources) => Rx.Concat(sources);

        public static IObservable<T> Concat<T>(this IObservable<IObservable<T>> sources) => Rx.Concat(sources);

        public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources) => Rx.CombineLatest(sources);

        public static IObservable<IList<T>> CombineLatest<T>(this IEnumerable<IObservable<T>> sources) => Rx.CombineLatest(sources);

        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) => Rx.Zip(sources);

        public static IObservable<IList<T>> Zip<T>(this IEnumerable<IObservable<T>> sources) => Rx.Zip(sources);

        /// <summary>When every source has completed, their last values (empty sources give default).</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) => WhenAll((IEnumerable<IObservable<T>>)sources);

        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources)
        {
            var list = sources.ToArray();
            if (list.Length == 0) return Return(Array.Empty<T>());
            return Rx.Select(Rx.Zip(list.Select(s => Rx.LastOrDefaultAsync(s))), values => values.ToArray());
        }

        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) =>
            Rx.Select(WhenAll((IEnumerable<IObservable<Unit>>)sources), _ => Unit.Default);
    }
}
