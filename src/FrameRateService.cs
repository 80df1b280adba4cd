using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Watches the frame rate: each second of frames it puts into FrameRateCounter the average frames
/// per second and the rates of the shortest (HighFps) and the longest (LowFps) frame.
/// </summary>
public class FrameRateService : IInitializable
{
    [Inject(Id = "Root")]
    private GameObject root;

    private int frames;
    private float seconds;
    private float shortest = float.MaxValue;
    private float longest;

    public void Initialize()
    {
        Observable.EveryUpdate().Subscribe(_ => count(Time.unscaledDeltaTime)).AddTo(root);
    }

    private void count(float frameTime)
    {
        if (frameTime <= 0f)
        {
            return;
        }
        frames++;
        seconds += frameTime;
        shortest = Mathf.Min(shortest, frameTime);
        longest = Mathf.Max(longest, frameTime);
        if (seconds >= 1f)
        {
            FrameRateCounter.AvgFps = frames / seconds;
            FrameRateCounter.HighFps = 1f / shortest;
            FrameRateCounter.LowFps = 1f / longest;
            frames = 0;
            seconds = 0f;
            shortest = float.MaxValue;
            longest = 0f;
        }
    }
}
