/*
 * Sets Unity's target frame rate from FrameRate on Start, with fixed 30 and 60 overrides.
 */
using UnityEngine;
using Zenject;

public class FrameRateSetup : MonoBehaviour
{
    public int FrameRate;

    void Start()
    {
        Application.targetFrameRate = FrameRate;
    }

    public void SetFrameRate30()
    {
        Application.targetFrameRate = 30;
    }

    public void SetFrameRate60()
    {
        Application.targetFrameRate = 60;
    }
}
