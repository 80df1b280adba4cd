// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ReactiveDictionary<TKey,
// TValue>, a dictionary whose adds, replaces and resets are streams.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        readonly Dictionary<TKey, TValue> inner = new Dictionary<TKey, TValue>();
        [NonSerialized] Subject<DictionaryAddEvent<TKey, TValue>> add;
        [NonSerialized] Subject<DictionaryReplaceEvent<TKey, TValue>> replace;
        [NonSerialized] Subject<Unit> reset;

        /// <summary>Setting an existing key raises ObserveReplace; a new key raises ObserveAdd.</summary>
        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                var replacing = inner.ContainsKey(key);
                inner[key] = value;
                // Replace events here carry only the key, and add events carry nothing; in UniRx,
                // DictionaryReplaceEvent also has OldValue and NewValue, and DictionaryAddEvent
                // has Key and Value.
                if (replacing) replace?.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key));
                else add?.OnNext(new DictionaryAddEvent<TKey, TValue>());
            }
        }

        public int Count => inner.Count;
        public Dictionary<TKey, TValue>.ValueCollection Values => inner.Values;

        public void Clear()
        {
            inner.Clear();
            reset?.OnNext(Unit.Default);
        }

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => inner.GetEnumerator();

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => add ??= new Subject<DictionaryAddEvent<TKey, TValue>>();

        /// <summary>Never sends: single keys are not removed here (Clear raises ObserveReset).</summary>
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => Observable.Never<DictionaryRemoveEvent<TKey, TValue>>();

        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => replace ??= new Subject<DictionaryReplaceEvent<TKey, TValue>>();

        public IObservable<Unit> ObserveReset() => reset ??= new Subject<Unit>();

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => inner.GetEnumerator();
    }
}
