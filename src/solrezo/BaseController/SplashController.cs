/*
 * Runs the splash scene. Start configures ads, quality, language, analytics and Firebase, then
 * starts the Load coroutine. Load brings up game data managers one by one with short waits between
 * them. Then it either sends a brand-new player straight to the tutorial or enables the start
 * button. A parallel Firebase path sets a remote config default from PlayerPrefs and fetches
 * config. It writes the fetched "SaveGame" value back to PlayerPrefs. Push message data is also
 * stored in PlayerPrefs. CheckDailyLogin applies the offline time to stamina and resets daily
 * rewards when the calendar day changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Facebook.Unity;
using Firebase;
using Firebase.Extensions;
using Firebase.Messaging;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.Vungle;
using Solrezo.DK.Hero;
using solrezo.DataManager;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace solrezo.BaseController
{
	public class SplashController : BaseGameController
	{
		public override void Start()
		{
			base.Start();
			this.heroWeaponManager.EquipDefault(null);
			Screen.sleepTimeout = -1;
			LeanTween.init(800);
			IronSource.Agent.setAdaptersDebug(false);
			// Initializes rewarded video and interstitial units with separate calls.
			IronSource.Agent.init(GameConstant.ironSourceKey, new string[]
			{
				IronSourceAdUnits.REWARDED_VIDEO
			});
			IronSource.Agent.init(GameConstant.ironSourceKey, new string[]
			{
				IronSourceAdUnits.INTERSTITIAL
			});
			IronSource.Agent.validateIntegration();
			// Texture and mesh upload settings for Unity's asynchronous upload pipeline: up to 4
			// ms per frame, a 16 MB buffer, kept allocated between uploads.
			QualitySettings.asyncUploadTimeSlice = 4;
			QualitySettings.asyncUploadBufferSize = 16;
			QualitySettings.asyncUploadPersistentBuffer = true;
			// Start stays disabled until Load finishes for a returning player.
			this._btnStart.interactable = false;
			if (Application.systemLanguage == SystemLanguage.English)
			{
				Lang.getInstance().setLanguage("English");
			}
			else
			{
				Lang.getInstance().setLanguage("Vietnamese");
			}
			Lang.getInstance().setLanguage("English");
			this._txtLoading.text = Lang.getInstance().getString("Loading");
			Application.runInBackground = true;
			SoundManager.GetInstance();
			Application.targetFrameRate = 60;
			AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
			AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
			AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
			// The local SaveGame value, defaulting to 1, becomes the remote config default in
			// InitializeFirebase.
			this.saveGameDefault = PlayerPrefs.GetInt("SaveGame", 1).ToString();
			RemoteSettingSaveGame.GetInstance();
			// The continuation may run off the main thread, so it only sets fields and starts
			// remote config, and does not touch Unity objects.
			FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(delegate(Task<DependencyStatus> task)
			{
				DependencyStatus result = task.Result;
				if (result == DependencyStatus.Available)
				{
					FirebaseApp defaultInstance = FirebaseApp.DefaultInstance;
					FirebaseMessaging.TokenReceived += this.OnTokenReceived;
					FirebaseMessaging.MessageReceived += this.OnMessageReceived;
					this.InitializeFirebase();
					this.isFirebaseLoad = true;
				}
				else
				{
					Debug.LogError(string.Format("Could not resolve all Firebase dependencies: {0}", result));
					this.isFirebaseLoad = true;
				}
			});
			// Load runs without waiting for the Firebase check to finish.
			base.StartCoroutine(this.Load());
		}

		/// <summary>
		/// Registers the saved SaveGame value as the default so reads have a value before a fetch
		/// succeeds, then starts the fetch.
		/// </summary>
		private void InitializeFirebase()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			MPHelper.DebugLog("saveGameDefault: " + this.saveGameDefault);
			dictionary.Add("SaveGame", this.saveGameDefault);
			Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(dictionary);
			this.FetchDataAsync();
		}

		/// <summary>
		/// Logs every remote key. It then copies the SaveGame value into PlayerPrefs and has
		/// RemoteSettingSaveGame reload its defaults from it.
		/// </summary>
		public void DisplayAllKeys()
		{
			MPHelper.DebugLog("Current Keys:");
			foreach (string text in Firebase.RemoteConfig.FirebaseRemoteConfig.Keys)
			{
				MPHelper.DebugLog("key: " + text + "  .Value: " + Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(text).StringValue);
			}
			int num = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("SaveGame").LongValue;
			PlayerPrefs.SetInt("SaveGame", num);
			PlayerPrefs.Save();
			RemoteSettingSaveGame.GetInstance().LoadDefault();
		}

		public Task FetchDataAsync()
		{
			MPHelper.DebugLog("Fetching data...");
			// A zero cache expiration asks for fresh values on every call instead of using cached
			// ones. The result is handled on the main thread because FetchComplete writes
			// PlayerPrefs.
			return Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWithOnMainThread(new Action<Task>(this.FetchComplete));
		}

		private void FetchComplete(Task fetchTask)
		{
			if (fetchTask.IsCanceled)
			{
				MPHelper.DebugLog("Fetch canceled.");
			}
			else if (fetchTask.IsFaulted)
			{
				MPHelper.DebugLog("Fetch encountered an error.");
			}
			else if (fetchTask.IsCompleted)
			{
				MPHelper.DebugLog("Fetch completed successfully!");
			}
			// The branch is chosen from the config's LastFetchStatus, not from the task state
			// logged above.
			Firebase.RemoteConfig.ConfigInfo info = Firebase.RemoteConfig.FirebaseRemoteConfig.Info;
			switch (info.LastFetchStatus)
			{
			case Firebase.RemoteConfig.LastFetchStatus.Success:
				// Fetched values are activated before DisplayAllKeys reads them; otherwise
				// GetValue would still return the older values.
				Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
				MPHelper.DebugLog(string.Format("Remote data loaded and ready (last fetch time {0}).", info.FetchTime));
				this.DisplayAllKeys();
				break;
			case Firebase.RemoteConfig.LastFetchStatus.Failure:
				switch (info.LastFetchFailureReason)
				{
				case Firebase.RemoteConfig.FetchFailureReason.Error:
					MPHelper.DebugLog("Fetch failed for unknown reason");
					break;
				case Firebase.RemoteConfig.FetchFailureReason.Throttled:
					MPHelper.DebugLog("Fetch throttled until " + info.ThrottledEndTime);
					break;
				}
				break;
			case Firebase.RemoteConfig.LastFetchStatus.Pending:
				MPHelper.DebugLog("Latest Fetch call still pending.");
				break;
			}
			// Marked loaded whatever the outcome of the fetch.
			this.isFirebaseLoad = true;
		}

		/// <summary>
		/// Stores any Gem, Stamina, Coins or Allies amounts from the message data under PlayerPrefs
		/// keys. Each present value must be an integer string; other text makes int.Parse throw and
		/// the remaining keys are skipped.
		/// </summary>
		public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
		{
			UnityEngine.Debug.Log("Received a new message from: " + e.Message.From);
			UnityEngine.Debug.Log("Message ID: " + e.Message.MessageId);
			if (e.Message.Data != null)
			{
				if (e.Message.Data.ContainsKey("Gem"))
				{
					this.gemsBonus = int.Parse(e.Message.Data["Gem"]);
					PlayerPrefs.SetInt("GemsBonusFromPushMsg", this.gemsBonus);
				}
				if (e.Message.Data.ContainsKey("Stamina"))
				{
					this.staminaBonus = int.Parse(e.Message.Data["Stamina"]);
					PlayerPrefs.SetInt("StaminasBonusFromPushMsg", this.staminaBonus);
				}
				if (e.Message.Data.ContainsKey("Coins"))
				{
					this.coinBonus = int.Parse(e.Message.Data["Coins"]);
					PlayerPrefs.SetInt("CoinBonusFromPushMsg", this.coinBonus);
				}
				if (e.Message.Data.ContainsKey("Allies"))
				{
					this.heroUnlock = int.Parse(e.Message.Data["Allies"]);
					PlayerPrefs.SetInt("UnlockHeroFromPushMsg", this.heroUnlock);
				}
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Passes the push token to AppsFlyer for uninstall tracking and keeps a copy under
		/// "PushToken".
		/// </summary>
		public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
		{
			AppsFlyer.updateServerUninstallToken(token.Token);
			Debug.LogError("token received");
			PlayerPrefs.SetString("PushToken", token.Token);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Each step depends on the managers created before it. Game data is loaded before the
		/// player, stage and castle managers, and before MainController is instantiated. The short
		/// waits spread this work over several frames.
		/// </summary>
		private IEnumerator Load()
		{
			MobileAds.Initialize(AdsGoogleConfig.appId);
			VungleInterstitialMediationExtras extras = new VungleInterstitialMediationExtras();
			extras.SetAllPlacements(new string[]
			{
				"End_Game",
				"X2Reward"
			});
			new AdRequest.Builder().AddMediationExtras(extras).Build();
			yield return new WaitForSeconds(0.25f);
			this._txtLoading.text = "Loading...";
			UnityEngine.Object.Instantiate<GameObject>(this.gameTextAssets);
			yield return new WaitForSeconds(0.2f);
			UnityEngine.Object.Instantiate<GameObject>(this.gamePrefabs);
			SoundManager.GetInstance().PlayBackgroundMusicOutGame();
			yield return new WaitForSeconds(0.25f);
			yield return base.StartCoroutine(GameDataManager.GameDataManagerGetDataStart());
			yield return new WaitForSeconds(0.1f);
			PlayerManager.GetInstance();
			yield return new WaitForSeconds(0.5f);
			PlayerManager.GetInstance().GetPlayerData();
			yield return new WaitForSeconds(0.5f);
			GameStageManager.GetInstance();
			yield return new WaitForSeconds(0.5f);
			// A failure in GetCastleData is caught so loading carries on.
			try
			{
				CastleManager.GetInstance().GetCastleData();
			}
			catch
			{
			}
			yield return new WaitForSeconds(0.5f);
			// The time is taken before the controller is instantiated and is passed to
			// CheckDailyLogin.
			DateTime timeNow = DateTime.Now;
			UnityEngine.Object.Instantiate<GameObject>(this.mainController);
			yield return new WaitForSeconds(0.5f);
			this.CheckDailyLogin(timeNow);
			yield return new WaitForSeconds(0.1f);
			PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
			// Tutorial 0 with no characters marks a brand-new player. They get first-day login
			// flags and go directly to the tutorial scene without the start button.
			if (_playerdata.Tutorial == 0 && GameDataManager.GetInstance().playerData.listMainCharacter.listCharacters.Count == 0)
			{
				_playerdata.lastTimePlay = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
				_playerdata.loginDay = 1;
				PlayerManager.GetInstance().SavePlayerData();
				PlayerPrefs.SetInt("DailyGiftLogin", 1);
				PlayerPrefs.SetInt("VipUserDailyGift", 1);
				PlayerPrefs.SetInt("Gift7DayLogin", 1);
				PlayerPrefs.SetInt("dailyVideoReward", 20);
				PlayerPrefs.Save();
				MainController.GetInstance().goToScecen(GameDataManager.GetInstance().TutorialScene, false);
			}
			else
			{
				this._btnStart.interactable = true;
				this._txtLoading.text = Lang.getInstance().getString("Tap to play");
				LeanTween.alphaCanvas(this._txtLoading.GetComponent<CanvasGroup>(), 0.4f, 0.6f).setLoopPingPong();
				PlayerPrefs.SetInt("FirstPlay", 0);
				PlayerPrefs.SetInt("player_happy", 0);
				PlayerPrefs.SetInt("Show_later", 0);
				// A player on login day 3 or later who is between tutorial steps 3 and 8 is moved
				// to step 9.
				if (_playerdata.loginDay >= 3 && _playerdata.Tutorial < 9 && _playerdata.Tutorial > 2)
				{
					_playerdata.Tutorial = 9;
				}
				if (_playerdata.diamond < 0)
				{
					_playerdata.diamond = 100;
				}
			}
			yield break;
		}

		public void OnButtonStartClick()
		{
			MainController.GetInstance().goToScecen(GameDataManager.GetInstance().HomeScene, false);
		}

		/// <summary>
		/// Stamina cap is 100 + (zoneID - 1) * 20, e.g. zone 3 gives 140. With no saved last play
		/// time the player is treated as on day one: flags are set, stamina is filled to the cap
		/// and daily quests reset.
		/// </summary>
		private void CheckDailyLogin(DateTime timeNow)
		{
			PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
			if (string.IsNullOrEmpty(_playerdata.lastTimePlay))
			{
				_playerdata.lastTimePlay = timeNow.ToString("MM/dd/yyyy HH:mm:ss");
				_playerdata.loginDay = 1;
				_playerdata.DailyQuest = "";
				PlayerPrefs.SetInt("DailyGiftLogin", 1);
				PlayerPrefs.SetInt("VipUserDailyGift", 1);
				PlayerPrefs.SetInt("Gift7DayLogin", 1);
				PlayerPrefs.SetInt("OflineMinutes", 0);
				PlayerPrefs.SetInt("dailyVideoReward", 20);
				if (_playerdata.stamina < 100 + (_playerdata.zoneID - 1) * 20)
				{
					_playerdata.stamina = 100 + (_playerdata.zoneID - 1) * 20;
				}
				PlayerPrefs.Save();
				PlayerManager.GetInstance().SavePlayerData();
				PlayerManager.GetInstance().ResetDailyQuest();
				return;
			}
			DateTime dateTime;
			// Accepts the stored time with or without a time-of-day part.
			if (!DateTime.TryParseExact(_playerdata.lastTimePlay, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
			{
				dateTime = DateTime.ParseExact(_playerdata.lastTimePlay, "MM/dd/yyyy", CultureInfo.InvariantCulture);
			}
			TimeSpan timeSpan = timeNow.Subtract(dateTime);
			// OflineMinutes keeps the largest gap seen, never a smaller one.
			if (PlayerPrefs.GetInt("OflineMinutes") < (int)timeSpan.TotalMinutes)
			{
				PlayerPrefs.SetInt("OflineMinutes", (int)timeSpan.TotalMinutes);
			}
			PlayerPrefs.Save();
			_playerdata.lastTimePlay = timeNow.ToString("MM/dd/yyyy HH:mm:ss");
			PlayerManager.GetInstance().SavePlayerData();
			// On the same calendar day, 1 stamina is regained per 5 minutes away, e.g. 37 minutes
			// gives 7, limited to the cap. A negative gap gives nothing.
			if (timeNow.Date == dateTime.Date)
			{
				int num = (int)(timeSpan.TotalMinutes / 5.0);
				if (num > 0 && _playerdata.stamina < 100 + (_playerdata.zoneID - 1) * 20)
				{
					_playerdata.stamina += num;
					if (_playerdata.stamina > 100 + (_playerdata.zoneID - 1) * 20)
					{
						_playerdata.stamina = 100 + (_playerdata.zoneID - 1) * 20;
					}
					PlayerManager.GetInstance().SavePlayerData();
				}
				return;
			}
			// Any other calendar day resets the loot box counts, daily gift flags and daily quests
			// and fills stamina to the cap. The 7-day gift is reopened only while gift7day is
			// below 7.
			_playerdata.coinLootBox = 5;
			_playerdata.gemLootBox = 1;
			PlayerManager.GetInstance().SavePlayerData();
			PlayerPrefs.SetInt("DailyGiftLogin", 1);
			PlayerPrefs.SetInt("VipUserDailyGift", 1);
			PlayerPrefs.SetInt("dailyVideoReward", 20);
			if (_playerdata.gift7day < 7)
			{
				PlayerPrefs.SetInt("Gift7DayLogin", 1);
			}
			_playerdata.DailyQuest = "";
			if (_playerdata.stamina < 100 + (_playerdata.zoneID - 1) * 20)
			{
				_playerdata.stamina = 100 + (_playerdata.zoneID - 1) * 20;
			}
			PlayerPrefs.Save();
			PlayerManager.GetInstance().SavePlayerData();
			PlayerManager.GetInstance().ResetDailyQuest();
		}

		/// <summary>
		/// Initializes the Facebook SDK once and logs an app activation. If the SDK is already
		/// initialized, it activates at once.
		/// </summary>
		private void Awake()
		{
			if (!FB.IsInitialized)
			{
				FB.Init(new InitDelegate(this.InitCallback), new HideUnityDelegate(this.OnHideUnity), null);
				return;
			}
			FB.ActivateApp();
		}

		private void InitCallback()
		{
			if (FB.IsInitialized)
			{
				FB.ActivateApp();
				return;
			}
			Debug.Log("Failed to Initialize the Facebook SDK");
		}

		/// <summary>
		/// Pauses game time while the Facebook overlay hides the game and resumes it when the game
		/// is shown again.
		/// </summary>
		private void OnHideUnity(bool isGameShown)
		{
			Time.timeScale = (float)(isGameShown ? 1 : 0);
		}

		[SerializeField]
		private Button _btnStart;

		[SerializeField]
		private TMP_Text _txtLoading;

		[SerializeField]
		private GameObject mainController;

		[SerializeField]
		private GameObject gamePrefabs;

		[SerializeField]
		private GameObject gameTextAssets;

		[SerializeField]
		private HeroWeaponManager heroWeaponManager;

		[SerializeField]
		private GameObject saveGameFirebaseManager;

		private int gemsBonus;

		private int coinBonus;

		private int staminaBonus;

		private int heroUnlock;

		private bool isFirebaseLoad;

		private string saveGameDefault = "1";
	}
}
