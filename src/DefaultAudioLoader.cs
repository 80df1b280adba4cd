/// <summary>
/// The audio loader held by AbstractDependencyInstaller.Loader.
/// </summary>
public class DefaultAudioLoader : AudioLoader
{
}
