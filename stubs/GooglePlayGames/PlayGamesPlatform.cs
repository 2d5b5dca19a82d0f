// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): no network, so sign-in fails and scores are not posted.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>Saved games need a signed-in player, which never happens here.</summary>
            public Builder EnableSavedGames() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        /// <summary>
        /// The configuration is dropped, so EnableSavedGames and the other builder settings have no
        /// effect here.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform(); }

        /// <summary>Makes this the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public void ShowLeaderboardUI() { }
    }

    internal class PlayGamesLocalUser : ILocalUser
    {
        public string userName { get { return ""; } }
        public string id { get { return ""; } }
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
    }
}
