/*
 * Keeps one MainController alive across scene loads and uses it as the hub for the game's UI and
 * services. It shows popups under its own canvas, runs scene changes behind a cover screen,
 * refills stamina on a timer, shakes the camera, picks colours for stat values and drives
 * interstitial ads. Some popups are instances assigned in the Inspector; others are prefabs
 * created as children on first use and then reused. CloseCurrentPopup scans those children from
 * the first sibling onward, so the sibling position each Show method sets decides what the back
 * action closes first. Player data comes from GameDataManager and is saved through PlayerManager,
 * while counters and daily flags go to PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using DG.Tweening;
using Firebase.Analytics;
using Firebase.Database;
using GoogleMobileAds.Api;
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.model;
using solrezo.ui;
using solrezo.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace solrezo
{
    public class MainController : MonoBehaviour
    {
        /// <summary>
        /// Shared instance that GetInstance returns and Start claims. A later copy that finds it
        /// already set destroys itself.
        /// </summary>
        private static MainController instance = null;
        /// <summary>
        /// Returns the live instance, or builds one on a new persistent GameObject named
        /// "MainController" if none exists yet. That object starts bare: it has no Canvas and no
        /// Inspector-assigned prefabs.
        /// </summary>
        public static MainController GetInstance()
        {
            if (instance == null)
            {
                GameObject gameObj = new GameObject();
                instance = gameObj.AddComponent<MainController>();
                DontDestroyOnLoad(gameObj);
                gameObj.name = "MainController";
            }
            return instance;
        }
        /// <summary>
        /// Handle of the running scene-load coroutine. goToScecen refuses to start another load
        /// while this is non-null, and LoadSceneCover sets it back to null only after the cover has
        /// been hidden.
        /// </summary>
        private IEnumerator _LoadSceneCover;
        public GameObject coverScenePopupPRefabs;
        /// <summary>
        /// Cover screen created once from coverScenePopupPRefabs and kept across scenes. While it
        /// is active, CloseCurrentPopup treats the back action as handled and closes nothing.
        /// </summary>
        GameObject coverScenePopup;

        public GameObject popupMoney;
        public GameObject popupAlert;
        public GameObject popupAlertVideoAds;
        public GameObject popupConfirm;
        public GameObject popupItemDetail;
        public GameObject popupNoMoney;
        public GameObject popupExchangeGem;
        public GameObject popupNoGem;
        /// <summary>
        /// Each private popup field below is paired with a [SerializeField] prefab. The first Show
        /// call instantiates the prefab under this transform and stores it here, and later calls
        /// reuse that same object.
        /// </summary>
        GameObject popupSellItem;
        [SerializeField] GameObject popupSellItemPrefabs;
        public GameObject popupQuitGame;
        public GameObject popupAddMoney;
        GameObject popupBonusPack;
        [SerializeField] GameObject popupBonusPackPrefabs;
        GameObject popupBonusStartPack;
        [SerializeField] GameObject popupBonusStartPackPrefabs;
        GameObject popupBonusSpecialPack;
        [SerializeField] GameObject popupBonusSpecialPackPrefabs;
        GameObject popupLuckySpin;
        [SerializeField] GameObject popupLuckySpinPrefabs;
        [SerializeField] GameObject popupRate;
        [SerializeField] GameObject popup7dayGiftPrefab;
        GameObject popupBonusIAPPack;
        [SerializeField] GameObject popupBonusIAPPackPrefabs;
        GameObject popupNotificationMoney;
        [SerializeField] GameObject popupNotificationMoneyPrefab;
        GameObject popupIAPSubscribe;
        [SerializeField] GameObject popupIAPSubscribePrefabs;
        GameObject popupDetailSubscribe;
        [SerializeField] GameObject popupDetailSubscribePrefabs;
        /// <summary>
        /// Counts only the ShowAds calls that pass the tutorial and remove-ads checks. ShowAds
        /// shows an ad when this count is a multiple of the remote setting.
        /// </summary>
        public int numbAds = 0;
        int adsType;
        private Camera _camera;
        Vector3 originalCameraPosition;
        bool isShakeCam;
        /// <summary>
        /// Handle of the stamina-refill coroutine. Start keeps it so that a restart can stop any
        /// earlier loop before launching a new one.
        /// </summary>
        private IEnumerator staminaIncrease;
        private InterstitialAd interstitial;
        Canvas _canvas;
        GameObject _popupRating;
        GameObject _popup7dayGift;
        /// <summary>
        /// Enforces the singleton: if another instance already exists, this GameObject is destroyed
        /// and nothing else runs. Otherwise it claims the slot, loads an AdMob interstitial,
        /// persists itself and the cover, starts the stamina loop, and points its canvas at the
        /// current main camera.
        /// </summary>
        void Start()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            else {
                instance = this;
            }

            RequestInterstitial();
        
            DontDestroyOnLoad(gameObject);
            if (coverScenePopup != null)
            {
                DontDestroyOnLoad(coverScenePopup);
            }
            
            // Stops any earlier refill loop before starting a new one, so stamina is never added
            // twice per minute.
            if (instance.staminaIncrease != null)
            {
                StopCoroutine(instance.staminaIncrease);
            }

            staminaIncrease = IncreaseStamina();
            StartCoroutine(staminaIncrease);
            // Expects a Canvas on this GameObject. LoadSceneCover updates the same canvas camera
            // after each scene change.
            _canvas = gameObject.GetComponent<Canvas>();
            _canvas.worldCamera = Camera.main;
        }

        /// <summary>
        /// Subscribes the ironSource interstitial handlers and starts loading an ad right away, so
        /// one can be ready by the time ShowAds asks for it.
        /// </summary>
        void OnEnable()
        {
            //Add all the ironSource events
            //Add Interstitial Events

            IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
            IronSource.Agent.loadInterstitial();
        }

        /// <summary>
        /// Endless loop that adds one stamina point per minute of real time. WaitForSecondsRealtime
        /// is used, so pausing through Time.timeScale does not stop the refill. The cap grows with
        /// the zone: zoneID 1 caps at 100, and zoneID 3 caps at 100 + 2*20 = 140.
        /// </summary>
        IEnumerator IncreaseStamina()
        {
            while (true)
            {
                yield return new WaitForSecondsRealtime(60f);
                // Any exception in one tick, such as player data not being loaded yet, is caught.
                // That tick is skipped and the loop waits for the next minute.
                try
                {
                    
                    PlayerDataModel playerData = (GameDataManager.GetInstance()).playerData._playerdata;
                    if (playerData.stamina < (100 + (playerData.zoneID - 1) * 20))
                    {
                        playerData.stamina++;
                        // The player UI is refreshed only if a PlayerController exists in the
                        // current scene. The save happens either way.
                        if (SingletonClass<PlayerController>.Instance != null)
                        {
                            SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                        }
                        PlayerManager.GetInstance().SavePlayerData();
                    }
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Public entry point for changing scenes. A request made while a load is already running
        /// is silently ignored. The additive flag is passed on, but LoadSceneCover loads the scene
        /// in single mode.
        /// </summary>
        public void goToScecen(string scene, bool additive = true)
        {
            if (_LoadSceneCover != null)
            {
                return;
            }
            _LoadSceneCover = LoadSceneCover(scene, additive);
            StartCoroutine(_LoadSceneCover);
        }

        /// <summary>
        /// Runs the transition in this order: show the cover, wait 1 second, destroy the old
        /// scene's "SceneObj" roots and free unused assets, and destroy the GameTextAssets object.
        /// Then it loads the new scene with activation held back, activates it once loading reaches
        /// 0.9, waits 1.5 seconds more, hides the cover, and clears the guard. The fixed waits use
        /// scaled time, so a timeScale of 0 would stall the transition.
        /// </summary>
        IEnumerator LoadSceneCover(string sceneName, bool additive = false)
        {
            if (coverScenePopup == null)
            {
                coverScenePopup = Instantiate(coverScenePopupPRefabs);
                DontDestroyOnLoad(coverScenePopup);
            }
            coverScenePopup.SetActive(true);
            coverScenePopup.GetComponent<CoverSceneController>().ShowCoverScene(true);
            yield return new WaitForSeconds(1f);
            Scene ActiveScene = SceneManager.GetActiveScene();
            // Only root objects named exactly "SceneObj" are destroyed here. Any other roots are
            // left for the scene load itself to remove.
            for (int i = 0; i < ActiveScene.GetRootGameObjects().Length; i++)
            {
                if (ActiveScene.GetRootGameObjects()[i].name == "SceneObj")
                {
                    Destroy(ActiveScene.GetRootGameObjects()[i]);
                }
            }

            Resources.UnloadUnusedAssets();
            yield return new WaitForSeconds(.25f);
            // The GameTextAssets object is destroyed before the new scene loads, with a short wait
            // so the destroy takes effect first.
            if (GameTextAssets.GetInstance() != null)
            {
                Destroy(GameTextAssets.GetInstance().gameObject);
                yield return new WaitForSeconds(.2f);
            }

            AsyncOperation sceneAsync = SceneManager.LoadSceneAsync(sceneName);
            // With activation disabled, Unity holds progress at 0.9 until allowSceneActivation is
            // set to true. That is why the loop checks for 0.9 and then releases the scene,
            // instead of waiting for isDone.
            sceneAsync.allowSceneActivation = false;
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            while (!sceneAsync.isDone)
            {
                if (sceneAsync.progress >= .9f)
                {
                    yield return new WaitForSeconds(.1f);
                    sceneAsync.allowSceneActivation = true;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(1.5f);
            coverScenePopup.GetComponent<CoverSceneController>().ShowCoverScene(false);
            _LoadSceneCover = null;
            // The new scene brings its own main camera, so the cached camera and the canvas world
            // camera are taken again here. CameraShake also reads Camera.main fresh each time it
            // is called.
            _camera = Camera.main;
            _canvas.worldCamera = Camera.main;
        }

        /// <summary>
        /// Raises the persistent "NumbOpenShop" counter each time the shop popup opens, saves it at
        /// once, and logs an analytics event.
        /// </summary>
        public void ShowPopupMoney()
        {
            Debug.Log("ShowPopupMoney");
            int numbOpenShop = PlayerPrefs.GetInt("NumbOpenShop", 0);
            numbOpenShop++;
            PlayerPrefs.SetInt("NumbOpenShop", numbOpenShop);
            PlayerPrefs.Save();
            popupMoney.GetComponent<PopupController>().ShowPopup();
            FirebaseAnalytics.LogEvent("Show_Popup_IAP");
            
        }

        /// <summary>
        /// Shows the gem exchange popup, logs it, and raises the persistent "ShowPopupExchange"
        /// counter.
        /// </summary>
        public void ShowPopupExchangeGem()
        {
            Debug.Log("ShowPopupExchange");
            popupExchangeGem.GetComponent<PopupController>().ShowPopup();
            FirebaseAnalytics.LogEvent("show_exchange_gem");
            int showExchange = PlayerPrefs.GetInt("ShowPopupExchange",0);
            showExchange++;
            PlayerPrefs.SetInt("ShowPopupExchange", showExchange);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The same Inspector-assigned detail popup is shared by items, recipes, bonus items and
        /// loot boxes. Each method opens it and then fills it through a different
        /// DetailGameItemController call.
        /// </summary>
        public void ShowPopupItemDetail(BonusItems _item)
        {
            Debug.Log("ShowPopupItem");
            popupItemDetail.GetComponent<PopupController>().ShowPopup();
            popupItemDetail.GetComponent<DetailGameItemController>().ShowGameItemDetail(_item);
        }

        public void ShowPopupRecipe(CraftModel _item)
        {
            Debug.Log("ShowPopupItem");
            popupItemDetail.GetComponent<PopupController>().ShowPopup();
            popupItemDetail.GetComponent<DetailGameItemController>().ShowCraftDetail(_item);
        }

        public void ShowItemDetail(ItemModel _item)
        {
            Debug.Log("ShowPopupItem");
            popupItemDetail.GetComponent<PopupController>().ShowPopup();
            popupItemDetail.GetComponent<DetailGameItemController>().ShowItemDetail(_item);
        }

        public void OpenLootBox(TreaSureModel _lootBox, int numbOpen)
        {
            Debug.Log("ShowPopupItem");
            popupItemDetail.GetComponent<PopupController>().ShowPopup();
            popupItemDetail.GetComponent<DetailGameItemController>().OpenLootBox(_lootBox,numbOpen);
        }

        public void ShowAlert(string title, string content)
        {

            popupAlert.GetComponent<PopupController>().ShowPopup();
            popupAlert.GetComponent<AlertController>().ShowAlert(title, content);
        }

        /// <summary>
        /// ShowAlertVideoAdsFailed and ClosePopupAlertAds act on this same popup, so
        /// ShowAlertVideoAds is expected to run before them.
        /// </summary>
        public void ShowAlertVideoAds()
        {


            popupAlertVideoAds.GetComponent<PopupController>().ShowPopup();
            popupAlertVideoAds.GetComponent<AlertAdsController>().ShowPopupAlertAds();
        }

        public void ShowAlertVideoAdsFailed()
        {
            popupAlertVideoAds.GetComponent<AlertAdsController>().ShowErrorLoadingAds();
        }

        public void ClosePopupAlertAds()
        {

            popupAlertVideoAds.GetComponent<PopupController>().ClosePopup();
        }

        /// <summary>
        /// Counts every time the player hits the not-enough-gems popup, in PlayerPrefs under
        /// "NoGemCount". ShowAlertNoCoins does the same under "NoCoinsCount".
        /// </summary>
        public void ShowAlertNoGem(string title, string content)
        {
            int noGemCont = PlayerPrefs.GetInt("NoGemCount", 0);
            noGemCont++;
            PlayerPrefs.SetInt("NoGemCount", noGemCont);
            PlayerPrefs.Save();
            popupNoGem.GetComponent<PopupController>().ShowPopup();
            popupNoGem.GetComponent<AlertController>().ShowAlert(title, content);
        }

        public void ShowAlertNoCoins(string title, string content)
        {
            int noCoinsCount = PlayerPrefs.GetInt("NoCoinsCount", 0);
            noCoinsCount++;
            PlayerPrefs.SetInt("NoCoinsCount", noCoinsCount);
            PlayerPrefs.Save();
            popupNoMoney.GetComponent<PopupController>().ShowPopup();
            popupNoMoney.GetComponent<AlertController>().ShowAlert(title, content);
        }

        /// <summary>
        /// The popup is opened and filled first, and the yes and no callbacks are set afterwards.
        /// Each call replaces the callbacks from the previous confirm.
        /// </summary>
        public void ShowPopupConfirm(string title, string content, string btnYes, Action yesAction, Action noAction)
        {

            popupConfirm.GetComponent<PopupController>().ShowPopup();
            popupConfirm.GetComponent<PopupConfirmController>().ShowPopupConfirm(title, content, btnYes);
            popupConfirm.GetComponent<PopupConfirmController>().SetYesAction(yesAction);
            popupConfirm.GetComponent<PopupConfirmController>().SetNoAction(noAction);
        }

        /// <summary>
        /// On first use the prefab is parented to this canvas, then its scale and local position
        /// are reset so it sits centred. Moving it to the first sibling makes it the first popup
        /// CloseCurrentPopup will close.
        /// </summary>
        public void ShowPopupSellItems(ItemModel _items, int sellGems, int sellCoins)
        {
            if (popupSellItem == null)
            {
                popupSellItem = Instantiate(popupSellItemPrefabs, transform);
                popupSellItem.transform.localScale = new Vector3(1, 1, 1);
                popupSellItem.transform.localPosition = Vector3.zero;
                
            }
            popupSellItem.transform.SetAsFirstSibling();
            popupSellItem.GetComponent<PopupController>().ShowPopup();
            popupSellItem.GetComponent<PopupSellItem>().SetItemDetail(_items, sellGems, sellCoins);
        }
        
        public void ShowPopupQuitGame()
        {

            popupQuitGame.GetComponent<PopupController>().ShowPopup();
        }

        /// <summary>
        /// Activates the reward popup directly instead of going through PopupController. Only coins
        /// are required; gems, stamina and raid tickets default to 0.
        /// </summary>
        public void ShowPopupAddMoney(long coins, long gem = 0, long stamina = 0, long raidticket = 0)
        {
            popupAddMoney.SetActive(true);
            popupAddMoney.GetComponent<PopupAddMoneyUI>().SetAddMoney(coins, gem, stamina, raidticket);
        }

        public void ShowPopupBonusPack(InAppModel bonusModel)
        {
            if (popupBonusPack == null)
            {
                popupBonusPack = Instantiate(popupBonusPackPrefabs, transform);
                popupBonusPack.transform.localScale = new Vector3(1, 1, 1);
                popupBonusPack.transform.localPosition = Vector3.zero;

            }
            // This popup goes to sibling index 1 rather than first, so a popup already at index 0
            // is closed before it on back.
            popupBonusPack.transform.SetSiblingIndex(1);
            popupBonusPack.GetComponent<PopupController>().ShowPopup();
            popupBonusPack.GetComponent<PopupBonusPackUI>().SetBonusPackData(bonusModel);
        }

        public void ShowPopupBonusStartPack()
        {
            if (popupBonusStartPack == null)
            {
                popupBonusStartPack = Instantiate(popupBonusStartPackPrefabs, transform);
                popupBonusStartPack.transform.localScale = new Vector3(1, 1, 1);
                popupBonusStartPack.transform.localPosition = Vector3.zero;

            }
            popupBonusStartPack.transform.SetAsFirstSibling();
            popupBonusStartPack.GetComponent<PopupController>().ShowPopup();
        }

        public void ShowPopupBonusSpecialPack()
        {
            if (popupBonusSpecialPack == null)
            {
                popupBonusSpecialPack = Instantiate(popupBonusSpecialPackPrefabs, transform);
                popupBonusSpecialPack.transform.localScale = new Vector3(1, 1, 1);
                popupBonusSpecialPack.transform.localPosition = Vector3.zero;

            }
            popupBonusSpecialPack.transform.SetAsFirstSibling();
            // Passes the open count from BonusPackManager's current pack into the special-pack
            // view.
            BonusPackDBModel bonusPack = BonusPackManager.GetInstance().bonusPack;
            popupBonusSpecialPack.GetComponent<PopupController>().ShowPopup();
            popupBonusSpecialPack.GetComponent<PopupBonusPackUI>().SetBonusPack(bonusPack.numbOpen);
        }

        public void ShowPopupNotificationMoneyPush()
        {
            
            if (popupNotificationMoney == null)
            {
                popupNotificationMoney = Instantiate(popupNotificationMoneyPrefab, transform);
                popupNotificationMoney.transform.localScale = new Vector3(1, 1, 1);
                popupNotificationMoney.transform.localPosition = Vector3.zero;

            }
            popupNotificationMoney.transform.SetAsFirstSibling();
            // ShowPopup runs only when the popup is hidden, so repeated notifications do not
            // restart a popup that is already on screen.
            if (!popupNotificationMoney.activeSelf)
            {
                popupNotificationMoney.GetComponent<PopupController>().ShowPopup();
            }
        }

        public void ShowPopupBonusIAPPack(int pack)
        {
            if (popupBonusIAPPack == null)
            {
                popupBonusIAPPack = Instantiate(popupBonusIAPPackPrefabs, transform);
                popupBonusIAPPack.transform.localScale = new Vector3(1, 1, 1);
                popupBonusIAPPack.transform.localPosition = Vector3.zero;
            }
            popupBonusIAPPack.transform.SetAsFirstSibling();
            popupBonusIAPPack.GetComponent<PopupController>().ShowPopup();
            popupBonusIAPPack.GetComponent<PopupBonusPackUI>().SetBonusIAPPack(pack);
        }

        public void ShowPopupLuckySpin()
        {
            if (popupLuckySpin == null)
            {
                popupLuckySpin = Instantiate(popupLuckySpinPrefabs, transform);
                popupLuckySpin.transform.localScale = new Vector3(1, 1, 1);
                popupLuckySpin.transform.localPosition = Vector3.zero;
            }
            popupLuckySpin.transform.SetAsFirstSibling();
            popupLuckySpin.GetComponent<PopupController>().ShowPopup();
        }

        public void ShowPopupRate()
        {
            if (_popupRating == null)
            {
                _popupRating = Instantiate(popupRate, transform);
                _popupRating.transform.localScale = new Vector3(1, 1, 1);
                _popupRating.transform.localPosition = Vector3.zero;
            }
            // Unlike the other lazily created popups, the rating popup goes to the last sibling.
            // It draws above its siblings but is the last one CloseCurrentPopup reaches.
            _popupRating.transform.SetAsLastSibling();
            _popupRating.GetComponent<PopupController>().ShowPopup();
        }
        public void ShowPopup7DayGift()
        {
            if (_popup7dayGift == null)
            {
                _popup7dayGift = Instantiate(popup7dayGiftPrefab, transform);
                _popup7dayGift.transform.localScale = new Vector3(1, 1, 1);
                _popup7dayGift.transform.localPosition = Vector3.zero;
            }
            _popup7dayGift.transform.SetAsFirstSibling();
            _popup7dayGift.GetComponent<PopupController>().ShowPopup();
        }
        public void ShowPopupSubscribe()
        {
            if (popupIAPSubscribe == null)
            {
                popupIAPSubscribe = Instantiate(popupIAPSubscribePrefabs, transform);
                popupIAPSubscribe.transform.localScale = new Vector3(1, 1, 1);
                popupIAPSubscribe.transform.localPosition = Vector3.zero;
            }
            popupIAPSubscribe.transform.SetAsFirstSibling();
            popupIAPSubscribe.GetComponent<PopupController>().ShowPopup();
        }

        public void ShowPopupDetailSubscribe()
        {
            if (popupDetailSubscribe == null)
            {
                popupDetailSubscribe = Instantiate(popupDetailSubscribePrefabs, transform);
                popupDetailSubscribe.transform.localScale = new Vector3(1, 1, 1);
                popupDetailSubscribe.transform.localPosition = Vector3.zero;
            }
            popupDetailSubscribe.transform.SetAsFirstSibling();
            popupDetailSubscribe.GetComponent<PopupController>().ShowPopup();
        }

        /// <summary>
        /// Runs every 0.02 seconds while shaking. The offset is Random.value * 0.0225 - 0.015,
        /// which lies in [-0.015, 0.0075], and the same value is added to both x and y. Each step
        /// builds on the current position rather than the original one, so the camera drifts until
        /// StopShaking restores it.
        /// </summary>
        private void ShakeCamera()
        {
            var intensity = 0.015f;
            var random = UnityEngine.Random.value * intensity * 1.5f - intensity;
            Vector3 temp = _camera.transform.position;
            temp.y += random;
            temp.x += random;
            _camera.transform.position = temp;
        }

        /// <summary>
        /// Only one shake runs at a time. It saves the current camera position, starts ShakeCamera
        /// immediately at 0.02-second intervals, and schedules StopShaking after 0.2 seconds, which
        /// gives about ten jitter steps. Both are invoked by string name, so renaming either method
        /// breaks the shake.
        /// </summary>
        public void CameraShake()
        {
            if (isShakeCam)
            {
                return;
            }
            _camera = Camera.main;
            originalCameraPosition = _camera.transform.position;
            isShakeCam = true;
            InvokeRepeating("ShakeCamera", 0, .02f);
            Invoke("StopShaking", 0.2f);
        }

        public void StopShaking()
        {
            
            CancelInvoke("ShakeCamera");
            // The camera is moved back to originalCameraPosition, where it stood before the
            // shake.
            _camera.transform.position = originalCameraPosition;
            isShakeCam = false;
        }

        public Color GetDamageColor(float damgePecent)
        {
            Color resultColor = new Color();
            int numberCategory = 0;
            if (damgePecent < 120)
            {
                numberCategory = 1;
            }
            else if (damgePecent >= 120 && damgePecent < 150) {
                numberCategory = 2;
            }
            else if (damgePecent >= 150 && damgePecent < 180)
            {
                numberCategory = 3;
            }
            else
            {
                numberCategory = 3;
            }
            numberCategory = 2;
            ColorUtility.TryParseHtmlString(GameConstant.colorItemCenter[numberCategory], out resultColor);
            return resultColor;
        }

        /// <summary>
        /// Maps a buff percentage to a colour index: below 20 gives 1, 20 up to 50 gives 2, and 50
        /// or more gives 3. For example, 35 gives index 2. NaN fails both comparisons and falls to
        /// 3.
        /// </summary>
        public Color GetDamageBulfColr(float damgePecent)
        {
            Color resultColor = new Color();
            int numberCategory = 0;
            if (damgePecent < 20)
            {
                numberCategory = 1;
            }
            else if (damgePecent >= 20 && damgePecent < 50)
            {
                numberCategory = 2;
            }
            else
            {
                numberCategory = 3;
            }
            ColorUtility.TryParseHtmlString(GameConstant.colorItemCenter[numberCategory], out resultColor);
            return resultColor;
        }

        /// <summary>
        /// Same scheme for slow percentage: below 30 gives 1, 30 up to 70 gives 2, and 70 or more
        /// gives 3. For example, 70 gives 3.
        /// </summary>
        public Color GetSlowAtkRateColor(float slowPercent)
        {
            Color resultColor = new Color();
            int numberCategory = 0;
            if (slowPercent < 30)
            {
                numberCategory = 1;
            }
            else if (slowPercent >= 30 && slowPercent < 70)
            {
                numberCategory = 2;
            }
            else
            {
                numberCategory = 3;
            }
            ColorUtility.TryParseHtmlString(GameConstant.colorItemCenter[numberCategory], out resultColor);
            return resultColor;
        }

        /// <summary>
        /// Same scheme for effect duration: below 1 gives 1, 1 up to 2 gives 2, and 2 or more gives
        /// 3. For example, 1.5 gives 2.
        /// </summary>
        public Color GetTimeColor(float timeEffect)
        {
            Color resultColor = new Color();
            int numberCategory = 0;
            if (timeEffect < 1)
            {
                numberCategory = 1;
            }
            else if (timeEffect >= 1 && timeEffect < 2)
            {
                numberCategory = 2;
            }
            else
            {
                numberCategory = 3;
            }
            ColorUtility.TryParseHtmlString(GameConstant.colorItemCenter[numberCategory], out resultColor);
            return resultColor;
        }

        /// <summary>
        /// Handles a back action. While the scene cover is visible it returns true without closing
        /// anything. Otherwise it deactivates the first active child in sibling order, bypassing
        /// PopupController, and returns true. It returns false only when no child is active.
        /// </summary>
        public bool CloseCurrentPopup()
        {
            if (coverScenePopup != null && coverScenePopup.activeSelf)
            {
                return true;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Builds a fresh AdMob interstitial, destroying the previous one first so its native
        /// resources are released. It attaches the handlers below to the new object and starts
        /// loading it.
        /// </summary>
        private void RequestInterstitial()
        {

            // Clean up interstitial ad before creating a new one.
            if (interstitial != null)
            {
                interstitial.Destroy();
            }

            string adUnitId = AdsGoogleConfig.adUnitIdInter;
            // Create an interstitial.
            interstitial = new InterstitialAd(adUnitId);

            // Register for ad events.
            interstitial.OnAdLoaded += HandleOnAdLoaded;
            interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
            interstitial.OnAdOpening += HandleOnAdOpened;
            interstitial.OnAdClosed += HandleOnAdClosed;
            interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

            // Load an interstitial ad.
            AdRequest request = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID_1")
                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();


            interstitial.LoadAd(request);
        }


        #region Interstitial callback handlers

        public void HandleOnAdLoaded(object sender, EventArgs args)
        {
            print("HandleAdLoaded event received");
        }

        public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            print("HandleFailedToReceiveAd event received with message: "
                                + args.Message);
        }

        public void HandleOnAdOpened(object sender, EventArgs args)
        {
            print("HandleAdOpened event received");
        }

        /// <summary>
        /// After a close, the used ad is destroyed and a new one is requested, so the next
        /// interstitial starts loading immediately.
        /// </summary>
        public void HandleOnAdClosed(object sender, EventArgs args)
        {
            print("HandleAdClosed event received");
            interstitial.Destroy();
            RequestInterstitial();
        }

        public void HandleOnAdLeavingApplication(object sender, EventArgs args)
        {
            print("HandleAdLeavingApplication event received");
        }

        /// <summary>
        /// Returns false, without counting, before tutorial step 9 or when the player has removed
        /// ads. Otherwise it counts the call and asks ironSource to show an interstitial on every
        /// Nth eligible call, where N is numbAdsInterstitial from RemoteSettingSaveGame. With N =
        /// 3, calls 3, 6 and 9 show an ad. A return of true means only that a show was requested.
        /// </summary>
        public bool ShowAds()
        {
            PlayerDataModel playerData = (GameDataManager.GetInstance()).playerData._playerdata;
            if (playerData.Tutorial < 9 || playerData.removeAds == 1)
            {
                return false;
            }
            numbAds++;
            if (numbAds % RemoteSettingSaveGame.GetInstance().numbAdsInterstitial == 0)
            {
                IronSource.Agent.showInterstitial();
                return true;
            }
            return false;
        }
        #endregion


        /// <summary>
        /// Forwards the app's pause and resume state to the ironSource agent.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            IronSource.Agent.onApplicationPause(pause);
        }

        /// <summary>
        /// On quit, compares the saved last-play time with local now. When their day-of-month
        /// numbers differ, for example the 14th against the 15th, it sets the daily gift,
        /// video-reward and VIP flags and the 7-day gift flag while fewer than 7 have been claimed.
        /// It also clears the daily quest and raises stamina to at least 100. Stamina above 100 is
        /// left unchanged.
        /// </summary>
        void OnApplicationQuit()
        {
            try
            {
                PlayerDataModel playerData = (GameDataManager.GetInstance()).playerData._playerdata;
                DateTime oldDate;
                DateTime currentDate = DateTime.Now;

                // Accepts "MM/dd/yyyy HH:mm:ss" and, failing that, plain "MM/dd/yyyy". If both
                // fail, ParseExact throws, the empty catch swallows it, and nothing is reset or
                // saved.
                if (!DateTime.TryParseExact(playerData.lastTimePlay, "MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out oldDate))
                {
                    oldDate = DateTime.ParseExact(playerData.lastTimePlay, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }

                TimeSpan timeSpan = currentDate.Subtract(oldDate);
                if (currentDate.Day != oldDate.Day)
                {
                    PlayerPrefs.SetInt("DailyGiftLogin", 1);
                    PlayerPrefs.SetInt("dailyVideoReward", 20);
                    PlayerPrefs.SetInt("VipUserDailyGift", 1);
                    if (playerData.gift7day < 7)
                    {
                        PlayerPrefs.SetInt("Gift7DayLogin", 1);
                    }
                    playerData.DailyQuest = "";
                    if (playerData.stamina < 100)
                    {
                        playerData.stamina = 100;
                    }
                    PlayerPrefs.Save();
                }
                // The time is always written back in the full date-and-time format, so the next
                // quit parses it on the first attempt.
                playerData.lastTimePlay = currentDate.ToString("MM/dd/yyyy HH:mm:ss");
                PlayerManager.GetInstance().SavePlayerData();
            }
            catch { }
        }

        // ironSource ADS

        void InterstitialAdLoadFailedEvent(IronSourceError error)
        {
        }

        void InterstitialAdShowSucceededEvent()
        {
        }
        void InterstitialAdShowFailedEvent(IronSourceError error)
        {
        }
        void InterstitialAdClickedEvent()
        {
        }
        /// <summary>
        /// When an ironSource interstitial closes, the next one starts loading right away and the
        /// view is logged to analytics.
        /// </summary>
        void InterstitialAdClosedEvent()
        {
            IronSource.Agent.loadInterstitial();
            FirebaseAnalytics.LogEvent("Ads_interstitial");
        }
        void InterstitialAdReadyEvent()
        {
        }
        void InterstitialAdOpenedEvent()
        {
        }
    }
}
