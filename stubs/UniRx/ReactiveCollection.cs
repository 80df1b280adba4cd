// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ReactiveCollection<T>, a
// Collection<T> whose adds and count changes are streams.
using System;
using System.Collections.ObjectModel;

namespace UniRx
{
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] Subject<CollectionAddEvent<T>> add;
        [NonSerialized] Subject<int> countChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            add?.OnNext(new CollectionAddEvent<T>(item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            countChanged?.OnNext(Count);
        }

        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            if (before > 0) countChanged?.OnNext(Count);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => add ??= new Subject<CollectionAddEvent<T>>();

        /// <summary>The count after each add, remove or clear; with notifyCurrentCount the current
        /// count first, on subscribe.</summary>
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            var changes = countChanged ??= new Subject<int>();
            return notifyCurrentCount ? Observable.Defer(() => changes.StartWith(Count)) : changes;
        }
    }
}
