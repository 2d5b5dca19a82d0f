/*
 * Shows a popup with the coins, gems and stamina granted by a push message, and credits them to
 * the player on claim. The amounts are read from PlayerPrefs on each enable and set to zero there
 * on claim. isClaim blocks a second claim per opening. A rewarded video can double the coins
 * first: the IronSource reward callback and a Google Mobile Ads reward handler both double
 * curCoinsBonus and then claim. The IronSource handlers are attached in Start and removed in
 * OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.UI;
using solrezo.DataManager;
using TMPro;
using solrezo.BaseController;
using solrezo.Items;
using CodeStage.AntiCheat.ObscuredTypes;

namespace solrezo.ui
{
    public class NotificationMoneyControl : MonoBehaviour
    {
        [SerializeField] private TMP_Text lblCoins;
        [SerializeField] private TMP_Text lblGems;
        [SerializeField] private TMP_Text lblStaminas;
        [SerializeField] private GameObject itemCoins;
        [SerializeField] private GameObject itemGems;
        [SerializeField] private GameObject itemStaminas;
        private int curCoinsBonus;
        private int curGemsBonus;
        private int curStaminasBonus;
        [SerializeField] private Button btnX2;
        private GoogleMobileAds.Api.RewardBasedVideoAd rewardBasedVideo;
        /// <summary>
        /// Set on the first claim and cleared on each enable.
        /// </summary>
        private bool isClaim;
        // The popup is kept under MainController and reopened for later pushes, so each opening
        // reads the amounts stored now and can be claimed once.
        void OnEnable()
        {
            isClaim = false;
            curGemsBonus = PlayerPrefs.GetInt("GemsBonusFromPushMsg",0);
            curCoinsBonus = PlayerPrefs.GetInt("CoinBonusFromPushMsg",0);
            curStaminasBonus = PlayerPrefs.GetInt("StaminasBonusFromPushMsg",0);
            // Each reward row is shown only when its amount is above zero.
            itemCoins.SetActive(curCoinsBonus>0);
            itemGems.SetActive(curGemsBonus>0);
            itemStaminas.SetActive(curStaminasBonus>0);
            lblCoins.text = MPHelper.FormatGameMoney(curCoinsBonus);
            lblGems.text = MPHelper.FormatGameMoney(curGemsBonus);
            lblStaminas.text = MPHelper.FormatGameMoney(curStaminasBonus);
            // The double-reward button works only while a connection is reported.
            if(MPHelper.checkInternetAvail()){
                btnX2.interactable = true;
            }else{
                btnX2.interactable = false;
            }
        }

        /// <summary>
        /// IronSource events are static, so the handlers are attached once per instance and
        /// detached in OnDestroy, which keeps them from calling a destroyed popup.
        /// </summary>
        void Start()
        {
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
        }
        private void OnDestroy(){
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent -= RewardedVideoAdClickedEvent;
        }
        /// <summary>
        /// Loads the next Google rewarded video only when online. It is called after a video closes
        /// so that a new one is ready.
        /// </summary>
        private void RequestRewardBasedVideo(){
            if(MPHelper.checkInternetAvail()){
                string adUnitId = AdsGoogleConfig.adUnitIdRewar;
                GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder()
                    .AddTestDevice("TEST_DEVICE_ID_1")
                    .AddTestDevice("TEST_DEVICE_ID_2")
                        .Build();

                rewardBasedVideo.LoadAd(request, adUnitId);
            }
        }
        /// <summary>
        /// The guard makes repeat calls do nothing until the popup is enabled again, for example a
        /// button tap while an Invoke is pending.
        /// </summary>
        public void ClaimCoinsAction(){
            if(isClaim){return;}
            isClaim = true;
            Debug.Log("ClaimCoinsAction");
            PlayerDataModel _playerModel = GameDataManager.GetInstance().playerData._playerdata;
            // Gems, coins and stamina are credited, the on-screen player is refreshed if there is
            // one, and the data is saved. Only then are the stored amounts set to zero, the
            // summary popup opened and this popup hidden.
            _playerModel.IncreaseDiamond(curGemsBonus,CurrencyDestination.SellItem);
            _playerModel.IncreaseMoney(curCoinsBonus,CurrencyDestination.SellItem);
            _playerModel.stamina += curStaminasBonus;
            if(PlayerController.Instance != null){
                PlayerController.Instance.UpdatePlayerData();
            }
            PlayerManager.GetInstance().SavePlayerData();
            MainController.GetInstance().ShowPopupAddMoney(curCoinsBonus,curGemsBonus,curStaminasBonus,0);
            // With the stored amounts at zero, the next opening shows no reward rows until a new
            // push stores more.
            PlayerPrefs.SetInt("GemsBonusFromPushMsg",0);
            PlayerPrefs.SetInt("CoinBonusFromPushMsg",0);
            PlayerPrefs.SetInt("StaminasBonusFromPushMsg",0);
            PlayerPrefs.Save();
            this.gameObject.SetActive(false);
            Debug.Log("ClaimCoinsAction2");
        }
        public void X2CoinAction(){
            if(IronSource.Agent.isRewardedVideoAvailable()){
                // The button is disabled before the video plays, so it cannot start a second one.
                // Only IronSource videos are shown here.
                btnX2.interactable = false;
                IronSource.Agent.showRewardedVideo();
            }
        }
        /// <summary>
        /// Doubles the coins only: for example, 500 becomes 1000 while gems and stamina stay the
        /// same. The claim runs one second later through Invoke by method name, and x2CoinsPush
        /// counts how many times this doubling has happened.
        /// </summary>
        public void RewardedVideoManagerVideoRewarded(){
            if(this.gameObject.activeInHierarchy){
                curCoinsBonus += curCoinsBonus;
                Invoke("ClaimCoinsAction",1);
                int countAds = PlayerPrefs.GetInt("x2CoinsPush",0);
                countAds++;
                PlayerPrefs.SetInt("x2CoinsPush",countAds);
                PlayerPrefs.Save();
            }
        }
        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoLoaded event received");
        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
        {
            print("HandleRewardBasedVideoFailedToLoad event received");
        }

        public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoOpened event received");
        }

        public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoStarted event received");
        }

        /// <summary>
        /// Closing a Google video requests the next one.
        /// </summary>
        public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            RequestRewardBasedVideo();
        }

        /// <summary>
        /// Unlike the IronSource path, this claims at once. The logged coin value is the doubled
        /// amount, since the claim does not reset curCoinsBonus.
        /// </summary>
        public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
        {
            if(this.gameObject.activeInHierarchy){
                curCoinsBonus += curCoinsBonus;
                ClaimCoinsAction();
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_rewarded");
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_rewarded_notification",  "Coins", this.curCoinsBonus.ToString());
            }
        }

        public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
            print("HandleRewardBasedVideoLeftApplication event received");
        }
        void RewardedVideoAdOpenedEvent() {
        }
        
        void RewardedVideoAdClosedEvent() {
        }

        void RewardedVideoAvailabilityChangedEvent(bool available) {}

        void RewardedVideoAdStartedEvent() {}

        void RewardedVideoAdEndedEvent() {}

        /// <summary>
        /// Does the same doubling, delayed claim and counter as RewardedVideoManagerVideoRewarded,
        /// plus two analytics events. The active check skips rewards that arrive after the popup
        /// has been hidden.
        /// </summary>
        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement) {
            // The Rewarded Video ad was displayed and the user should receive the reward
            if(this.gameObject.activeInHierarchy){
                curCoinsBonus += curCoinsBonus;
                Invoke("ClaimCoinsAction",1);
                int countAds = PlayerPrefs.GetInt("x2CoinsPush",0);
                countAds++;
                PlayerPrefs.SetInt("x2CoinsPush",countAds);
                PlayerPrefs.Save();
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_rewarded");
                Firebase.Analytics.FirebaseAnalytics.LogEvent("Ads_rewarded_notification");
            }
        }

        void RewardedVideoAdShowFailedEvent(IronSourceError error) {
        }

        // Indicates that the user has clicked RewardedVideoAd, typically referes to leaving the app
        void RewardedVideoAdClickedEvent(IronSourcePlacement ssp) {
            // Only logs the reward name of the clicked placement.
            Debug.Log("unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
        }
    }
}
