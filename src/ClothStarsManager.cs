/*
 * Shows the three like-boost multipliers from ClothStarsService as text with two decimals and an x
 * suffix, so 1.25 becomes "1.25x". It subscribes in Start and disposes the subscriptions with this
 * component.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ClothStarsManager : MonoBehaviour {

    [Inject]
    ClothStarsService cloths;

    [SerializeField]
    Text NormalBoostText;
    [SerializeField]
    Text LocationBoostText;
    [SerializeField]
    Text TotalBoostText;

    void Start() {
        cloths.NormalLikeboostMultiplier
            .Select(lb=>lb.ToString("0.00") + "x")
            .SubscribeToText(NormalBoostText)
            .AddTo(this);
        cloths.LocationLikeboostMultiplier
            .Select(lb => lb.ToString("0.00") + "x")
            .SubscribeToText(LocationBoostText)
            .AddTo(this);
        cloths.TotalLikeboostMultiplier
            .Select(lb => lb.ToString("0.00") + "x")
            .SubscribeToText(TotalBoostText)
            .AddTo(this);
    }
}
