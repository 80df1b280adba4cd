// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): Subject<T>, and the
// internal observer helpers used by the stand-in.
using System;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    /// <summary>A hot stream: what is sent with OnNext goes to the current subscribers.</summary>
    public sealed class Subject<T> : IObservable<T>
    {
        readonly ObserverList<T> observers = new ObserverList<T>();

        public void OnNext(T value) => observers.OnNext(value);

        public IDisposable Subscribe(IObserver<T> observer) => observers.Add(observer);
    }

    /// <summary>The observers of a hot source. A snapshot is notified; observers removed meanwhile
    /// are skipped. OnError empties the list.</summary>
    internal sealed class ObserverList<T>
    {
        Entry[] entries = Array.Empty<Entry>();

        public IDisposable Add(IObserver<T> observer)
        {
            var e = new Entry(this, observer);
            var copy = new Entry[entries.Length + 1];
            Array.Copy(entries, copy, entries.Length);
            copy[entries.Length] = e;
            entries = copy;
            return e;
        }

        void Remove(Entry e)
        {
            var i = Array.IndexOf(entries, e);
            if (i < 0) return;
            var copy = new Entry[entries.Length - 1];
            Array.Copy(entries, 0, copy, 0, i);
            Array.Copy(entries, i + 1, copy, i, entries.Length - i - 1);
            entries = copy;
        }

        public void OnNext(T value)
        {
            foreach (var e in entries)
                if (!e.Removed) e.Observer.OnNext(value);
        }

        public void OnError(Exception error)
        {
            var all = entries;
            entries = Array.Empty<Entry>();
            foreach (var e in all)
                if (!e.Removed) e.Observer.OnError(error);
        }

        sealed class Entry : IDisposable
        {
            readonly ObserverList<T> owner;
            public readonly IObserver<T> Observer;
            public bool Removed;

            public Entry(ObserverList<T> owner, IObserver<T> observer)
            {
                this.owner = owner;
                Observer = observer;
            }

            public void Dispose()
            {
                if (Removed) return;
                Removed = true;
                owner.Remove(this);
            }
        }
    }

    /// <summary>An observer made of delegates, used inside operators (exceptions pass through).</summary>
    internal sealed class Relay<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;

        public Relay(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) => onError(error);
        public void OnCompleted() => onCompleted();
    }

    /// <summary>The observer behind ObservableExtensions.Subscribe. An exception thrown by onNext is
    /// handed to the engine's exception report and the subscription stays (as in Unity, where it
    /// is logged and the stream goes on). Without onError an error is rethrown, as UniRx does.</summary>
    internal sealed class Subscriber<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        bool stopped;

        public Subscriber(Action<T> onNext, Action<Exception> onError)
        {
            this.onNext = onNext;
            this.onError = onError;
        }

        public void OnNext(T value)
        {
            if (stopped) return;
            try
            {
                onNext?.Invoke(value);
            }
            catch (Exception e)
            {
                EngineHost.ReportException(e);
            }
        }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            if (onError == null) ExceptionDispatchInfo.Capture(error).Throw();
            onError(error);
        }

        public void OnCompleted() => stopped = true;
    }
}
