/*
 * Runs the offline-coin claim dialog. SetOfflineCoinData stores a per-minute rate and a number of
 * minutes and fills the labels. The normal claim pays rate × minutes once. The double option shows
 * an IronSource rewarded video, and the reward callback pays twice that amount after a short
 * delay. Both payout paths save the player data, clear the "OflineMinutes" key and hide both this
 * dialog and the OfflineCoinManager object. SetOfflineCoinData must run before either claim, or
 * the fields are 0 and the payout is 0.
 */
using Firebase.Analytics;
using Solrezo.DK.UI;
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using solrezo.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.ui
{
	public class OfflineCoinsClaim:MonoBehaviour
	{
		[SerializeField]
		private TMP_Text lblCoins;

		[SerializeField]
		private TMP_Text lblTimes;

		[SerializeField]
		private TMP_Text lblCurCoins;

		[SerializeField]
		private Button btnX2;

		private int coinsBonus;

		private int bonusMinutes;

		/// <summary>
		/// Stops ClaimCoinsAction from paying a second time if it is triggered again before the
		/// object is hidden.
		/// </summary>
		private bool isClaim;

		private void Start()
		{
			// The double-coins button is enabled only when an internet connection is reported at
			// Start.
			if (MPHelper.checkInternetAvail())
			{
				btnX2.GetComponent<Button>().interactable = true;
			}
			else
			{
				btnX2.GetComponent<Button>().interactable = false;
			}
		}

		private void OnEnable()
		{
			// Subscribed in OnEnable and removed in OnDisable, so the handlers are attached
			// whenever the dialog is shown.
			IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
			IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
			IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
			IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
			IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
			IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
		}

		private void OnDisable()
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

		public void SetOfflineCoinData(int _coinsBonus, int _bonusMinutes)
		{
			coinsBonus = _coinsBonus;
			bonusMinutes = _bonusMinutes;
			lblCoins.text = MPHelper.FormatGameMoney(_coinsBonus * _bonusMinutes);
			// The time label takes seconds, so 30 minutes is passed as 1800.
			lblTimes.text = MPHelper.ForMatTimeCounter(_bonusMinutes * 60);
			lblCurCoins.text = string.Concat(_coinsBonus, "/Min");
		}

		public void ClaimCoinsAction()
		{
			if (isClaim)
			{
				return;
			}
			isClaim = true;
			// Credits rate × minutes, for example 400 × 360 = 144000.
			GameDataManager.GetInstance().playerData._playerdata.IncreaseMoney(coinsBonus * bonusMinutes, CurrencyDestination.SellItem);
			if (SingletonClass<PlayerController>.Instance != null)
			{
				SingletonClass<PlayerController>.Instance.UpdatePlayerData();
			}
			PlayerManager.GetInstance().SavePlayerData();
			MainController.GetInstance().ShowPopupAddMoney(coinsBonus * bonusMinutes);
			// Clearing the stored minutes keeps the same offline time from being offered again.
			PlayerPrefs.SetInt("OflineMinutes", 0);
			PlayerPrefs.Save();

			SingletonClass<OfflineCoinManager>.Instance.gameObject.SetActive(false);

			gameObject.SetActive(false);

		}

		public void X2CoinAction()
		{
			// If no video is ready, the tap does nothing and the dialog stays open.
			if (IronSource.Agent.isRewardedVideoAvailable())
			{
				IronSource.Agent.showRewardedVideo();
			}
		}

		/// <summary>
		/// Pays double the normal amount. It also increments a running count under "x2CoinsOffline"
		/// for each doubled claim.
		/// </summary>
		private void ClaimOfflineCoins()
		{
			GameDataManager.GetInstance().playerData._playerdata.IncreaseMoney(2 *coinsBonus * bonusMinutes, CurrencyDestination.SellItem);
			if (SingletonClass<PlayerController>.Instance != null)
			{
				SingletonClass<PlayerController>.Instance.UpdatePlayerData();
			}
			PlayerManager.GetInstance().SavePlayerData();
			MainController.GetInstance().ShowPopupAddMoney(2 * coinsBonus * bonusMinutes);
			PlayerPrefs.SetInt("OflineMinutes", 0);
			int countVideo = PlayerPrefs.GetInt("x2CoinsOffline", 0);
			countVideo++;
			PlayerPrefs.SetInt("x2CoinsOffline", countVideo);

			PlayerPrefs.Save();

			SingletonClass<OfflineCoinManager>.Instance.gameObject.SetActive(false);

			gameObject.SetActive(false);
		}

		/// <summary>
		/// Ignored while the dialog is hidden, so a reward arriving after it closes grants nothing
		/// here.
		/// </summary>
		public void RewardedVideoManagerVideoRewarded()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			// Invoke looks up the method by its string name, so renaming ClaimOfflineCoins breaks
			// this call silently.
			Invoke("ClaimOfflineCoins", 1f);
		}

		private void RewardedVideoAdOpenedEvent()
		{
		}

		private void RewardedVideoAdClosedEvent()
		{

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
			if(!gameObject.activeInHierarchy)
            {
				return;
            }
			// Delays the payout by half a second after the reward callback. The logged coin value
			// matches the doubled amount credited.
			Invoke("ClaimOfflineCoins", .5f);
			FirebaseAnalytics.LogEvent("Ads_rewarded");
			FirebaseAnalytics.LogEvent("Ads_rewarded_offlinecoins", "Coins", 2 * coinsBonus * bonusMinutes);
		}

		private void RewardedVideoAdShowFailedEvent(IronSourceError error)
		{
			
		}

		private void RewardedVideoAdClickedEvent(IronSourcePlacement ssp)
		{
			Debug.Log("unity-script: I got RewardedVideoAdClickedEvent, name = " + ssp.getRewardName());
		}
	}
}
