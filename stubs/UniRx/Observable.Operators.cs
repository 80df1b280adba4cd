// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the instance operators of
// Observable. Most hand on to System.Reactive; time-based ones get the frame-driven scheduler.
// Written here because Rx.NET lacks them: Pairwise, ThrottleFirst, CatchIgnore, ContinueWith,
// DoOnError/DoOnCompleted/DoOnSubscribe/DoOnCancel, AsUnitObservable, the UniRx-shaped
// Publish/Replay/RefCount/Share, and the one-thread ObserveOnMainThread/SubscribeOnMainThread.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>UniRx's connectable stream (Publish/Replay).</summary>
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    public static partial class Observable
    {
        // --- projection and filtering ---
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, int, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other) => Rx.SelectMany(source, other);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector) =>
            Rx.SelectMany(source, collectionSelector, resultSelector);
        public static IObservable<TR> Cast<T, TR>(this IObservable<T> source) => Rx.Select(source, x => (TR)(object)x);
        public static IObservable<TR> OfType<T, TR>(this IObservable<T> source) => Rx.OfType<TR>(Rx.Select(source, x => (object)x));
        public static IObservable<T> Distinct<T>(this IObservable<T> source) => Rx.Distinct(source);
        public static IObservable<T> Distinct<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector) => Rx.Distinct(source, keySelector);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source, IEqualityComparer<T> comparer) => Rx.DistinctUntilChanged(source, comparer);
        public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector) => Rx.DistinctUntilChanged(source, keySelector);
        public static IObservable<T> IgnoreElements<T>(this IObservable<T> source) => Rx.IgnoreElements(source);
        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source) => Rx.DefaultIfEmpty(source);
        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source, T defaultValue) => Rx.DefaultIfEmpty(source, defaultValue);

        // --- taking and skipping ---
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> TakeLast<T>(this IObservable<T> source, int count) => Rx.TakeLast(source, count);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.SkipWhile(source, predicate);
        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.SkipUntil(source, other);
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.FirstOrDefaultAsync(source);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstOrDefaultAsync(source, predicate);
        public static IObservable<T> Last<T>(this IObservable<T> source) => Rx.LastAsync(source);
        public static IObservable<T> Last<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.LastAsync(source, predicate);
        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source) => Rx.LastOrDefaultAsync(source);

        // --- combining ---
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new IObservable<T>[seconds.Length + 1];
            all[0] = first;
            seconds.CopyTo(all, 1);
            return Rx.Merge(all);
        }

        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds)
        {
            var all = new IObservable<T>[seconds.Length + 1];
            all[0] = first;
            seconds.CopyTo(all, 1);
            return Rx.Concat(all);
        }

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, ConstantTime, value);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, params T[] values) => Rx.StartWith(source, ConstantTime, values);
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) =>
            Rx.CombineLatest(left, right, selector);
        public static IObservable<TR> CombineLatest<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, Func<T1, T2, T3, TR> resultSelector) =>
            Rx.CombineLatest(source1, source2, source3, resultSelector);
        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, IObservable<T4> source4, Func<T1, T2, T3, T4, TR> resultSelector) =>
            Rx.CombineLatest(source1, source2, source3, source4, resultSelector);
        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) =>
            Rx.Zip(left, right, selector);
        public static IObservable<TR> Zip<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, Func<T1, T2, T3, TR> resultSelector) =>
            Rx.Zip(source1, source2, source3, resultSelector);
        public static IObservable<TResult> WithLatestFrom<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) =>
            Rx.WithLatestFrom(left, right, selector);

        /// <summary>Each value with the one before it (the first value only primes).</summary>
        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source) => Pairwise(source, (p, c) => new Pair<T>(p, c));

        public static IObservable<TR> Pairwise<T, TR>(this IObservable<T> source, Func<T, T, TR> selector) =>
            Create<TR>(o =>
            {
                var has = false;
                var previous = default(T);
                return source.Subscribe(new Relay<T>(v =>
                {
                    if (!has)
                    {
                        has = true;
                        previous = v;
                        return;
                    }
                    TR result;
                    try { result = selector(previous, v); }
                    catch (Exception e) { o.OnError(e); return; }
                    previous = v;
                    o.OnNext(result);
                }, o.OnError, o.OnCompleted));
            });

        /// <summary>Subscribes to the next stream made from the source's last value once the source completes.</summary>
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) =>
            Rx.SelectMany(Rx.TakeLast(source, 1), selector);

        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, IObservable<TR> other) =>
            ContinueWith(source, _ => other);

        // --- aggregation and buffering ---
        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator) => Rx.Scan(source, accumulator);
        public static IObservable<TAcc> Scan<T, TAcc>(this IObservable<T> source, TAcc seed, Func<TAcc, T, TAcc> accumulator) => Rx.Scan(source, seed, accumulator);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Rx.Buffer(source, count);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count, int skip) => Rx.Buffer(source, count, skip);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan) => Rx.Buffer(source, timeSpan, TimeBased);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan, IScheduler scheduler) => Rx.Buffer(source, timeSpan, scheduler.ToRx());
        public static IObservable<T[]> ToArray<T>(this IObservable<T> source) => Rx.ToArray(source);
        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source) => Rx.ToList(source);

        // --- time (frame-driven scheduler) ---
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, TimeBased);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler) => Rx.Delay(source, dueTime, scheduler.ToRx());
        public static IObservable<T> DelaySubscription<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.DelaySubscription(source, dueTime, TimeBased);
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Throttle(source, dueTime, TimeBased);
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler) => Rx.Throttle(source, dueTime, scheduler.ToRx());
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) => Rx.Sample(source, interval, TimeBased);
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, TimeBased);
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler) => Rx.Timeout(source, dueTime, scheduler.ToRx());

        /// <summary>Lets a value through, then ignores values until dueTime has passed.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) =>
            ThrottleFirst(source, dueTime, Scheduler.DefaultSchedulers.TimeBasedOperations);

        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler) =>
            Create<T>(o =>
            {
                var open = true;
                var gate = new SerialDisposable();
                var subscription = source.Subscribe(new Relay<T>(v =>
                {
                    if (!open) return;
                    open = false;
                    gate.Disposable = scheduler.Schedule(dueTime, () => open = true);
                    o.OnNext(v);
                }, o.OnError, o.OnCompleted));
                return new CompositeDisposable(subscription, gate);
            });

        // --- side effects and errors ---
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => Rx.Do(source, onNext, onError);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => Rx.Do(source, onNext, onCompleted);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => Rx.Do(source, onNext, onError, onCompleted);
        public static IObservable<T> Do<T>(this IObservable<T> source, IObserver<T> observer) => Rx.Do(source, observer);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnTerminate<T>(this IObservable<T> source, Action onTerminate) => Rx.Do(source, _ => { }, _ => onTerminate(), onTerminate);

        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) =>
            Rx.Defer(() =>
            {
                onSubscribe();
                return source;
            });

        /// <summary>Calls onCancel when the subscriber disposes before the stream ended.</summary>
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel) =>
            Create<T>(o =>
            {
                var ended = false;
                var subscription = source.Subscribe(new Relay<T>(o.OnNext,
                    e => { ended = true; o.OnError(e); },
                    () => { ended = true; o.OnCompleted(); }));
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    if (!ended) onCancel();
                });
            });

        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception => Rx.Catch(source, errorHandler);

        public static IObservable<T> Catch<T>(this IObservable<T> source, IObservable<T> second) => Rx.Catch(source, second);

        /// <summary>Ends the stream quietly on any error.</summary>
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) =>
            Rx.Catch<T, Exception>(source, _ => Rx.Empty<T>());

        /// <summary>On an error of type TException: calls errorAction and ends the stream quietly.
        /// Other errors go on.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
            where TException : Exception =>
            Rx.Catch<T, TException>(source, e =>
            {
                errorAction(e);
                return Rx.Empty<T>();
            });

        public static IObservable<T> Retry<T>(this IObservable<T> source) => Rx.Retry(source);
        public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) => Rx.Retry(source, retryCount);
        public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat(source);

        // --- sharing ---
        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source) =>
            new Connectable<T>(Rx.Publish(source));
        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source, T initialValue) =>
            new Connectable<T>(Rx.Publish(source, initialValue));
        public static IConnectableObservable<T> Replay<T>(this IObservable<T> source) =>
            new Connectable<T>(Rx.Replay(source));
        public static IConnectableObservable<T> Replay<T>(this IObservable<T> source, int bufferSize) =>
            new Connectable<T>(Rx.Replay(source, bufferSize));
        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source) =>
            Rx.RefCount(((Connectable<T>)source).Inner);
        public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));

        // --- threads: everything runs on the one thread, so these leave the stream as it is ---
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => source;
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source) => source;

        sealed class Connectable<T> : IConnectableObservable<T>
        {
            public Connectable(System.Reactive.Subjects.IConnectableObservable<T> inner) { Inner = inner; }
            public System.Reactive.Subjects.IConnectableObservable<T> Inner { get; }
            public IDisposable Connect() => Inner.Connect();
            public IDisposable Subscribe(IObserver<T> observer) => Inner.Subscribe(observer);
        }
    }
}
