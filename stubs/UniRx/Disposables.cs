// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): disposables
// (Disposable, SerialDisposable) and DisposableExtensions.AddTo, which ties a subscription to the
// life of a GameObject / Component (disposed when the engine destroys the object, at once if it
// is gone).
using System;
using UnityEngine;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = new ActionDisposable(null);

        public static IDisposable Create(Action disposeAction) => new ActionDisposable(disposeAction);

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

    /// <summary>Holds one disposable; setting a new one disposes the previous one.</summary>
    public sealed class SerialDisposable : IDisposable
    {
        IDisposable current;

        public bool IsDisposed { get; private set; }

        public IDisposable Disposable
        {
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

    public static class DisposableExtensions
    {
        /// <summary>Disposes when the GameObject is destroyed (at once if it is null or already destroyed).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) disposable.Dispose();
            else gameObject.OnDestroyNotify(disposable.Dispose);
            return disposable;
        }

        /// <summary>Disposes when the component's GameObject is destroyed (at once if already gone).</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable =>
            AddTo(disposable, gameObjectComponent == null ? null : gameObjectComponent.gameObject);
    }
}
