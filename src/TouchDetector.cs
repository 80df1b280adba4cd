using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Detects the player's touches on the screen: each touch that begins is a tap for the
/// TappingService.
/// </summary>
public class TouchDetector
{
    [Inject] TappingService tapping;
    [Inject(Id = "Root")] GameObject root;

    [Inject]
    void Init()
    {
        Observable.EveryUpdate().Subscribe(_ => {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    tapping.Taps.OnNext(Unit.Default);
                }
            }
        }).AddTo(root);
    }
}
