/*
 * Wraps the Google Mobile Ads rewarded video singleton for the UI. While enabled it subscribes to
 * the ad's events, and it loads a first ad five seconds after being enabled. ShowRewardedVideoAds
 * either shows a ready ad at once or starts a coroutine that shows an alert and polls readiness
 * once a second, re-requesting along the way, before reporting failure. A granted reward invokes
 * the public rewardedVideoManagerVideoRewarded delegate and logs an analytics event, and closing
 * an ad starts the next load. The static instance is set in Start, so GetInstance returns null
 * until Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace solrezo.ui
{
    public class RewardedVideoManager : MonoBehaviour
    {

        /// <summary>
        /// Assigned in Start; if several managers start, the last one to start is what GetInstance
        /// returns.
        /// </summary>
        static RewardedVideoManager _instance;
        /// <summary>
        /// The SDK's shared ad object, fetched in OnEnable; every load, show and readiness check
        /// goes through it.
        /// </summary>
        GoogleMobileAds.Api.RewardBasedVideoAd rewardBasedVideo;

        public static RewardedVideoManager GetInstance()
        {
            return _instance;
        }

        private void Start()
        {
            _instance = this;
        }

        private void RequestRewardBasedVideo()
        {
            // When offline the load is skipped and nothing retries here; later attempts come from
            // the show poll, the close handler or the next OnEnable.
            if (!MPHelper.checkInternetAvail())
            {
                return;
            }
            string adUnitId = AdsGoogleConfig.adUnitIdRewar;

            GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID_1")
                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();

            this.rewardBasedVideo.LoadAd(request,adUnitId);
        }

        void OnEnable()
        {
            // Get singleton reward based video ad reference.
            this.rewardBasedVideo = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;

            // RewardBasedVideoAd is a singleton, so handlers should be added only once.
            this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
            this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
            this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
            this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
            this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
            this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
            this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
            // The first load waits five seconds in LoadVideoRewarded rather than running inside
            // OnEnable.
            StartCoroutine(LoadVideoRewarded());
            // Load the rewarded video ad.
        }
        IEnumerator LoadVideoRewarded()
        {
            yield return new WaitForSeconds(5);
            RequestRewardBasedVideo();
        }
        void OnDisable()
        {
            // Removes exactly the handlers added in OnEnable, so disable and enable cycles do not
            // stack duplicate subscriptions on the shared ad object.
            if (this.rewardBasedVideo != null)
            {
                // Remove all event handlers
                this.rewardBasedVideo.OnAdLoaded -= this.HandleRewardBasedVideoLoaded;
                this.rewardBasedVideo.OnAdFailedToLoad -= this.HandleRewardBasedVideoFailedToLoad;
                this.rewardBasedVideo.OnAdOpening -= this.HandleRewardBasedVideoOpened;
                this.rewardBasedVideo.OnAdStarted -= this.HandleRewardBasedVideoStarted;
                this.rewardBasedVideo.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
                this.rewardBasedVideo.OnAdClosed -= this.HandleRewardBasedVideoClosed;
                this.rewardBasedVideo.OnAdLeavingApplication -= this.HandleRewardBasedVideoLeftApplication;
            }
        }

        /// <summary>
        /// True while a show attempt is in progress, so repeated calls during the polling coroutine
        /// return early; each exit path of CheckVideoRewaredAds sets it back to false.
        /// </summary>
        bool isShowAds = false;
        /// <summary>
        /// Handle to the running poll, kept so that a new poll can stop an old one before starting.
        /// </summary>
        IEnumerator _CheckVideoRewaredAds;
        public void ShowRewardedVideoAds()
        {
            if(!MPHelper.checkInternetAvail())
            {
                return;
            }
            if (isShowAds)
            {
                return;
            }
            isShowAds = true;
            if (this.rewardBasedVideo.IsLoaded())
            {
                this.rewardBasedVideo.Show();
                // Reset right after Show because no polling is needed when the ad was already
                // loaded.
                isShowAds = false;
            } else
            {
                if (_CheckVideoRewaredAds != null)
                {
                    StopCoroutine(_CheckVideoRewaredAds);
                }
                _CheckVideoRewaredAds = CheckVideoRewaredAds();
                StartCoroutine(_CheckVideoRewaredAds);
            }
        }
        /// <summary>
        /// Checks readiness about 1, 2, 3, 4 and 5 seconds after the alert opens, closing the alert
        /// and showing the ad at the first hit. For example, an ad that finishes loading at 2.5 s
        /// is shown at the third check, about 3 s in.
        /// </summary>
        IEnumerator CheckVideoRewaredAds()
        {
            MainController.GetInstance().ShowAlertVideoAds();
            yield return new WaitForSeconds(1f);
            if (this.rewardBasedVideo.IsLoaded())
            {
                MainController.GetInstance().ClosePopupAlertAds();
                this.rewardBasedVideo.Show();
                isShowAds = false;
                yield break;
            }
            yield return new WaitForSeconds(1f);
            if (this.rewardBasedVideo.IsLoaded())
            {
                MainController.GetInstance().ClosePopupAlertAds();
                this.rewardBasedVideo.Show();
                isShowAds = false;
                yield break;
            }
            // After two misses a fresh load is requested, which covers a startup load that failed
            // or was skipped while offline.
            RequestRewardBasedVideo();
            yield return new WaitForSeconds(1f);
            if (this.rewardBasedVideo.IsLoaded())
            {
                MainController.GetInstance().ClosePopupAlertAds();
                this.rewardBasedVideo.Show();
                isShowAds = false;
                yield break;
            }
            yield return new WaitForSeconds(1f);
            if (this.rewardBasedVideo.IsLoaded())
            {
                MainController.GetInstance().ClosePopupAlertAds();
                this.rewardBasedVideo.Show();
                isShowAds = false;
                yield break;
            }
            yield return new WaitForSeconds(1f);
            if (this.rewardBasedVideo.IsLoaded())
            {
                MainController.GetInstance().ClosePopupAlertAds();
                this.rewardBasedVideo.Show();
                isShowAds = false;
                yield break;
            }
            // All five checks missed: the guard is cleared, the failure alert is shown and another
            // load is started for the next attempt.
            isShowAds = false;
            MainController.GetInstance().ShowAlertVideoAdsFailed();
            RequestRewardBasedVideo();
        }

        /// <summary>
        /// This handler and the failed-load, opened, started and left-application handlers only
        /// print a log line.
        /// </summary>
        public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
        {
            MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");

        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
        {
            MonoBehaviour.print(
                "HandleFailedToReceiveAd event received with message: " + args.Message);

        }

        public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
        {
            MonoBehaviour.print("HandleRewardBasedVideoOpened event received");

        }

        public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
        {
            MonoBehaviour.print("HandleRewardBasedVideoStarted event received");

        }

        public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
        {
            // Loads the next ad as soon as one closes, so a later show call is likely to find an
            // ad ready.
            RequestRewardBasedVideo();
        }

        public delegate void RewardedVideoManagerVideoRewarded();
        /// <summary>
        /// Callers assign the action to run when a reward is earned; HandleRewardBasedVideoRewarded
        /// invokes it once for each reward event.
        /// </summary>
        public RewardedVideoManagerVideoRewarded rewardedVideoManagerVideoRewarded;
        public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
        {
            rewardedVideoManagerVideoRewarded.Invoke();
            // The analytics event is logged after the reward delegate has run.
            Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_rewarded");
        }

        public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
        {

            MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");

        }
    }
}
