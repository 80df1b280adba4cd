// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ReactiveCollection<T>, a
// Collection<T> whose adds, removes, replaces, resets and count changes are streams.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        [NonSerialized] Subject<CollectionAddEvent<T>> add;
        [NonSerialized] Subject<CollectionRemoveEvent<T>> remove;
        [NonSerialized] Subject<CollectionReplaceEvent<T>> replace;
        [NonSerialized] Subject<int> countChanged;
        [NonSerialized] Subject<Unit> reset;
        [NonSerialized] bool isDisposed;

        public ReactiveCollection() { }

        public ReactiveCollection(IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            foreach (var item in collection) Items.Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            add?.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            remove?.OnNext(new CollectionRemoveEvent<T>(index, old));
            countChanged?.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            replace?.OnNext(new CollectionReplaceEvent<T>(index, old, item));
        }

        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            reset?.OnNext(Unit.Default);
            if (before > 0) countChanged?.OnNext(Count);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() =>
            isDisposed ? Observable.Empty<CollectionAddEvent<T>>() : add ??= new Subject<CollectionAddEvent<T>>();

        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() =>
            isDisposed ? Observable.Empty<CollectionRemoveEvent<T>>() : remove ??= new Subject<CollectionRemoveEvent<T>>();

        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() =>
            isDisposed ? Observable.Empty<CollectionReplaceEvent<T>>() : replace ??= new Subject<CollectionReplaceEvent<T>>();

        public IObservable<Unit> ObserveReset() =>
            isDisposed ? Observable.Empty<Unit>() : reset ??= new Subject<Unit>();

        /// <summary>The count after each add, remove or clear; with notifyCurrentCount the current
        /// count first, on subscribe.</summary>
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
    }
}
