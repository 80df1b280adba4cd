using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class FacebookManager : MonoBehaviour
{
    [Inject]
    private FacebookService fb;

    [Inject]
    private LocalizationService loc;

    [Inject]
    private ApplicationStateService applicationState;

    public Button FameTubeLoginButton;

    private void Start()
    {
        // The login button can be pressed only while not logged in.
        fb.IsLoggedToFacebook.Select((bool logged) => !logged).SubscribeToInteractable(FameTubeLoginButton).AddTo(this);
    }

    private void CheckCloudSyncOnConnect()
    {
    }

    public void Login(string fromWhere)
    {
        // Does nothing when already logged in, so no loading operation is left waiting.
        if (!fb.IsLoggedToFacebook.Value)
        {
            LoadingOperation loadingOperation = new LoadingOperation(LoadingOperation.Operation.FACEBOOK, "Login_" + fromWhere);
            applicationState.LoadingOperations.Add(loadingOperation);
            // Take(1) removes the loading entry on the first login outcome, whether success,
            // failure or cancel. The subscription is made before fb.Login so that an event raised
            // at once is not missed.
            fb.FacebookEvents.Where((Tuple<FacebookEvent, object> e) => e.Item1 == FacebookEvent.LOGIN || e.Item1 == FacebookEvent.LOGIN_FAILED || e.Item1 == FacebookEvent.LOGIN_CANCELLED).Take(1).Subscribe(delegate
            {
                applicationState.LoadingOperations.Remove(loadingOperation);
            }).AddTo(this);
            fb.Login(fromWhere);
        }
    }

    public void Logout()
    {
        fb.Logout();
    }

    public void Apprequest()
    {
        string message = loc.Text("CODE.Facebook.InviteMessage");
        string title = loc.Text("CODE.Facebook.InviteTitle");
        fb.SendAppRequestFriendSelector(message, title);
    }
}
