/// <summary>
/// Plays the game's audio; bound by AbstractDependencyInstaller.bindAudio.
/// </summary>
public class AudioService
{
}
