// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the instance operators of
// Observable. Most hand on to System.Reactive; time-based ones get the frame-driven scheduler.
// Written here because Rx.NET lacks them: Pairwise, ThrottleFirst, CatchIgnore, AsUnitObservable.
using System;
using System.Collections.Generic;
using System.Linq;
using Rx = System.Reactive.Linq.Observable;
using RxScheduler = System.Reactive.Concurrency.Scheduler;

namespace UniRx
{
    public static partial class Observable
    {
        // --- projection and filtering ---
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<T> Distinct<T>(this IObservable<T> source) => Rx.Distinct(source);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector) => Rx.DistinctUntilChanged(source, keySelector);

        // --- taking and skipping ---
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);

        // --- combining ---
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Merge(seconds.Prepend(first));
        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Concat(seconds.Prepend(first));
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) =>
            Rx.CombineLatest(left, right, selector);
        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) =>
            Rx.Zip(left, right, selector);

        /// <summary>Each value with the one before it (the first value only primes).</summary>
        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source) =>
            Create<Pair<T>>(o =>
            {
                var has = false;
                var previous = default(T);
                return source.Subscribe(new Relay<T>(v =>
                {
                    var pair = new Pair<T>(previous, v);
                    previous = v;
                    if (has) o.OnNext(pair);
                    else has = true;
                }, o.OnError, o.OnCompleted));
            });

        // --- aggregation and buffering ---
        public static IObservable<TAcc> Scan<T, TAcc>(this IObservable<T> source, TAcc seed, Func<TAcc, T, TAcc> accumulator) => Rx.Scan(source, seed, accumulator);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Rx.Buffer(source, count);

        // --- time (frame-driven scheduler) ---
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, FrameScheduler.Instance);

        /// <summary>Lets a value through, then ignores values until dueTime has passed.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Create<T>(o =>
            {
                var open = true;
                return source.Subscribe(new Relay<T>(v =>
                {
                    if (!open) return;
                    open = false;
                    RxScheduler.Schedule(FrameScheduler.Instance, dueTime, () => open = true);
                    o.OnNext(v);
                }, o.OnError, o.OnCompleted));
            });

        // --- side effects and errors ---
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception => Rx.Catch(source, errorHandler);

        /// <summary>On an error of type TException: calls errorAction and ends the stream quietly.
        /// Other errors go on.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
            where TException : Exception =>
            Rx.Catch<T, TException>(source, e =>
            {
                errorAction(e);
                return Rx.Empty<T>();
            });
    }
}
