using System.Collections.Generic;
using System.Linq;
using Zenject;

/// <summary>
/// The other players the game shows: the leaderboard's players, the superstar who gives the
/// goals, and the boss opponents.
/// </summary>
public class SocialPlatformService
{
    [Inject]
    private PlayerData player;

    /// <summary>
    /// The leaderboard's players by id, as they are now: the NPCs (by name), the Facebook friends
    /// (by Facebook id; their looks are not known here, so a plain avatar with their name, which
    /// the avatar controller dresses at random) and the player (by playerId).
    /// </summary>
    public Dictionary<string, PlatformPlayer> AvailablePlayers
    {
        get
        {
            var players = avatarAssetManager.Npcs.Keys.ToDictionary(npc => npc, npc => new PlatformPlayer { avatar = avatarAssetManager.GetAvatarForNpc(npc) });
            foreach (var friend in player.FBPlayers)
            {
                players[friend.Key] = new PlatformPlayer { avatar = new Avatar { DisplayName = { Value = friend.Value.Name } } };
            }
            players[player.playerId] = new PlatformPlayer { avatar = player.Avatar };
            return players;
        }
    }

    [Inject]
    private AvatarAssetManager avatarAssetManager;
    [Inject]
    private FollowersLeaderboardService leaderboardService;

    private Avatar superstar;

    /// <summary>
    /// The superstar who gives the goals: the same avatar on every call.
    /// </summary>
    public Avatar GetSuperstarAvatar()
    {
        if (superstar == null)
        {
            superstar = new Avatar("Stella Star", Avatar.Gender.FEMALE, UnityEngine.Color.white, new Dictionary<EquippableItemType, string>());
        }
        return superstar;
    }

    /// <summary>
    /// A random NPC as the boss, in the fame tier the difficulty gives: the player's tier for
    /// normal, one tier lower or higher per step easier or harder, within the fame tiers.
    /// </summary>
    public PublicPlayerData GetNextBossByDifficulty(BossDifficulty difficulty)
    {
        List<string> npcs = avatarAssetManager.Npcs.Keys.ToList();
        TierID playerTier = leaderboardService.CurrentLeaderboardTier.Value.Id;
        List<TierID> tiers = leaderboardService.LeaderboardTiers.Select(t => t.Id).ToList();
        int index = tiers.IndexOf(playerTier) + (int)difficulty - (int)BossDifficulty.normal;
        return new PublicPlayerData {
            avatar = avatarAssetManager.GetAvatarForNpc(npcs[GameService.RandomNumber(0, npcs.Count)]),
            leaderboardTier = tiers[UnityEngine.Mathf.Clamp(index, 0, tiers.Count - 1)]
        };
    }
}
