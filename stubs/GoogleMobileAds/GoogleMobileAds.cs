// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, v3 API, Vungle mediation extras): loads get no fill unless AdsStandIn.TestAds made an ad ready.
using System;
using AdsStandIn;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public Builder AddMediationExtras(Mediation.MediationExtras extras) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs { }

    public class InterstitialAd
    {
        public InterstitialAd(string adUnitId) { }
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning disable 67
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 67

        /// <summary>
        /// Loaded or failed is raised before LoadAd returns, so a handler runs inside the caller's
        /// call, unlike the SDK, which raises it later once the ad server answers.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            if (TestAds.interstitialReady > 0)
            {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
        }

        public void Destroy() { }
    }

    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
        public static RewardBasedVideoAd Instance { get { return instance; } }
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable 67
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 67

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (IsLoaded())
            {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
        }

        /// <summary>
        /// This follows the TestAds counter, not whether LoadAd ran, whereas in the SDK it turns
        /// true only after a load has succeeded.
        /// </summary>
        public bool IsLoaded() { return TestAds.rewardedReady > 0; }

        /// <summary>A ready video plays to its end at once: opening, started, rewarded, closed.</summary>
        public void Show()
        {
            if (!TestAds.Take(ref TestAds.rewardedReady))
            {
                return;
            }
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace GoogleMobileAds.Api.Mediation
{
    public abstract class MediationExtras { }
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
    public class VungleInterstitialMediationExtras : MediationExtras
    {
        public void SetAllPlacements(string[] placements) { }
    }
}
