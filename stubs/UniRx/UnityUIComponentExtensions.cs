// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the uGUI helpers
// (UnityUIComponentExtensions: SubscribeToText / SubscribeToInteractable, OnClickAsObservable,
// OnValueChangedAsObservable) and UnityEventExtensions.AsObservable, which listen through the
// engine stand-in's UnityEvent AddListener / RemoveListener.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            Observable.Create<Unit>(o =>
            {
                UnityAction handler = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(handler);
                return Disposable.Create(() => unityEvent.RemoveListener(handler));
            });

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            Observable.Create<T>(o =>
            {
                UnityAction<T> handler = o.OnNext;
                unityEvent.AddListener(handler);
                return Disposable.Create(() => unityEvent.RemoveListener(handler));
            });
    }

    public static class UnityUIComponentExtensions
    {
        public static IDisposable SubscribeToText(this IObservable<string> source, Text text) =>
            source.Subscribe(x => text.text = x);

        /// <summary>
        /// A null value gives an empty string here; UniRx calls ToString on the value directly, so
        /// a null throws there.
        /// </summary>
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text) =>
            source.Subscribe(x => text.text = x == null ? string.Empty : x.ToString());

        public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable) =>
            source.Subscribe(x => selectable.interactable = x);

        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        /// <summary>The current isOn at once, then each change.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) =>
            Observable.Create<bool>(o =>
            {
                o.OnNext(toggle.isOn);
                return toggle.onValueChanged.AsObservable().Subscribe(o);
            });
    }
}
