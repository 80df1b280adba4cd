// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the small value types
// Unit, Pair<T> and FrameCountType, and the event records of ReactiveCollection / ReactiveDictionary.
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>The "no information" value of streams that only say that something happened.</summary>
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
        public static bool operator ==(Unit a, Unit b) => true;
        public static bool operator !=(Unit a, Unit b) => false;
    }

    /// <summary>Two neighbouring values of a stream (see Observable.Pairwise).</summary>
    [Serializable]
    public struct Pair<T> : IEquatable<Pair<T>>
    {
        public T Previous { get; }
        public T Current { get; }

        public Pair(T previous, T current)
        {
            Previous = previous;
            Current = current;
        }

        public bool Equals(Pair<T> other) =>
            EqualityComparer<T>.Default.Equals(Previous, other.Previous)
            && EqualityComparer<T>.Default.Equals(Current, other.Current);
        public override bool Equals(object obj) => obj is Pair<T> p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(Previous, Current);
        public override string ToString() => $"({Previous}, {Current})";
    }

    /// <summary>Which frame phase a frame operator counts. Here every value counts engine Steps.</summary>
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame,
    }

    public struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public struct CollectionReplaceEvent<T>
    {
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }
        public CollectionReplaceEvent(int index, T oldValue, T newValue)
        {
            Index = index; OldValue = oldValue; NewValue = newValue;
        }
        public override string ToString() => $"Index:{Index} OldValue:{OldValue} NewValue:{NewValue}";
    }

    public struct DictionaryAddEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }
        public override string ToString() => $"Key:{Key} Value:{Value}";
    }

    public struct DictionaryRemoveEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryRemoveEvent(TKey key, TValue value) { Key = key; Value = value; }
        public override string ToString() => $"Key:{Key} Value:{Value}";
    }

    public struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }
        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue)
        {
            Key = key; OldValue = oldValue; NewValue = newValue;
        }
        public override string ToString() => $"Key:{Key} OldValue:{OldValue} NewValue:{NewValue}";
    }
}
