// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ISubject<T>, Subject<T>,
// BehaviorSubject<T>, ReplaySubject<T>, and the internal observer helpers used by the stand-in.
using System;
using System.Runtime.ExceptionServices;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    public interface ISubject<TSource, TResult> : IObserver<TSource>, IObservable<TResult> { }

    public interface ISubject<T> : ISubject<T, T>, IObserver<T>, IObservable<T> { }

    /// <summary>A hot stream: what is sent with OnNext goes to the current subscribers. After
    /// OnCompleted/OnError, late subscribers get that end at once.</summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        readonly ObserverList<T> observers = new ObserverList<T>();
        bool stopped;
        Exception error;
        bool disposed;

        public bool HasObservers => observers.Count > 0;

        public void OnNext(T value)
        {
            ThrowIfDisposed();
            if (!stopped) observers.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (error == null) throw new ArgumentNullException(nameof(error));
            ThrowIfDisposed();
            if (stopped) return;
            stopped = true;
            this.error = error;
            observers.OnError(error);
        }

        public void OnCompleted()
        {
            ThrowIfDisposed();
            if (stopped) return;
            stopped = true;
            observers.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            ThrowIfDisposed();
            if (stopped)
            {
                // Reported, not thrown (see ReactiveProperty.Subscribe).
                if (error != null) UniRxHost.Guard(() => observer.OnError(error));
                else UniRxHost.Guard(observer.OnCompleted);
                return Disposable.Empty;
            }
            return observers.Add(observer);
        }

        public void Dispose()
        {
            disposed = true;
            observers.Clear();
        }

        void ThrowIfDisposed()
        {
            if (disposed) throw new ObjectDisposedException(nameof(Subject<T>));
        }
    }

    internal static class Subject
    {
        /// <summary>Completes and drops a lazily made subject (used by the reactive collections' Dispose).</summary>
        internal static void Complete<T>(ref Subject<T> field)
        {
            var subject = field;
            field = null;
            if (subject == null) return;
            subject.OnCompleted();
            subject.Dispose();
        }
    }

    /// <summary>A subject that keeps its latest value and sends it to each new subscriber.</summary>
    public sealed class BehaviorSubject<T> : ISubject<T>, IDisposable
    {
        readonly RxSubjects.BehaviorSubject<T> inner;

        public BehaviorSubject(T defaultValue) { inner = new RxSubjects.BehaviorSubject<T>(defaultValue); }

        public T Value => inner.Value;
        public bool HasObservers => inner.HasObservers;
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    /// <summary>A subject that replays what it got (all of it, or the last bufferSize values).</summary>
    public sealed class ReplaySubject<T> : ISubject<T>, IDisposable
    {
        readonly RxSubjects.ReplaySubject<T> inner;

        public ReplaySubject() { inner = new RxSubjects.ReplaySubject<T>(); }
        public ReplaySubject(int bufferSize) { inner = new RxSubjects.ReplaySubject<T>(bufferSize); }

        public bool HasObservers => inner.HasObservers;
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    /// <summary>The observers of a hot source. A snapshot is notified; observers removed meanwhile
    /// are skipped. OnError/OnCompleted empty the list.</summary>
    internal sealed class ObserverList<T>
    {
        Entry[] entries = Array.Empty<Entry>();

        public int Count => entries.Length;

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
            foreach (var e in TakeAll())
                if (!e.Removed) e.Observer.OnError(error);
        }

        public void OnCompleted()
        {
            foreach (var e in TakeAll())
                if (!e.Removed) e.Observer.OnCompleted();
        }

        public void Clear() => entries = Array.Empty<Entry>();

        Entry[] TakeAll()
        {
            var all = entries;
            entries = Array.Empty<Entry>();
            return all;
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
        readonly Action onCompleted;
        bool stopped;

        public Subscriber(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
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
                UniRxHost.Report(e);
            }
        }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            if (onError == null) ExceptionDispatchInfo.Capture(error).Throw();
            onError(error);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            onCompleted?.Invoke();
        }
    }
}
