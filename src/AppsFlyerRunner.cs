/// <summary>
/// Install attribution through AppsFlyer; bound by MainDependencyInstaller.
/// </summary>
public class AppsFlyerRunner
{
}
