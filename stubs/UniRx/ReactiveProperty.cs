// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ReactiveProperty<T> and
// its named kinds (Int/Long/Float/Double/String/BoolReactiveProperty), ReadOnlyReactiveProperty<T>
// and ToReactiveProperty / ToReadOnlyReactiveProperty (which return the classes, as UniRx 5 does).
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    /// <summary>A value that is also a stream. A new subscriber gets the current value when the
    /// property has one; setting Value notifies only when it changes (the first value from a source
    /// always notifies); SetValueAndForceNotify always notifies. One made from a source has no value
    /// until the source sends one. Dispose completes the subscribers.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        T value;
        bool hasValue;
        bool isDisposed;
        IDisposable sourceConnection;
        [NonSerialized] readonly ObserverList<T> observers = new ObserverList<T>();

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
            hasValue = true;
        }

        public ReactiveProperty(IObservable<T> source)
        {
            sourceConnection = source.Subscribe(new Relay<T>(v => Value = v, RaiseError, () => { }));
        }

        public ReactiveProperty(IObservable<T> source, T initialValue)
        {
            value = initialValue;
            hasValue = true;
            sourceConnection = source.Subscribe(new Relay<T>(v => Value = v, RaiseError, () => { }));
        }

        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public bool HasValue => hasValue;

        public T Value
        {
            get => value;
            set
            {
                if (hasValue && EqualityComparer.Equals(this.value, value)) return;
                this.value = value;
                hasValue = true;
                if (!isDisposed) observers.OnNext(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            hasValue = true;
            if (!isDisposed) observers.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            // What the observer throws here is reported, not thrown: System.Reactive's operators
            // swallow exceptions thrown by a source's Subscribe.
            if (isDisposed)
            {
                UniRxHost.Guard(observer.OnCompleted);
                return Disposable.Empty;
            }
            if (hasValue) UniRxHost.Guard(() => observer.OnNext(value));
            return observers.Add(observer);
        }

        void RaiseError(Exception error)
        {
            if (!isDisposed) observers.OnError(error);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;
            isDisposed = true;
            sourceConnection?.Dispose();
            sourceConnection = null;
            observers.OnCompleted();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    /// <summary>A ReactiveProperty that can only be read; it follows its source.</summary>
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        readonly ReactiveProperty<T> inner;

        public ReadOnlyReactiveProperty(IObservable<T> source) { inner = new ReactiveProperty<T>(source); }
        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue) { inner = new ReactiveProperty<T>(source, initialValue); }

        public T Value => inner.Value;
        public bool HasValue => inner.HasValue;
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
        public override string ToString() => inner.ToString();
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class LongReactiveProperty : ReactiveProperty<long>
    {
        public LongReactiveProperty() { }
        public LongReactiveProperty(long initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class DoubleReactiveProperty : ReactiveProperty<double>
    {
        public DoubleReactiveProperty() { }
        public DoubleReactiveProperty(double initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    public static class ReactivePropertyExtensions
    {
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) =>
            new ReactiveProperty<T>(source);

        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source, T initialValue) =>
            new ReactiveProperty<T>(source, initialValue);

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) =>
            new ReadOnlyReactiveProperty<T>(source);

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue) =>
            new ReadOnlyReactiveProperty<T>(source, initialValue);
    }
}
