using System;
using UniRx;
using UnityEngine;

/// <summary>
/// The player's Facebook session: login and logout, the profile picture, invites, and the login
/// events.
/// </summary>
public class FacebookService
{
    public ReactiveProperty<bool> IsLoggedToFacebook = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> PlayerDataFetched = new ReactiveProperty<bool>(false);
    public ReactiveProperty<Texture> ProfilePicTex = new ReactiveProperty<Texture>();
    public Subject<System.Tuple<FacebookEvent, object>> FacebookEvents = new Subject<System.Tuple<FacebookEvent, object>>();

    /// <summary>
    /// Without a Facebook session to open, the login answers cancelled at once.
    /// </summary>
    public void Login(string fromWhere)
    {
        FacebookEvents.OnNext(System.Tuple.Create(FacebookEvent.LOGIN_CANCELLED, (object)fromWhere));
    }

    public void Logout()
    {
        IsLoggedToFacebook.Value = false;
    }

    public void SendAppRequestFriendSelector(string message, string title)
    {
    }
}
