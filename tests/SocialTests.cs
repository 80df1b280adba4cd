using System.Collections.Generic;
using System.Linq;
using DorroRia.Common.Authentication;
using Facebook.Unity;
using PlayFab.Stub;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Facebook login, picture and invites; the social account link; Google Play sign-in; the leaderboard.
public class SocialTests
{
    static PlayerData Start()
    {
        var player = Play.Main();
        player.TutorialStep.Value = 1;
        EngineHost.Run(1f, 0.1f);
        return player;
    }

    /// <summary>
    /// The picture sits beside the FametubeManager object under its parent, while the avatar is a
    /// child of it.
    /// </summary>
    static GameObject Pic() => GameHost.Find<FametubeManager>().transform.parent.Find("ProfilePic").gameObject;
    static GameObject Avatar() => GameHost.Find<FametubeManager>().transform.Find("ProfileAvatar").gameObject;

    [Fact]
    public void ACancelledLoginEndsItsLoadingOperationAndKeepsTheAvatar()
    {
        Start();
        var manager = GameHost.Find<FacebookManager>();
        var loading = GameHost.Resolve<ApplicationStateService>().LoadingOperations;
        var opened = new List<string>();
        // Records the id of each loading operation as it is added, because the operation is
        // removed again once the login ends.
        loading.ObserveAdd().Subscribe(e => opened.Add(e.Value.id));

        manager.Login("Fametube");
        EngineHost.Step(0.1f);

        // The login opened exactly one operation, named after its source, and the empty collection
        // shows that it was closed.
        Assert.Equal(new[] { "Login_Fametube" }, opened);
        Assert.Empty(loading);
        Assert.False(GameHost.Resolve<FacebookService>().IsLoggedToFacebook.Value);
        Assert.True(manager.FameTubeLoginButton.interactable);
        Assert.False(Pic().activeSelf);
        Assert.True(Avatar().activeSelf);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ALoggedInUserShowsTheirPictureUntilLogoutAndInvitesCount()
    {
        var player = Start();
        // Logs in a user with three friends; the flag marks whether a friend plays, and here only
        // Ann does.
        FB.SetLoggedInUser("fb-me", ("fb-1", "Ann", true), ("fb-2", "Bob", false), ("fb-3", "Cid", false));
        var manager = GameHost.Find<FacebookManager>();

        manager.Login("Fametube");
        EngineHost.Step(0.1f);

        Assert.Empty(GameHost.Resolve<ApplicationStateService>().LoadingOperations);
        Assert.False(manager.FameTubeLoginButton.interactable);
        Assert.True(Pic().activeSelf);
        Assert.False(Avatar().activeSelf);
        Assert.Equal(new[] { "Ann", "Bob", "Cid" }, player.FBPlayers.Values.Select(f => f.Name));
        Assert.Equal(1, player.FBPlayers.Values.Count(f => f.Playing));

        // After one request, FriendsInvited is 2 with the three friends above, one of whom plays.
        manager.Apprequest();
        Assert.Equal(2L, player.FriendsInvited.Value);

        manager.Logout();
        EngineHost.Step(0.1f);
        Assert.False(Pic().activeSelf);
        Assert.True(Avatar().activeSelf);
        Assert.True(manager.FameTubeLoginButton.interactable);
        // Logout also clears the friend list that was loaded at login.
        Assert.Empty(player.FBPlayers);
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// For "free", no account holds fb-me; for "device", the device's own account does; for
    /// "other", a second account does, and only that case is a conflict.
    /// </summary>
    [Theory]
    [InlineData("free")]
    [InlineData("device")]
    [InlineData("other")]
    public void ASocialIdOfAnotherAccountIsAConflictWithItsSave(string holder)
    {
        Start();
        PlayFabAccount device = GameHost.Server.Accounts.Single();
        if (holder == "device") device.FacebookId = "fb-me";
        if (holder == "other") GameHost.Server.Accounts.Add(new PlayFabAccount { PlayFabId = "OTHER", FacebookId = "fb-me" });
        // This is the local data the link compares against: it names the device's PlayFabId and,
        // in the device case, carries the same Facebook ID.
        var devicePlayer = new JSONObject("{\"AccountInfo\":{\"PlayFabId\":\"" + device.PlayFabId + "\""
            + (holder == "device" ? ",\"FacebookInfo\":{\"FacebookId\":\"fb-me\"}" : "") + "}}");
        var links = GameHost.Resolve<AccountLinkService>();

        // Subscribe starts the resolve. The result is read from ResolvedAccount or
        // SocialAccountConflict after the engine runs.
        links.ResolveWithSocialAccount(devicePlayer, new SocialPlatformAccountId(SocialPlatformType.facebook, "fb-me")).Subscribe();
        EngineHost.Run(1f, 0.1f);

        if (holder == "other")
        {
            Assert.False(links.ResolvedAccount.HasValue);
            Assert.Same(devicePlayer, links.SocialAccountConflict.Value.LocalData);
            Assert.Equal("OTHER", new PlayFabAccountIds(links.SocialAccountConflict.Value.SocialData).PlayFabId);
            // On a conflict the device account stays unlinked, and the conflict carries both the
            // local data and the other account's data.
            Assert.Null(device.FacebookId);
        }
        else
        {
            Assert.False(links.SocialAccountConflict.HasValue);
            Assert.Same(devicePlayer, links.ResolvedAccount.Value);
            Assert.Equal("fb-me", device.FacebookId);
        }
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ARefusedPlatformSignInIsRecordedAndNotRetriedAtBoot()
    {
        var player = Start();
        // Boot has already asked once in this app version and recorded a refusal.
        Assert.Equal(Application.version, player.SocialPlatformPermissionAskedVersion);
        Assert.False(player.SocialPlatformPermissionState);
        Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);

        // Clearing Social.Active shows whether AuthToSocialPlatform installs the Play Games
        // platform again; after the recorded refusal it does not.
        Social.Active = null;
        GameHost.Resolve<AccountLinkService>().AuthToSocialPlatform();
        Assert.IsNotType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
    }

    [Fact]
    public void TheLeaderboardShowsThePlayerFriendsAndNpcsWithAvatars()
    {
        var player = Start();
        FB.SetLoggedInUser("fb-me", ("fb-1", "Ann", true));
        GameHost.Find<FacebookManager>().Login("Leaderboard");
        var popup = GameHost.Find<LeaderboardAvatarPopupManager>();
        string npc = GameHost.Resolve<AvatarAssetManager>().Npcs.Keys.First();

        // Covers one entry for the player, one for the Facebook friend and one for the first NPC,
        // whose shown name is its key.
        foreach (var (id, name) in new[] { (player.playerId, player.Avatar.DisplayName.Value), ("fb-1", "Ann"), (npc, npc) })
        {
            popup.SetupForAvatar(id);
            EngineHost.Step(0.1f);
            // Single requires exactly one container after each setup, so the entry for the
            // previous avatar must be gone.
            var shown = popup.GetComponentsInChildren<LeaderboardContainer>(true).Single();
            Assert.Equal(name, shown.GetComponentInChildren<Text>(true).text);
            Assert.Equal(name, shown.GetComponentInChildren<OtherAvatarController>(true).avatar.DisplayName.Value);
        }
        Assert.Empty(EngineHost.Errors);
    }
}
