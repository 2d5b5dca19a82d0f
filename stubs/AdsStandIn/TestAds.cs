// Stand-in support shared by the ironSource and Google Mobile Ads stand-ins: ads are ready only when a test says so.
namespace AdsStandIn
{
    /// <summary>Test-only switches. Game code never calls these; with no call no ad is ever ready.</summary>
    public static class TestAds
    {
        internal static int rewardedReady;
        internal static int interstitialReady;

        /// <summary>One more rewarded video is ready (for either SDK); showing it consumes it.</summary>
        public static void MakeRewardedReady()
        {
            rewardedReady++;
            IronSourceEvents.RewardedAvailabilityChanged(true);
        }

        /// <summary>One more interstitial is ready (for either SDK); showing it consumes it.</summary>
        public static void MakeInterstitialReady() { interstitialReady++; }

        public static void Reset()
        {
            rewardedReady = 0;
            interstitialReady = 0;
        }

        /// <summary>Consumes one ready ad of the kind counted by ready, if there is one.</summary>
        internal static bool Take(ref int ready)
        {
            bool any = ready > 0;
            ready -= any ? 1 : 0;
            return any;
        }
    }
}
