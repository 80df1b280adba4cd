/// <summary>
/// Ad provider over the Unity Ads network; bound by MainDependencyInstaller.
/// </summary>
public class UnityAdProvider
{
}
