/// <summary>
/// Ad provider over Chartboost's direct deals; bound by MainDependencyInstaller.
/// </summary>
public class ChartboostDirectProvider : ChartboostProvider
{
    protected override string LocationName => "DirectDeals";
}
