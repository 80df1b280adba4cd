// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the factory methods of
// Observable (Create, Return, Never, Throw, Defer, ToObservable, Timer, Interval, and the static
// Merge / CombineLatest forms). Timer and Interval run on the frame-driven scheduler.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);

        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory) => Rx.Defer(observableFactory);

        public static IObservable<T> Never<T>() => Rx.Never<T>();

        public static IObservable<T> Return<T>(T value) => Rx.Return(value);

        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error);

        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source);

        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, FrameScheduler.Instance);

        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, FrameScheduler.Instance);

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);

        public static IObservable<IList<T>> CombineLatest<T>(this IEnumerable<IObservable<T>> sources) => Rx.CombineLatest(sources);
    }
}
