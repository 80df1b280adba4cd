using UnityEngine;

/// <summary>
/// A sound clip a component plays: the audio event named after its GameObject.
/// </summary>
public class ToolkitClip : MonoBehaviour
{
    public void Play()
    {
        AudioController.Instance.QueueEvent(new AudioEvent(name, AUDIOEVENTACTION.Play));
    }
}
