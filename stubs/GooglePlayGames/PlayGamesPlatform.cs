// Stand-in for Google Play Games plugin for Unity (GooglePlayGames, GooglePlayGames.BasicApi):
// a social platform whose authentication always answers false (no Play services here).
// Activate() makes it UnityEngine.Social.Active; the configuration is not kept.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public ILocalUser localUser { get; } = new PlayGamesLocalUser();

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
        }

        /// <summary>Makes a PlayGamesPlatform UnityEngine.Social.Active.</summary>
        public static void Activate()
        {
            UnityEngine.Social.Active = new PlayGamesPlatform();
        }

        private sealed class PlayGamesLocalUser : ILocalUser
        {
            public bool authenticated => false;

            public void Authenticate(Action<bool, string> callback)
            {
                callback(false, "Google Play Games is not available");
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder AddOauthScope(string scope) => this;

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}
