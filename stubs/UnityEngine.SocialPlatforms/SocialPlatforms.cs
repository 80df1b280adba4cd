// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): the social platform interfaces behind
// UnityEngine.Social (Social.Active, Social.localUser).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}
