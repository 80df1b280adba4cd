// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): disposables
// (Disposable, CompositeDisposable, SerialDisposable, SingleAssignmentDisposable) and
// DisposableExtensions.AddTo, which ties a subscription to a collection or to the life of a
// GameObject / Component (disposed when the engine destroys the object, at once if it is gone).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = new EmptyDisposable();

        public static IDisposable Create(Action disposeAction) =>
            new ActionDisposable(disposeAction ?? throw new ArgumentNullException(nameof(disposeAction)));

        sealed class EmptyDisposable : IDisposable
        {
            public void Dispose() { }
        }

        sealed class ActionDisposable : IDisposable
        {
            Action action;
            public ActionDisposable(Action action) { this.action = action; }
            public void Dispose()
            {
                var a = action;
                action = null;
                a?.Invoke();
            }
        }
    }

    /// <summary>A group of disposables disposed together. Adding to a disposed group disposes at once.</summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();

        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) : this((IEnumerable<IDisposable>)disposables) { }
        public CompositeDisposable(IEnumerable<IDisposable> disposables)
        {
            foreach (var d in disposables) Add(d);
        }

        public bool IsDisposed { get; private set; }
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (IsDisposed) item.Dispose();
            else items.Add(item);
        }

        /// <summary>Removes the item and disposes it (as UniRx does).</summary>
        public bool Remove(IDisposable item)
        {
            if (item == null || !items.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        /// <summary>Disposes and removes every item; the group stays usable.</summary>
        public void Clear()
        {
            var copy = items.ToArray();
            items.Clear();
            foreach (var d in copy) d.Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) => items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => ((IEnumerable<IDisposable>)items.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Holds one disposable; setting a new one disposes the previous one.</summary>
    public sealed class SerialDisposable : IDisposable
    {
        IDisposable current;

        public bool IsDisposed { get; private set; }

        public IDisposable Disposable
        {
            get => current;
            set
            {
                if (IsDisposed) { value?.Dispose(); return; }
                var old = current;
                current = value;
                old?.Dispose();
            }
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            var old = current;
            current = null;
            old?.Dispose();
        }
    }

    /// <summary>Holds one disposable that may be set only once (disposed at once if already disposed).</summary>
    public sealed class SingleAssignmentDisposable : IDisposable
    {
        IDisposable current;
        bool assigned;

        public bool IsDisposed { get; private set; }

        public IDisposable Disposable
        {
            get => current;
            set
            {
                if (assigned) throw new InvalidOperationException("Disposable is already set.");
                assigned = true;
                if (IsDisposed) value?.Dispose();
                else current = value;
            }
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            var old = current;
            current = null;
            old?.Dispose();
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Adds the disposable to the collection (e.g. a CompositeDisposable).</summary>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (container == null) throw new ArgumentNullException(nameof(container));
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes when the GameObject is destroyed (at once if it is null or already destroyed).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            gameObject.OnDestroyNotify(disposable.Dispose);
            return disposable;
        }

        /// <summary>Disposes when the component's GameObject is destroyed (at once if already gone).</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
    }
}
