// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ReactiveDictionary<TKey,
// TValue>, a dictionary whose adds, removes, replaces, resets and count changes are streams.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>, IDisposable
    {
        readonly Dictionary<TKey, TValue> inner;
        [NonSerialized] Subject<DictionaryAddEvent<TKey, TValue>> add;
        [NonSerialized] Subject<DictionaryRemoveEvent<TKey, TValue>> remove;
        [NonSerialized] Subject<DictionaryReplaceEvent<TKey, TValue>> replace;
        [NonSerialized] Subject<int> countChanged;
        [NonSerialized] Subject<Unit> reset;
        [NonSerialized] bool isDisposed;

        public ReactiveDictionary() { inner = new Dictionary<TKey, TValue>(); }
        public ReactiveDictionary(IEqualityComparer<TKey> comparer) { inner = new Dictionary<TKey, TValue>(comparer); }
        public ReactiveDictionary(IDictionary<TKey, TValue> contents) { inner = new Dictionary<TKey, TValue>(contents); }

        /// <summary>Setting an existing key raises ObserveReplace; a new key raises ObserveAdd and
        /// ObserveCountChanged.</summary>
        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                if (inner.TryGetValue(key, out var old))
                {
                    inner[key] = value;
                    replace?.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, old, value));
                }
                else
                {
                    inner[key] = value;
                    add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                    countChanged?.OnNext(Count);
                }
            }
        }

        public int Count => inner.Count;
        public Dictionary<TKey, TValue>.KeyCollection Keys => inner.Keys;
        public Dictionary<TKey, TValue>.ValueCollection Values => inner.Values;

        public void Add(TKey key, TValue value)
        {
            inner.Add(key, value);
            add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
            countChanged?.OnNext(Count);
        }

        public bool Remove(TKey key)
        {
            if (!inner.Remove(key, out var old)) return false;
            remove?.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, old));
            countChanged?.OnNext(Count);
            return true;
        }

        public void Clear()
        {
            var before = Count;
            inner.Clear();
            reset?.OnNext(Unit.Default);
            if (before > 0) countChanged?.OnNext(Count);
        }

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => inner.GetEnumerator();

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() =>
            isDisposed ? Observable.Empty<DictionaryAddEvent<TKey, TValue>>() : add ??= new Subject<DictionaryAddEvent<TKey, TValue>>();

        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() =>
            isDisposed ? Observable.Empty<DictionaryRemoveEvent<TKey, TValue>>() : remove ??= new Subject<DictionaryRemoveEvent<TKey, TValue>>();

        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() =>
            isDisposed ? Observable.Empty<DictionaryReplaceEvent<TKey, TValue>>() : replace ??= new Subject<DictionaryReplaceEvent<TKey, TValue>>();

        public IObservable<Unit> ObserveReset() =>
            isDisposed ? Observable.Empty<Unit>() : reset ??= new Subject<Unit>();

        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            if (isDisposed) return Observable.Empty<int>();
            var changes = countChanged ??= new Subject<int>();
            return notifyCurrentCount ? Observable.Defer(() => changes.StartWith(Count)) : changes;
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            Subject.Complete(ref add); Subject.Complete(ref remove); Subject.Complete(ref replace);
            Subject.Complete(ref countChanged); Subject.Complete(ref reset);
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys => inner.Keys;
        ICollection<TValue> IDictionary<TKey, TValue>.Values => inner.Values;
        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => inner.Keys;
        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => inner.Values;
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item);
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item) && Remove(item.Key);
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => inner.GetEnumerator();
    }
}
