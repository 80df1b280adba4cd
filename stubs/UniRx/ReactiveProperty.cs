// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ReactiveProperty<T> and
// its named kinds (Int/Long/Float/String/BoolReactiveProperty), ReadOnlyReactiveProperty<T>
// and ToReactiveProperty / ToReadOnlyReactiveProperty (which return the classes, as UniRx 5 does).
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>A value that is also a stream. A new subscriber gets the current value when the
    /// property has one; setting Value notifies only when it changes (the first value from a source
    /// always notifies); SetValueAndForceNotify always notifies. One made from a source has no value
    /// until the source sends one; Dispose ends its subscription to the source.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        T value;
        bool hasValue;
        [NonSerialized] readonly IDisposable sourceSubscription;
        [NonSerialized] readonly ObserverList<T> observers = new ObserverList<T>();

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
            hasValue = true;
        }

        public ReactiveProperty(IObservable<T> source)
        {
            sourceSubscription = source.Subscribe(new Relay<T>(v => Value = v, observers.OnError, () => { }));
        }

        public void Dispose() => sourceSubscription?.Dispose();

        public bool HasValue => hasValue;

        public T Value
        {
            get => value;
            set
            {
                if (hasValue && EqualityComparer<T>.Default.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            hasValue = true;
            observers.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // What the observer throws here is reported, not thrown: System.Reactive's operators
            // swallow exceptions thrown by a source's Subscribe.
            if (hasValue) UniRxHost.Guard(() => observer.OnNext(value));
            return observers.Add(observer);
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    /// <summary>A ReactiveProperty that can only be read; it follows its source.</summary>
    public class ReadOnlyReactiveProperty<T> : IObservable<T>
    {
        readonly ReactiveProperty<T> inner;

        public ReadOnlyReactiveProperty(IObservable<T> source) { inner = new ReactiveProperty<T>(source); }

        public T Value => inner.Value;
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class LongReactiveProperty : ReactiveProperty<long>
    {
        public LongReactiveProperty(long initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    public static class ReactivePropertyExtensions
    {
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) =>
            new ReactiveProperty<T>(source);

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) =>
            new ReadOnlyReactiveProperty<T>(source);
    }
}
