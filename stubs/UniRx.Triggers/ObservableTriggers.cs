// Stand-in for UniRx.Triggers (UniRx 5 shape): trigger components that turn engine messages into
// streams (ObservableEnableTrigger and the pointer triggers, which implement the engine stand-in's
// EventSystems handler interfaces), and ObservableTriggerExtensions, which add or reuse the
// pointer trigger on the object.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// Unlike UniRx, whose triggers complete their streams when the object is destroyed, these
    /// never send OnCompleted; UniRx's class also has OnDisableAsObservable.
    /// </summary>
    public class ObservableEnableTrigger : MonoBehaviour
    {
        Subject<Unit> onEnable;

        void OnEnable() => onEnable?.OnNext(Unit.Default);

        public IObservable<Unit> OnEnableAsObservable() => onEnable ??= new Subject<Unit>();
    }

    public class ObservablePointerClickTrigger : MonoBehaviour, IPointerClickHandler
    {
        Subject<PointerEventData> onPointerClick;
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => onPointerClick?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerClickAsObservable() => onPointerClick ??= new Subject<PointerEventData>();
    }

    public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
    {
        Subject<PointerEventData> onPointerDown;
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => onPointerDown?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerDownAsObservable() => onPointerDown ??= new Subject<PointerEventData>();
    }

    public class ObservablePointerEnterTrigger : MonoBehaviour, IPointerEnterHandler
    {
        Subject<PointerEventData> onPointerEnter;
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) => onPointerEnter?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerEnterAsObservable() => onPointerEnter ??= new Subject<PointerEventData>();
    }

    public static class ObservableTriggerExtensions
    {
        static T Trigger<T>(GameObject gameObject) where T : Component
        {
            var trigger = gameObject.GetComponent<T>();
            if (trigger == null) trigger = gameObject.AddComponent<T>();
            return trigger;
        }

        /// <summary>
        /// UniRx gives an empty stream when the component or its GameObject is null; this stub has
        /// no such check.
        /// </summary>
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) =>
            Trigger<ObservablePointerClickTrigger>(component.gameObject).OnPointerClickAsObservable();

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component) =>
            Trigger<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();

        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this UIBehaviour component) =>
            Trigger<ObservablePointerEnterTrigger>(component.gameObject).OnPointerEnterAsObservable();
    }
}
