using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's Facebook session: login and logout, the profile picture and the friends
/// (PlayerData.FBPlayers), invites, and the login events.
/// </summary>
public class FacebookService : IInitializable
{
    [Inject]
    private PlayerData player;
    [Inject]
    private FacebookAPIService api;

    public ReactiveProperty<bool> IsLoggedToFacebook = new ReactiveProperty<bool>(false);
    /// <summary>
    /// True once the picture and the friends of the logged-in user arrived; false again on logout.
    /// </summary>
    public ReactiveProperty<bool> PlayerDataFetched = new ReactiveProperty<bool>(false);
    public ReactiveProperty<Texture> ProfilePicTex = new ReactiveProperty<Texture>();

    private readonly Subject<Tuple<FacebookEvent, object>> facebookEvents = new Subject<Tuple<FacebookEvent, object>>();

    /// <summary>
    /// The login's answer (LOGIN, LOGIN_CANCELLED or LOGIN_FAILED) with where the login was asked from.
    /// </summary>
    public IObservable<Tuple<FacebookEvent, object>> FacebookEvents { get { return facebookEvents; } }

    public void Initialize()
    {
        FB.Init();
    }

    /// <summary>
    /// On success the session counts as logged in before LOGIN is published; the picture and the
    /// friends are fetched after.
    /// </summary>
    public void Login(string fromWhere)
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result =>
        {
            if (result.Cancelled)
            {
                facebookEvents.OnNext(Tuple.Create(FacebookEvent.LOGIN_CANCELLED, (object)fromWhere));
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                facebookEvents.OnNext(Tuple.Create(FacebookEvent.LOGIN_FAILED, (object)fromWhere));
            }
            else
            {
                IsLoggedToFacebook.Value = true;
                facebookEvents.OnNext(Tuple.Create(FacebookEvent.LOGIN, (object)fromWhere));
                FetchPlayerData();
            }
        });
    }

    private void FetchPlayerData()
    {
        api.GetFriends().Zip(api.GetProfilePicture(), (friends, picture) =>
        {
            foreach (var friend in friends)
            {
                player.FBPlayers[friend.Key] = friend.Value;
            }
            ProfilePicTex.Value = picture;
            return true;
        }).Subscribe(fetched => PlayerDataFetched.Value = fetched, e => Debug.LogWarning(e.Message));
    }

    public void Logout()
    {
        FB.LogOut();
        player.FBPlayers.Clear();
        PlayerDataFetched.Value = false;
        ProfilePicTex.Value = null;
        IsLoggedToFacebook.Value = false;
    }

    /// <summary>
    /// Opens Facebook's friend selector; every friend the request is sent to counts in FriendsInvited.
    /// </summary>
    public void SendAppRequestFriendSelector(string message, string title)
    {
        FB.AppRequest(message, title: title, callback: result =>
        {
            if (result.To != null)
            {
                player.FriendsInvited.Value += result.To.Count();
            }
        });
    }
}
