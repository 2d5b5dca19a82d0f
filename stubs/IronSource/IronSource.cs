// Stand-in for the ironSource SDK (global namespace, 6.x events): no ad is ready unless AdsStandIn.TestAds made one ready.
using System;
using AdsStandIn;

public class IronSourceAdUnits
{
    public static string REWARDED_VIDEO { get { return "rewardedvideo"; } }
    public static string INTERSTITIAL { get { return "interstitial"; } }
}

public class IronSourceError
{
    private readonly string description;
    internal IronSourceError(string description) { this.description = description; }
    public override string ToString() { return description; }
}

public class IronSourcePlacement
{
    private readonly string rewardName;
    internal IronSourcePlacement(string rewardName) { this.rewardName = rewardName; }
    public string getRewardName() { return rewardName; }
}

public class IronSourceEvents
{
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
#pragma warning disable 67
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;
    public static event Action onInterstitialAdClickedEvent;
#pragma warning restore 67
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClosedEvent;
    internal static void RewardedAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }

    /// <summary>A ready video plays to its end at once: opened, started, ended, rewarded, closed.</summary>
    internal static void ShowRewarded()
    {
        if (!TestAds.Take(ref TestAds.rewardedReady))
        {
            onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError("No ads to show"));
            return;
        }
        // All these events fire inside the show call, one after another, whereas the SDK raises
        // them over the ad's playback.
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("Reward"));
        onRewardedVideoAdClosedEvent?.Invoke();
        // Unavailability is raised here once the last ready video has been used, whereas the SDK
        // sends its own availability updates as videos load.
        if (TestAds.rewardedReady == 0)
        {
            onRewardedVideoAvailabilityChangedEvent?.Invoke(false);
        }
    }

    internal static void LoadInterstitial()
    {
        if (TestAds.interstitialReady > 0)
        {
            onInterstitialAdReadyEvent?.Invoke();
        }
        else
        {
            onInterstitialAdLoadFailedEvent?.Invoke(new IronSourceError("No fill"));
        }
    }

    internal static void ShowInterstitial()
    {
        // No loadInterstitial is needed first: a show succeeds whenever TestAds holds a ready
        // interstitial, whereas the SDK shows only one that has loaded.
        if (!TestAds.Take(ref TestAds.interstitialReady))
        {
            onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError("No ads to show"));
            return;
        }
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }
}

public class IronSource
{
    private static readonly IronSource agent = new IronSource();
    public static IronSource Agent { get { return agent; } }
    public void init(string appKey, params string[] adUnits) { }
    public void setAdaptersDebug(bool enabled) { }
    public void validateIntegration() { }
    public void onApplicationPause(bool isPaused) { }
    public bool isRewardedVideoAvailable() { return TestAds.rewardedReady > 0; }
    public void showRewardedVideo() { IronSourceEvents.ShowRewarded(); }
    public void loadInterstitial() { IronSourceEvents.LoadInterstitial(); }
    public void showInterstitial() { IronSourceEvents.ShowInterstitial(); }
}
