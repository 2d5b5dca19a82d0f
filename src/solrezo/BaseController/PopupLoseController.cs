/*
 * Drives the defeat popup. ShowPopupLose reads the current level, computes the coin and gem
 * rewards, shows play time, rank and rewards, credits and saves them, plays the lose sound and
 * logs an analytics event. For the popup's lifetime it also listens to IronSource rewarded-video
 * events. A reward received while the popup is active schedules ClaimX2Coins half a second later,
 * which credits the same coin bonus again and shows the doubled total. coinBonus carries the
 * amount between those two steps. The Replay and Home actions reset the time scale and load a
 * scene.
 */
using UnityEngine;
using Firebase.Analytics;
using Thinksquirrel.Tsps;
using UnityEngine.UI;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.model;
using Solrezo.DK.UI;
using TMPro;

namespace solrezo.BaseController
{
    public class PopupLoseController : MonoBehaviour
    {
        [SerializeField]
        private EnemyWaveManager enemyWaveManager;
        [SerializeField]
        private ItemEndGameRewardUI itemCoins;
        [SerializeField]
        private ItemEndGameRewardUI itemGems;
        [SerializeField]
        private GameObject btnX2Coins;
        [SerializeField]
        private TextMeshProUGUI lblTips;
        [SerializeField]
        private TextMeshProUGUI lblRank;
        [SerializeField]
        private TextMeshProUGUI lblTimePlay;
        /// <summary>
        /// Set by ShowPopupLose, including any VIP bonus. ClaimX2Coins credits this same amount a
        /// second time.
        /// </summary>
        private int coinBonus;

        [SerializeField]
        private GameObject iconVip;

        // Use this for initialization
        void Start()
        {
            // Invoke delays run on scaled time, so without this reset, a paused game would keep
            // the scheduled ClaimX2Coins from firing.
            Time.timeScale = 1;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
        }


        /// <summary>
        /// IronSourceEvents are static, so the handlers must be removed to stop them calling into
        /// this destroyed popup.
        /// </summary>
        void OnDestroy()
        {
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAdClickedEvent -= RewardedVideoAdClickedEvent;
        }

        public void ShowPopupLose()
        {
            // Replaces whatever was assigned in the inspector with the live singleton.
            // RewardedVideoAdRewardedEvent later reads the level through this field.
            enemyWaveManager = EnemyWaveManager.Instance;
            LevelModel level = enemyWaveManager.GetCurrentLevel();
            // The level's bonus for argument 0 plus the wave manager's curMoney.
            coinBonus = level.GetBonusCoins(0) + enemyWaveManager.curMoney;
            int gemsBonus = level.GetBonusGem(0);
            itemGems.gameObject.SetActive(gemsBonus > 0);
            if (lblTimePlay != null) {
                lblTimePlay.text = ((int)GamePlayController.GetInstance().GetTimePlay()) + " s";
            }

            if (lblRank != null) {
                lblRank.text = TopUserManager.GetInstance().CheckTopOnLose(EnemyWaveManager.Instance.GetCurrentLevel(), GamePlayController.GetInstance().GetTimePlay(), CastleIngameController.GetInstance().GetBloodPecent());
            }


            var playerData = GameDataManager.GetInstance().playerData._playerdata;
            if (playerData.vipLevel > 1)
            {
                // A 50% bonus for vipLevel 2 and above, with the cast truncating the result: 200
                // becomes 300 and 15 becomes 22. vipLevel 1 gets nothing extra.
                coinBonus += (int)(coinBonus * 0.5f);
            }
            // A reward item may use a legacy Text label, a TextMeshPro label, or both, so each one
            // is filled only if it is set.
            if (itemCoins.lblNumb != null)
            {
                itemCoins.lblNumb.text = MPHelper.FormatGameMoney(coinBonus);
            }
            if (itemCoins.lblNumbTMP != null) {
                itemCoins.lblNumbTMP.text = MPHelper.FormatGameMoney(coinBonus);
            }
            if (itemGems.lblNumb != null)
            {
                itemGems.lblNumb.text = MPHelper.FormatGameMoney(gemsBonus);
            }
            if (itemGems.lblNumbTMP != null) {
                itemGems.lblNumbTMP.text = MPHelper.FormatGameMoney(gemsBonus);
            }


            // Rewards are credited as soon as the popup is shown, so the player keeps the base
            // amount even without watching an ad.
            playerData.IncreaseMoney(coinBonus, CurrencyDestination.Ingame);
            playerData.IncreaseDiamond(gemsBonus, CurrencyDestination.Ingame);
            if (iconVip != null) {
                iconVip.SetActive(playerData.vipLevel > 1);
            }
            PlayerManager.GetInstance().SavePlayerData();
            SoundManager.GetInstance().PlaySound(SoundManager.YouLose, 1.0f);
            // Checked once, when the popup is shown. The button does not update if connectivity
            // changes afterwards.
            if (MPHelper.checkInternetAvail())
            {
                btnX2Coins.GetComponent<Button>().interactable = true;
            }
            else
            {
                btnX2Coins.GetComponent<Button>().interactable = false;
            }

            // For example, level id 3 in zone 1 with mode 0 logs "lose_level_3_1_0".
            FirebaseAnalytics.LogEvent("lose_level_" + level.id + "_" + level.zoneId + "_" + ((int)level.leveMode));

            // The bonus pack check runs only when ShowAds returns false.
            if (!MainController.GetInstance().ShowAds())
            {
                PackBonusManager.GetInstance().CheckShowBonusPackOnlose();
            }

        }

