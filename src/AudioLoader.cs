using UnityEngine;

/// <summary>
/// Loads the audio banks; bound as AudioLoader by AbstractDependencyInstaller.bindAudio.
/// </summary>
public class AudioLoader : MonoBehaviour
{
}
