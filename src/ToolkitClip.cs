using UnityEngine;

/// <summary>
/// A sound clip a component plays.
/// </summary>
public class ToolkitClip : MonoBehaviour
{
    public void Play()
    {
    }
}