        public void ReplayAction()
        {
            GamePlayController.GetInstance().SetTimeScale(1);
            MainController.GetInstance().goToScecen("GamePlayScene", true);
        }

        public void NextStageAction()
        {

        }

        public void HomeAction()
        {
            GamePlayController.GetInstance().SetTimeScale(1);
            MainController.GetInstance().goToScecen("HomeScene", true);
        }

        public void X2GoldAction()
        {
            // If no video is ready, the tap does nothing.
            if (IronSource.Agent.isRewardedVideoAvailable())
            {
                IronSource.Agent.showRewardedVideo();
            }
        }

        private void ClaimX2Coins()
        {
            // Disabled first so that this button cannot start a second doubling from the same
            // popup.
            btnX2Coins.GetComponent<Button>().interactable = false;
            Debug.Log("The ad was successfully shown.");
            // The counter persists across sessions. A stored 4 becomes 5 and logs
            // "x2coins_total_5".
            var x2CoinsOnLoseCounter = PlayerPrefs.GetInt("x2CoinsOnLose", 0);
            x2CoinsOnLoseCounter++;
            PlayerPrefs.SetInt("x2CoinsOnLose", x2CoinsOnLoseCounter);
            PlayerPrefs.Save();
            FirebaseAnalytics.LogEvent("x2coins_total_" + x2CoinsOnLoseCounter);
            // Adds coinBonus once more on top of the amount credited in ShowPopupLose. For
            // example, 300 already given plus another 300, so the labels show 600.
            GameDataManager.GetInstance().playerData._playerdata.IncreaseMoney(coinBonus, CurrencyDestination.UpgradingHero);
            if (itemCoins.lblNumb != null)
            {
                itemCoins.lblNumb.text = MPHelper.FormatGameMoney(coinBonus * 2);
            }
            if (itemCoins.lblNumbTMP != null) {
                itemCoins.lblNumbTMP.text = MPHelper.FormatGameMoney(coinBonus * 2);
            }
            PlayerManager.GetInstance().SavePlayerData();
            // Refreshes the player display only when a PlayerController is present.
            if (PlayerController.Instance != null)
            {
                PlayerController.Instance.UpdatePlayerData();
            }
        }




        #region Ads
        /// <summary>
        /// Schedules the same delayed ClaimX2Coins as the rewarded event, but without logging the
        /// analytics events.
        /// </summary>
        public void RewardedVideoManagerVideoRewarded()
        {
            // Rewarded-video callbacks arrive whether or not this popup is showing, so an inactive
            // popup ignores them.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // ClaimX2Coins is invoked by name, half a second later in scaled time.
            Invoke("ClaimX2Coins", 0.5f);
        }

        void RewardedVideoAdOpenedEvent()
        {
        }
        void RewardedVideoAdClosedEvent()
        {
        }
        void RewardedVideoAvailabilityChangedEvent(bool available)
        {
        }
        void RewardedVideoAdStartedEvent()
        {
        }
        void RewardedVideoAdEndedEvent()
        {
        }

        void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            Invoke("ClaimX2Coins", 0.5f);
            FirebaseAnalytics.LogEvent("Ads_rewarded");
            // Relies on enemyWaveManager having been set, by ShowPopupLose or in the inspector. A
            // null level skips only the per-level event.
            LevelModel level = enemyWaveManager.GetCurrentLevel();
            if (level != null)
            {
                FirebaseAnalytics.LogEvent("Ads_rewarded_lose", "level", level.id + "_" + level.zoneId);
            }
        }

        void RewardedVideoAdShowFailedEvent(IronSourceError error)
        {
        }
        void RewardedVideoAdClickedEvent(IronSourcePlacement ssp)
        {
            // Logs the reward name of the clicked placement.
            Debug.Log("unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
        }



        #endregion
    }
}
