/// <summary>
/// Ad provider over the AdColony network; bound by MainDependencyInstaller.
/// </summary>
public class AdColonyProvider
{
}
