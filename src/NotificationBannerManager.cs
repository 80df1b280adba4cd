using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Shows each banner pushed to UIState.Notifications as a NotificationItem for a few seconds.
/// </summary>
public class NotificationBannerManager : MonoBehaviour
{
    [Inject] private UIState uiState;

    [SerializeField] private NotificationItem NotificationItemPrefab;
    [SerializeField] private float SecondsShown = 3f;

    void Start()
    {
        uiState.Notifications.Subscribe(banner =>
        {
            NotificationItem item = Instantiate(NotificationItemPrefab, transform, false);
            item.SetupNotification(banner.text, banner.icon);
            Observable.Timer(TimeSpan.FromSeconds(SecondsShown)).Subscribe(_ => Destroy(item.gameObject)).AddTo(item);
        }).AddTo(this);
    }
}
