// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the small value types
// Unit, Pair<T> and FrameCountType, and the event records of ReactiveCollection / ReactiveDictionary.
using System;

namespace UniRx
{
    /// <summary>The "no information" value of streams that only say that something happened.</summary>
    [Serializable]
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    /// <summary>Two neighbouring values of a stream (see Observable.Pairwise).</summary>
    [Serializable]
    public struct Pair<T>
    {
        public T Previous { get; }
        public T Current { get; }

        public Pair(T previous, T current)
        {
            Previous = previous;
            Current = current;
        }
    }

    /// <summary>Which frame phase a frame operator counts. Here it counts engine Steps.</summary>
    public enum FrameCountType
    {
        Update,
    }

    public struct CollectionAddEvent<T>
    {
        public T Value { get; }
        public CollectionAddEvent(T value) { Value = value; }
    }

    public struct DictionaryAddEvent<TKey, TValue>
    {
    }

    public struct DictionaryRemoveEvent<TKey, TValue>
    {
    }

    public struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public DictionaryReplaceEvent(TKey key) { Key = key; }
    }
}
