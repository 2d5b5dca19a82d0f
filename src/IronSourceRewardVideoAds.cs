/*
 * Wraps the IronSource rewarded video behind a static instance set in Start. ShowRewardedVideoAds
 * does nothing without internet or while a show is in progress; the isShowAds flag blocks repeat
 * requests until the ad closes or fails to show, and both cases are handled by the two events
 * subscribed in Start and removed in OnDestroy.
 */
using Firebase.Analytics;
using solrezo;
using System.Collections;
using UnityEngine;

public class IronSourceRewardVideoAds : MonoBehaviour
{
	public delegate void RewardedVideoManagerVideoRewarded();

	private static IronSourceRewardVideoAds _instance;

	public RewardedVideoManagerVideoRewarded rewardedVideoManagerVideoRewarded;

	private bool isShowAds;

	private IEnumerator _CheckVideoRewaredAds;

	/// <summary>
	/// Returns null until an instance's Start has run; the most recent Start sets the value.
	/// </summary>
	public static IronSourceRewardVideoAds GetInstance()
	{
		return _instance;
	}

	private void Start()
	{
		_instance = this;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }

	private void OnEnable()
	{
	}

	private IEnumerator LoadVideoRewarded()
	{
		yield return new WaitForSeconds(5f);
	}

	private void OnDestroy()
	{
		// Static events keep a reference to this object, so the handlers are removed when it is
		// destroyed.
		IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
	}

	public void ShowRewardedVideoAds()
    {
        if (!MPHelper.checkInternetAvail())
        {
            return;
        }
        if (isShowAds)
		{
			return;
		}
		isShowAds = true;

		// isShowAds is cleared again when no video is available to show.
		if (IronSource.Agent.isRewardedVideoAvailable())
		{
			IronSource.Agent.showRewardedVideo();
        }
		else
		{
			isShowAds = false;
		}
	}

	private void RewardedVideoAdOpenedEvent()
	{
	}

	private void RewardedVideoAdClosedEvent()
	{
		isShowAds = false;
	}

	private void RewardedVideoAvailabilityChangedEvent(bool available)
	{
	}

	private void RewardedVideoAdStartedEvent()
	{
	}

	private void RewardedVideoAdEndedEvent()
	{
	}

	private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
	{
		Debug.LogError("IronSourcePlacement RewardedVideoAdRewardedEvent");
		// The delegate is invoked without a null check, so rewardedVideoManagerVideoRewarded must
		// be assigned before a reward arrives.
		rewardedVideoManagerVideoRewarded();
		FirebaseAnalytics.LogEvent("Ads_rewarded");
    }

	private void RewardedVideoAdShowFailedEvent(IronSourceError error)
	{
		isShowAds = false;
	}
}
