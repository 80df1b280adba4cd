using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using TinyLife;

/// <summary>
/// The ProjectContext's installer: what lives across scene loads (the player, the settings, the
/// tables, the time and the game server's client). The ProjectContext's own GameObject is the
/// project services' "Root" (the Main scene binds its own): destroying it (MainSaver.Restart) ends
/// every subscription added to it.
/// </summary>
public class ProjectDependencyInstaller : AbstractDependencyInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<GameObject>().WithId("Root").FromInstance(gameObject);
        // One instance for both contracts; InstallTime stays 0 until the first start sets it.
        var player = new PlayerData(0L);
        // A new player starts at the lowest location of the unlock table; a saved Location replaces it.
        player.Location.Value = LocationUnlockParser.parse().OrderBy(lu => lu.TierReq).First().Location;
        // The streaming theme is the location's name before "_": "Gym_2" -> "Gym".
        player.StreamingTheme = player.Location.Select(l => l.Split('_')[0]).ToReadOnlyReactiveProperty();
        // No Facebook friends until the Facebook login brings them.
        player.FBPlayers = new Dictionary<string, FBPlayer>();
        Container.Bind(typeof(BaseData), typeof(PlayerData)).FromInstance(player);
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
