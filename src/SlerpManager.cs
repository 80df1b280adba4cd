using UnityEngine;

/// <summary>
/// Flies currency icons between a screen position and the HUD.
/// </summary>
public class SlerpManager : MonoBehaviour
{
    public void SlerpFromHud(Vector3 from)
    {
    }
}
