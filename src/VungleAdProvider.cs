/*
 * Adapts the Vungle plugin to AdProvider: readiness and playback call the SDK directly, and
 * finished ads report through Finish.
 */
using Zenject;

/// <summary>
/// Ad provider over the Vungle network; bound by MainDependencyInstaller.
/// </summary>
public class VungleAdProvider : AdProvider
{
    [Inject] GameSettings settings;

    /// <summary>
    /// Zenject runs this after field injection, so settings is already set.
    /// </summary>
    [Inject]
    void Init()
    {
        Vungle.init(settings.VungleAndroidAppId, settings.VungleIOSAppId);
        Vungle.onAdFinishedEvent += args =>
            Finish(args.IsCompletedView ? AdService.V2PShowResult.Finished : AdService.V2PShowResult.Skipped);
    }

    public override bool IsReady()
    {
        return Vungle.isAdvertAvailable();
    }

    protected override void Play()
    {
        Vungle.playAd();
    }
}
