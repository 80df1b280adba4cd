/*
 * Drives the cat extend popup from CatAdRunner streams and starts the cat ad when the player asks
 * for it. Subscriptions are set up after injection and disposed with this component, and the three
 * level object arrays are redrawn on each profit level change.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CatPopupManager : MonoBehaviour {

    [Inject]
    GameSettings gameSettings;
    [Inject]
    LocalizationService loc;
    [Inject]
    CatAdRunner catRunner;
    [Inject]
    AdService adService;
    [Inject]
    UIState uiState;

    [SerializeField]
    Text CatExtendPopupTimerText;
    [SerializeField]
    Button ExtendButton;
    [SerializeField]
    GameObject[] InactiveLevels;
    [SerializeField]
    GameObject[] ActiveLevels;
    [SerializeField]
    GameObject[] UnlockedLevels;

    [Inject]
    void Init() {
        catRunner.CatEventOn
            .SubscribeToActive(CatExtendPopupTimerText.gameObject)
            .AddTo(this);
        catRunner.CatProfitLevel
            .Subscribe(SetupLevelObjects)
            .AddTo(this);
        catRunner.TimerText
            .SubscribeToText(CatExtendPopupTimerText)
            .AddTo(this);
        catRunner.CatAdAvailable
            .SubscribeToActive(ExtendButton.gameObject)
            .AddTo(this);
    }

    /// <summary>
    /// The button stays disabled until a cat-placement ad result arrives. Skip(1) drops the first
    /// emission the stream delivers, so a result it already holds does not re-enable the button at
    /// once. The subscription is made before ShowAd so the result is not missed.
    /// </summary>
    public void TryShowAd() {
        ExtendButton.interactable = false;
        adService.AdResults
            .Skip(1)
            .Where(ar => ar.placement == AdPlacement.cat)
            .Take(1)
            .Subscribe(_ => { ExtendButton.interactable = true; })
            .AddTo(this);
        adService.ShowAd(AdPlacement.cat);
    }

    public void NotAvailable() {
        uiState.Notifications.OnNext(new NotificationBanner(loc.Text("Ads.notification.notAvailable"), null));
    }

    /// <summary>
    /// The three arrays are indexed together and must be at least as long as InactiveLevels. At
    /// level 2, index 0 is unlocked, index 1 is active and the rest are inactive; at level 0 every
    /// index is inactive.
    /// </summary>
    void SetupLevelObjects(int currentCatLevel) {
        for (int i = 0; i < InactiveLevels.Length; i++) {
            InactiveLevels[i].SetActive(currentCatLevel - 1 < i);
            ActiveLevels[i].SetActive(currentCatLevel - 1 == i);
            UnlockedLevels[i].SetActive(currentCatLevel - 1 > i);
        }
    }
}
