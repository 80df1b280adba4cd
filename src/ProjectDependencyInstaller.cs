using UnityEngine;
using TinyLife;

/// <summary>
/// The ProjectContext's installer: what lives across scene loads (the player, the settings, the
/// tables, the time and the game server's client). The ProjectContext's own GameObject is "Root":
/// destroying it (MainSaver.Restart) ends every subscription added to it.
/// </summary>
public class ProjectDependencyInstaller : AbstractDependencyInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<GameObject>().WithId("Root").FromInstance(gameObject);
        // One instance for both contracts; InstallTime stays 0 until the first start sets it.
        Container.Bind(typeof(BaseData), typeof(PlayerData)).FromInstance(new PlayerData(0L));
        bindSingle<StringCache>();
        Container.Bind<GameSettings>().FromFactory<GameSettingsFactory>().AsSingle();
        bindSingle<ExternalTimeService>();
        bindSingle<UpgradeParser>();
        bindSingle<MilestoneParser>();
        bindSingle<Economies>();
        bindSingle<Locations>();
        bindSingle<LocalizationService>();
        bindSingle<StateLoader>();
        bindSingle<PlayFabClient>();
        bindSingle<PlayFabSaveLoad>();
        bindSingle<PlayerDataLoader>();
        bindSingle<PlayerDataInitializer>();
        bindSingle<AccountLinkService>();
    }
}
