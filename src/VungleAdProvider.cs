/// <summary>
/// Ad provider over the Vungle network; bound by MainDependencyInstaller.
/// </summary>
public class VungleAdProvider
{
}
