/*
 * Turns a list of optional objects on or off based on frame rate status. LOW deactivates every
 * listed object, and any other status activates every one.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Syroren.MMMUtils;
using UniRx;

public class PerformanceManager : MonoBehaviour {
    [Inject] private FrameRateService frameRateService;

    /// <summary>
    /// These objects are all switched together, in list order.
    /// </summary>
    public List<GameObject> optionalObjects;

    void Start() {
    }

    /// <summary>
    /// Any status other than LOW, not only an explicit high one, re-enables the objects.
    /// </summary>
    private void AdjustEnabledRenderersByPerformance(FrameRateStatus frameRateStatus) {
        if (frameRateStatus == FrameRateStatus.LOW) {
            DisableOptionalRenderers();
        }
        else {
            EnableOptionalRenderers();
        }
    }

    private void EnableOptionalRenderers() {
        foreach (var a in optionalObjects) {
            a.SetActive(true);
        }
    }

    private void DisableOptionalRenderers() {
        foreach (var a in optionalObjects) {
            a.SetActive(false);
        }
    }
}
