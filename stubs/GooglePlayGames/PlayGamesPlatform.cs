// Stand-in for Google Play Games plugin for Unity (GooglePlayGames, GooglePlayGames.BasicApi):
// a social platform whose authentication always answers false (no Play services here).
// Read-outs for hosts/tests: PlayGamesPlatform.Instance, PlayGamesPlatform.Configuration.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private readonly ILocalUser user = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; private set; }
        /// <summary>The configuration given to InitializeInstance (null before).</summary>
        public static PlayGamesClientConfiguration? Configuration { get; private set; }

        public ILocalUser localUser => user;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>Makes this platform UnityEngine.Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Instance ??= new PlayGamesPlatform();
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        public override string ToString() => "GooglePlayGames.PlayGamesPlatform";

        private sealed class PlayGamesLocalUser : ILocalUser
        {
            public bool authenticated => false;

            public void Authenticate(Action<bool, string> callback)
            {
                callback?.Invoke(false, "Google Play Games is not available");
            }
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () =>
            {
                DebugLogEnabled = false;
                Instance = null;
                Configuration = null;
            };
        }
#pragma warning restore CA2255
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        private readonly string[] scopes;

        private PlayGamesClientConfiguration(string[] scopes)
        {
            this.scopes = scopes;
        }

        public string[] Scopes => scopes ?? new string[0];

        public class Builder
        {
            private readonly List<string> scopes = new List<string>();

            public Builder AddOauthScope(string scope)
            {
                if (!scopes.Contains(scope)) scopes.Add(scope);
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(scopes.ToArray());
            }
        }
    }
}
