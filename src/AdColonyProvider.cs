using Zenject;

/// <summary>
/// Ad provider over the AdColony network; bound by MainDependencyInstaller.
/// </summary>
public class AdColonyProvider : AdProvider
{
    [Inject] GameSettings settings;

    [Inject]
    void Init()
    {
        AdColony.Configure(settings.AdColonyAppVersion, settings.AdColonyAppId, settings.AdColonyZoneId);
        AdColony.OnV4VCResult = (success, name, amount) =>
            Finish(success ? AdService.V2PShowResult.Finished : AdService.V2PShowResult.Skipped);
    }

    public override bool IsReady()
    {
        return AdColony.IsV4VCAvailable(settings.AdColonyZoneId);
    }

    protected override void Play()
    {
        if (!AdColony.ShowV4VC(false, settings.AdColonyZoneId)) {
            Finish(AdService.V2PShowResult.Failed);
        }
    }
}
