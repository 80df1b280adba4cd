/// <summary>
/// Ad provider over the Chartboost network; bound by MainDependencyInstaller.
/// </summary>
public class ChartboostProvider
{
}
