// Stand-in for Firebase Remote Config (old static API): fetches fail with no network, so the defaults stand.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success = 0, Failure = 1, Pending = 2 }
    public enum FetchFailureReason { Throttled = 1, Error = 2 }

    public struct ConfigInfo
    {
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
    }

    public sealed class ConfigValue
    {
        private readonly object value;
        internal ConfigValue(object value) { this.value = value; }
        public string StringValue { get { return Convert.ToString(value, CultureInfo.InvariantCulture) ?? ""; } }
        public long LongValue { get { long n; return long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0; } }
    }

    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        private static ConfigInfo info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };
        public static ConfigInfo Info { get { return info; } }
        public static IEnumerable<string> Keys { get { return new List<string>(defaults.Keys); } }

        public static void SetDefaults(IDictionary<string, object> newDefaults)
        {
            defaults.Clear();
            foreach (KeyValuePair<string, object> pair in newDefaults)
            {
                defaults[pair.Key] = pair.Value;
            }
        }

        /// <summary>There is no network: the fetch fails and Info says so.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // cacheExpiration is ignored: every call fails the same way and nothing is ever
            // throttled, unlike the SDK.
            info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
            return Task.FromException(new InvalidOperationException("Remote config fetch failed: no network"));
        }

        /// <summary>Nothing was ever fetched, so there is nothing to activate.</summary>
        public static bool ActivateFetched() { return false; }

        public static ConfigValue GetValue(string key)
        {
            object value;
            defaults.TryGetValue(key, out value);
            return new ConfigValue(value);
        }
    }
}
