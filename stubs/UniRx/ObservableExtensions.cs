// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ObservableExtensions,
// the Subscribe overloads with delegates. An exception thrown by onNext is handed to
// EngineHost.ReportException and the subscription goes on (Unity logs it and the stream lives on);
// an error reaching a Subscribe without onError is rethrown, as UniRx does.
using System;

namespace UniRx
{
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source) =>
            source.Subscribe(new Subscriber<T>(null, null));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new Subscriber<T>(onNext, null));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            source.Subscribe(new Subscriber<T>(onNext, onError));
    }
}
