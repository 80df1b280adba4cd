// Stand-in for UniRx.Triggers (UniRx 5 shape): trigger components that turn engine messages into
// streams (ObservableEnableTrigger, ObservableDestroyTrigger, ObservableUpdateTrigger and the
// pointer triggers, which implement the engine stand-in's EventSystems handler interfaces), and
// ObservableTriggerExtensions, which add or reuse the trigger on the object. The streams complete
// when the trigger's object is destroyed.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        bool calledDestroy;
        Subject<Unit> onDestroy;

        /// <summary>One Unit when this trigger's object is destroyed (at once if it already was).</summary>
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ??= new Subject<Unit>();
        }

        void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
            RaiseOnCompletedOnDestroy();
        }

        /// <summary>Completes the trigger's own streams.</summary>
        protected abstract void RaiseOnCompletedOnDestroy();

        protected static IObservable<T> Stream<T>(ref Subject<T> subject, bool destroyed) =>
            destroyed ? Observable.Empty<T>() : subject ??= new Subject<T>();

        protected static void Complete<T>(Subject<T> subject) => subject?.OnCompleted();

        protected bool IsDestroyed => calledDestroy || this == null;
    }

    public class ObservableDestroyTrigger : ObservableTriggerBase
    {
        protected override void RaiseOnCompletedOnDestroy() { }
    }

    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        Subject<Unit> onEnable;
        Subject<Unit> onDisable;

        void OnEnable() => onEnable?.OnNext(Unit.Default);
        void OnDisable() => onDisable?.OnNext(Unit.Default);

        public IObservable<Unit> OnEnableAsObservable() => Stream(ref onEnable, IsDestroyed);
        public IObservable<Unit> OnDisableAsObservable() => Stream(ref onDisable, IsDestroyed);

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onEnable);
            Complete(onDisable);
        }
    }

    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> update;

        void Update() => update?.OnNext(Unit.Default);

        public IObservable<Unit> UpdateAsObservable() => Stream(ref update, IsDestroyed);

        protected override void RaiseOnCompletedOnDestroy() => Complete(update);
    }

    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        Subject<PointerEventData> onPointerClick;
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => onPointerClick?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerClickAsObservable() => Stream(ref onPointerClick, IsDestroyed);
        protected override void RaiseOnCompletedOnDestroy() => Complete(onPointerClick);
    }

    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        Subject<PointerEventData> onPointerDown;
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => onPointerDown?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerDownAsObservable() => Stream(ref onPointerDown, IsDestroyed);
        protected override void RaiseOnCompletedOnDestroy() => Complete(onPointerDown);
    }

    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        Subject<PointerEventData> onPointerUp;
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => onPointerUp?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerUpAsObservable() => Stream(ref onPointerUp, IsDestroyed);
        protected override void RaiseOnCompletedOnDestroy() => Complete(onPointerUp);
    }

    public class ObservablePointerEnterTrigger : ObservableTriggerBase, IPointerEnterHandler
    {
        Subject<PointerEventData> onPointerEnter;
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) => onPointerEnter?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerEnterAsObservable() => Stream(ref onPointerEnter, IsDestroyed);
        protected override void RaiseOnCompletedOnDestroy() => Complete(onPointerEnter);
    }

    public class ObservablePointerExitTrigger : ObservableTriggerBase, IPointerExitHandler
    {
        Subject<PointerEventData> onPointerExit;
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) => onPointerExit?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerExitAsObservable() => Stream(ref onPointerExit, IsDestroyed);
        protected override void RaiseOnCompletedOnDestroy() => Complete(onPointerExit);
    }

    public static class ObservableTriggerExtensions
    {
        static T Trigger<T>(GameObject gameObject) where T : ObservableTriggerBase
        {
            var trigger = gameObject.GetComponent<T>();
            if (trigger == null) trigger = gameObject.AddComponent<T>();
            return trigger;
        }

        // --- enable / disable / destroy / update ---
        public static IObservable<Unit> OnEnableAsObservable(this Component component) =>
            component == null ? Observable.Empty<Unit>() : OnEnableAsObservable(component.gameObject);

        public static IObservable<Unit> OnEnableAsObservable(this GameObject gameObject) =>
            gameObject == null ? Observable.Empty<Unit>() : Trigger<ObservableEnableTrigger>(gameObject).OnEnableAsObservable();

        public static IObservable<Unit> OnDisableAsObservable(this Component component) =>
            component == null ? Observable.Empty<Unit>() : OnDisableAsObservable(component.gameObject);

        public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) =>
            gameObject == null ? Observable.Empty<Unit>() : Trigger<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();

        /// <summary>One Unit when the object is destroyed (at once if it is already gone).</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this Component component) =>
            component == null ? Observable.Return(Unit.Default) : Observable.DestroySignal(component.gameObject);

        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) => Observable.DestroySignal(gameObject);

        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            component == null ? Observable.Empty<Unit>() : Trigger<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();

        public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject) =>
            gameObject == null ? Observable.Empty<Unit>() : Trigger<ObservableUpdateTrigger>(gameObject).UpdateAsObservable();

        // --- pointer events (UIBehaviour and any Component) ---
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) => OnPointerClickAsObservable((Component)component);
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component) => OnPointerDownAsObservable((Component)component);
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component) => OnPointerUpAsObservable((Component)component);
        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this UIBehaviour component) => OnPointerEnterAsObservable((Component)component);
        public static IObservable<PointerEventData> OnPointerExitAsObservable(this UIBehaviour component) => OnPointerExitAsObservable((Component)component);

        public static IObservable<PointerEventData> OnPointerClickAsObservable(this Component component) =>
            component == null ? Observable.Empty<PointerEventData>() : Trigger<ObservablePointerClickTrigger>(component.gameObject).OnPointerClickAsObservable();

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) =>
            component == null ? Observable.Empty<PointerEventData>() : Trigger<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) =>
            component == null ? Observable.Empty<PointerEventData>() : Trigger<ObservablePointerUpTrigger>(component.gameObject).OnPointerUpAsObservable();

        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this Component component) =>
            component == null ? Observable.Empty<PointerEventData>() : Trigger<ObservablePointerEnterTrigger>(component.gameObject).OnPointerEnterAsObservable();

        public static IObservable<PointerEventData> OnPointerExitAsObservable(this Component component) =>
            component == null ? Observable.Empty<PointerEventData>() : Trigger<ObservablePointerExitTrigger>(component.gameObject).OnPointerExitAsObservable();
    }
}
