/// <summary>
/// Cross-promotion provider over Chartboost; bound by MainDependencyInstaller.
/// </summary>
public class ChartboostXPromoProvider
{
}
