using UnityEngine;

/// <summary>
/// Hands the engine's pause and focus messages to ApplicationStateService: losing focus or pausing
/// pauses, regaining focus or unpausing plays.
/// </summary>
public class ApplicationStateListener : MonoBehaviour
{
    public ApplicationStateService service;

    private void OnApplicationPause(bool paused)
    {
        service.HandlePause(paused);
    }

    private void OnApplicationFocus(bool focused)
    {
        service.HandlePause(!focused);
    }
}
