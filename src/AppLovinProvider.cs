/// <summary>
/// Ad provider over the AppLovin network; bound by MainDependencyInstaller.
/// </summary>
public class AppLovinProvider
{
}
