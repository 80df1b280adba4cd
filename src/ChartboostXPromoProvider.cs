/// <summary>
/// Cross-promotion provider over Chartboost; bound by MainDependencyInstaller.
/// </summary>
public class ChartboostXPromoProvider : ChartboostProvider
{
    protected override string LocationName => "CrossPromo";
}
