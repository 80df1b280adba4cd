using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UniRx;
using UnityEngine;

/// <summary>
/// Calls to the Facebook Graph API for the logged-in user; a Graph error ends the stream with an
/// exception. Bound by MainDependencyInstaller.
/// </summary>
public class FacebookAPIService
{
    public IObservable<Texture> GetProfilePicture()
    {
        return Graph("/me/picture?type=square&width=128&height=128").Select(result => (Texture)result.Texture);
    }

    /// <summary>
    /// The user's friends by Facebook id; Playing tells whether the friend installed the game.
    /// </summary>
    public IObservable<Dictionary<string, FBPlayer>> GetFriends()
    {
        return Graph("/me/friends?fields=id,name,installed").Select(result =>
            new JSONObject(result.RawResult).asJSONObject("data", JSONObject.Type.ARRAY).list.ToDictionary(
                f => f.asString("id", f.toError<string>()),
                f => new FBPlayer { Name = f.asString("name", () => string.Empty), Playing = f.asBool("installed", () => false) }));
    }

    IObservable<IGraphResult> Graph(string query)
    {
        return Observable.Create<IGraphResult>(observer =>
        {
            FB.API(query, HttpMethod.GET, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    observer.OnError(new Exception("Facebook " + query + ": " + result.Error));
                    return;
                }
                observer.OnNext(result);
                observer.OnCompleted();
            });
            return Disposable.Empty;
        });
    }
}
