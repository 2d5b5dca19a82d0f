/*
 * Runs the home screen that appears outside gameplay. Awake and Start set the frame rate, load
 * castle data, start menu music and launch two coroutines. The first coroutine waits briefly, then
 * picks which popup or tutorial to open from PlayerPrefs flags and the player's tutorial step. The
 * second polls for gems, coins, stamina or a hero granted by a push message. The tab methods feed
 * into ShowTab(HomeTab), which cross-fades a background image while it swaps the active tab object
 * tracked in curTab. ResetData wipes the player's progress and saved preferences and then reloads
 * the Splash scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Solrezo.Character;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.model;
using solrezo.ui;
using Solrezo.UI;
using solrezo.UI;
using UnityEngine.EventSystems;
using System.Linq;
using Solrezo.DK.UI;
using UnityEngine.UI;
using UnityEngine.Events;
using Solrezo.Base;
using UnityEngine.SceneManagement;

namespace solrezo.BaseController
{
    public class HomeController : BaseGameController {
        /// <summary>
        /// Set in Awake, so the static accessors return this screen once it exists and keep
        /// returning it until another HomeController wakes.
        /// </summary>
        private static HomeController instance;
        public UI.BonusStarUI _bonusStar;
        public GameObject heroesTab, craftTab, fightTab, shopTab, upgradeTab;
        /// <summary>
        /// The tab object that is currently visible. It is replaced only inside the fade callback
        /// of ShowTab(HomeTab), so it trails curHomeTab by the length of the fade.
        /// </summary>
        GameObject curTab;
        public enum HomeTab
        {
            Heroes = 0,
            Craft = 1,
            Fight = 2,
            Shop = 3,
            Upgrade = 4,
        }
        [SerializeField]
        protected QuestPanel _questPanel = null;
        [SerializeField]
        private Button _btnQuest = null;
        [SerializeField]
        private HomeCanvasBackground _canvasBackground = null;

        [Header("Game Tabbar")]
        [SerializeField]
        private GameTabbar _tabbar = null;
        public HomeTab curHomeTab;
        public GameObject listItemTab;

        [SerializeField]
        UnityEngine.UI.Image imgBg;
        public bool HighFrameRate;
        private void Awake() {
            instance = this;
            // A missing key defaults to 1, so the first run uses 60 fps. A stored 0 gives 30 fps.
            this.HighFrameRate = PlayerPrefs.GetInt("HIGH_FRAME_RATE", 1) == 1;
            Application.targetFrameRate = this.HighFrameRate ? 60 : 30;
        }
        public override void Start() {
            // base.Start runs before anything else here, so shared controller setup is finished
            // before the save push and the data loads.
            base.Start();
            if (RemoteSettingSaveGame.GetInstance().SaveGame) {
                CacheSaveDataFirebase.Instance.PushToServel();
            }
            

            CastleManager.GetInstance().GetCastleData();
            SoundManager.GetInstance().PlayBackgroundMusicOutGame();

            GameUIManager.GetInstance().inGamePlay = false;

            // A missing key reads as "lang", which never equals a language name, so the first run
            // always stores the system language. Later runs rewrite it only when the device
            // language changes.
            if (!PlayerPrefs.GetString("curLanguage", "lang").Equals(Application.systemLanguage.ToString())) {
                PlayerPrefs.SetString("curLanguage", Application.systemLanguage.ToString());
                PlayerPrefs.Save();
            }
            StartCoroutine(LoadDataOnStart());
            StartCoroutine(CheckPushData());
        }
        private IEnumerator LoadDataOnStart() {
            // The button is bound and popups are chosen only after 1.25 s. A quest button click
            // before then does nothing.
            yield return new WaitForSeconds(1.25f);

            //Binding buton
            this._btnQuest.onClick.AddListener(() => {
                _questPanel.Show();
            });
            var player = GameDataManager.GetInstance().playerData._playerdata;
            if(notifiVipUser != null)
            {
                // Shown only when the daily VIP gift flag is 1 and the VIP level is at least 2,
                // the same threshold ShowPopupVip uses.
                if(PlayerPrefs.GetInt("VipUserDailyGift", 0) == 1 && player.vipLevel > 1) { 
                    notifiVipUser.SetActive(true);
                } else
                {
                    notifiVipUser.SetActive(false);
                }
            }
            //Fix bug gem
            if (PlayerPrefs.GetInt("gemFixBugUpgrade") > 0) {
                // The stored amount is zeroed and saved before the alert opens, so the message
                // shows once even if the scene reloads.
                int gem = PlayerPrefs.GetInt("gemFixBugUpgrade");
                PlayerPrefs.SetInt("gemFixBugUpgrade",0);
                PlayerPrefs.Save();
                MainController.GetInstance().ShowAlert("", "We had send back " + gem + " Gem and bonus 200 Gem to you from bug upgrade hero. We are apologize and hope you continue support our game");
            }

            if (PlayerPrefs.GetInt("UnlockHeroFromPushMsg", 0) > 0) {
                StartCoroutine(UnlockAllies());
            }

            int gemBonus =  PlayerPrefs.GetInt("GemsBonusFromPushMsg", 0);
            int coinBonus = PlayerPrefs.GetInt("CoinBonusFromPushMsg", 0);
            int staminaBonus = PlayerPrefs.GetInt("StaminasBonusFromPushMsg", 0);
            bool _isShowSlotBanner = false;
            // Any positive push bonus opens the money popup and sets a flag that suppresses the
            // promotional pack popup further down.
            if (coinBonus > 0 || gemBonus > 0 || staminaBonus > 0) {
                MainController.GetInstance().ShowPopupNotificationMoneyPush();
                _isShowSlotBanner = true;
            }
           
            if (PlayerPrefs.GetInt("ReadyTutorial") != 1) {
                // A tutorial step of exactly 5 opens the equip-hero tutorial and skips every other
                // popup on this visit.
                if (player.Tutorial == 5) {
                    StartCoroutine(ShowTutorial());

                } else {
                    // The daily gift takes priority over the pack popups. When it is shown, the
                    // per-stage daily play counters are also reset in the background.
                    if (PlayerPrefs.GetInt("DailyGiftLogin") == 1) {
                        ShowPopupDailyGift();
                        resetDailyPlayRoutine = ResetDailyPlay();
                        StartCoroutine(resetDailyPlayRoutine);
                    } else if (!_isShowSlotBanner) {
                        // The first-ever visit always enters here because FirstPlay is then 0.
                        // After that, entry depends on numbAds being a multiple of 4, for example
                        // 0, 4 or 8.
                        if (PlayerPrefs.GetInt("FirstPlay", 0) == 0 || MainController.GetInstance().numbAds % 4 == 0) {

                            PlayerPrefs.SetInt("FirstPlay", 1);
                            if (player.vipLevel <= 1) {
                                // Range(1, 10) returns 1 to 9, and 3, 6 and 9 pass the test, so a
                                // player below VIP level 2 sees the subscribe offer one time in
                                // three.
                                if (UnityEngine.Random.Range(1, 10) % 3 == 0) {
                                    MainController.GetInstance().ShowPopupSubscribe();
                                } else {
                                    // Players who have not bought the starter pack are offered it.
                                    // Otherwise they get the special pack.
                                    if (PlayerPrefs.GetInt("BuyStarterPack", 0) == 0) {
                                        MainController.GetInstance().ShowPopupBonusStartPack();

                                    } else
                                        MainController.GetInstance().ShowPopupBonusSpecialPack();
                                }
                            } else {
                                if (PlayerPrefs.GetInt("BuyStarterPack", 0) == 0) {
                                    MainController.GetInstance().ShowPopupBonusStartPack();

                                } else
                                    MainController.GetInstance().ShowPopupBonusSpecialPack();
                            }
                            PlayerPrefs.Save();
                        }
                    }


                    // Checked independently of the popups above, so the 7-day gift can open
                    // alongside them once the tutorial has reached step 8.
                    if (PlayerPrefs.GetInt("Gift7DayLogin") == 1 && player.Tutorial >= 8) {
                        MainController.GetInstance().ShowPopup7DayGift();
                    }


                }
            } else {
                // Once ReadyTutorial is 1, the tutorial reopens for steps below 3 and for steps 4,
                // 6 and 7. Other steps show nothing here.
                if (player.Tutorial < 3 || player.Tutorial == 4 || player.Tutorial == 6 || player.Tutorial == 7)
                    StartCoroutine(ShowTutorial());
            }
        }

        private IEnumerator UnlockAllies() {

            // Polls every 0.1 s until the popup controller exists, because the reward popup at the
            // end needs it.
            while (GamePopupController.GetInstance() == null) {
                yield return new WaitForSeconds(.1f);
            }
            int charId = PlayerPrefs.GetInt("UnlockHeroFromPushMsg", 0);
            AllyHeroesDBModel heroData = new AllyHeroesDBModel();
            heroData.charID = charId;
            heroData.level = 1;
            heroData.items = "";
            heroData.skillLevel = "1";
            // The new hero record is given the index from GetNewHeroIndex and is stored at that
            // slot in listAllyHeroesDB before it is added to the allies and saved.
            heroData.indexHero = GameDataManager.GetInstance().playerData.listSupportCharacter.GetNewHeroIndex();
            GameDataManager.GetInstance().playerData.listAllyHeroesDB[heroData.indexHero] = heroData;
            GameDataManager.GetInstance().playerData.AddNewAllies(heroData);
            PlayerManager.GetInstance().SaveAllyHeroes(heroData);
            if (GamePopupController.GetInstance() != null) {
                CharacterModel supClass = GameDataManager.GetInstance().GetAlliesHeroWithID(charId);
                GamePopupController.GetInstance().ShowPopupAlliesReward(supClass, true);
            }
            // The key is cleared only after the hero has been saved, so a pending unlock is still
            // in PlayerPrefs if this coroutine stops early.
            PlayerPrefs.SetInt("UnlockHeroFromPushMsg", 0);
            PlayerPrefs.Save();

        }
        /// <summary>
        /// Kept so that OnDestroy can run the remaining stage resets that the coroutine has not
        /// reached yet.
        /// </summary>
        private IEnumerator resetDailyPlayRoutine;
        private void OnDestroy() {
            // Finishes any rows still waiting in the daily reset when the screen goes away.
            if (resetDailyPlayRoutine != null) {
                // Calling MoveNext directly drives the iterator without Unity's scheduler, so the
                // returned WaitForSeconds objects are never waited on and each remaining row is
                // updated at once.
                while (resetDailyPlayRoutine.MoveNext()) { }
                resetDailyPlayRoutine = null;
            }
        }
        /// <summary>
        /// Sets dailyPlay to 0 on every stage in listStage1 through listStage10 and writes each row
        /// through the data service connection. The 0.1 s pause after each row spreads the writes
        /// over frames; 100 stages take about 10 s.
        /// </summary>
        private IEnumerator ResetDailyPlay() {
            var ds = PlayerManager.GetInstance().ds;
            // ToList snapshots the values, so a change to the dictionary during one of the pauses
            // does not throw during enumeration.
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage1.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage2.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage3.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage4.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage5.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage6.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage7.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage8.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage9.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }
            foreach (var gameStageDB in GameStageManager.GetInstance().listStage10.Values.ToList()) {
                gameStageDB.dailyPlay = 0;
                ds._connection.Update(gameStageDB);
                yield return new WaitForSeconds(.1f);
            }

            
        }
        public override void Update() {
            Input.GetKeyDown(KeyCode.Escape);
        }
        
        /// <summary>
        /// Two accessors that return the same static field.
        /// </summary>
        public static HomeController Instance { get { return instance; } }
        public static HomeController GetInstance() {
            return instance;
        }
        private IEnumerator ShowTutorial() {
            yield return new WaitForSeconds(.25f);
            GamePopupController.GetInstance().ShowPopupTutorialEquipHero();
        }
        public void ShowPopup7DayGift() {
            MainController.GetInstance().ShowPopup7DayGift();
        }
        public void ShowPopupDailyGift() {
            StartCoroutine(ShowDailyGift());
        }

        private IEnumerator ShowDailyGift() {
            yield return new WaitForSeconds(.25f);
            GamePopupController.GetInstance().ShowPopupDailyGift();
        }

        /// <summary>
        /// The integer picks a SelectTab method through this switch, with 0 for Shop and 3 for
        /// Heroes. The background receives the same integer cast to GameTabbar.Tabbar, and the
        /// tabbar itself is left unchanged.
        /// </summary>
        public void ShowTab(int index) {
            switch (index) {
                case 0:
                    SelectTabShop();
                    break;
                case 1:
                    SelectTabCraft();
                    break;
                case 2:
                    SelectTabFight();
                    break;
                case 3:
                    SelectTabHeroes();
                    break;
                case 4:
                    SelectTabUpgrade();
                    break;
                default:
                    MPHelper.DebugLog("Tab out of index " + index);
                    break;
            }

            _canvasBackground.UpdateBackground((GameTabbar.Tabbar)index);
        }

        /// <summary>
        /// Routes through the SelectTab methods, so choosing the tab that is already current skips
        /// the fade. The background, and the tabbar when updateTabbar is true, are still updated.
        /// </summary>
        public void ShowTab(GameTabbar.Tabbar tab, bool updateTabbar = true) {

            switch (tab) {
                case GameTabbar.Tabbar.Shop:
                    SelectTabShop();
                    break;
                case GameTabbar.Tabbar.Craft:
                    SelectTabCraft();
                    break;
                case GameTabbar.Tabbar.Fight:
                    SelectTabFight();
                    break;
                case GameTabbar.Tabbar.Heroes:
                    SelectTabHeroes();
                    break;
                case GameTabbar.Tabbar.Upgrade:
                    SelectTabUpgrade();
                    break;
                default:
                    MPHelper.DebugLog("No Tab " + tab);
                    break;
            }

            _canvasBackground.UpdateBackground(tab);
            if (updateTabbar) {
                _tabbar.ChangeTab(tab);
            }
        }

       



        /// <summary>
        /// Each SelectTab method returns early when the tab is already current. Otherwise it
        /// records the tab and runs the fade swap in ShowTab(HomeTab).
        /// </summary>
        public void SelectTabHeroes() {
            if(curHomeTab == HomeTab.Heroes) {
                return;
            }

            curHomeTab = HomeTab.Heroes;
            ShowTab(curHomeTab);
        }

        public void SelectTabCraft() {
            if (curHomeTab == HomeTab.Craft) {
                return;
            }

            curHomeTab = HomeTab.Craft;
            ShowTab(curHomeTab);
        }

        public void SelectTabFight() {
            if (curHomeTab == HomeTab.Fight) {
                return;
            }

            curHomeTab = HomeTab.Fight;
            ShowTab(curHomeTab);
        }

        public void SelectTabShop() {
            if (curHomeTab == HomeTab.Shop) {
                return;
            }

            curHomeTab = HomeTab.Shop;
            ShowTab(curHomeTab);
        }

        public void SelectTabUpgrade() {
            if (curHomeTab == HomeTab.Upgrade) {
                return;
            }

            curHomeTab = HomeTab.Upgrade;
            ShowTab(curHomeTab);
        }

        /// <summary>
        /// After all five tabs are hidden, the current tab is turned back on so it stays visible
        /// until the fade covers the screen.
        /// </summary>
        public void HideAllTabs() {
            heroesTab.SetActive(false);
            craftTab.SetActive(false);
            fightTab.SetActive(false);
            shopTab.SetActive(false);
            upgradeTab.SetActive(false);
            if(curTab != null) {
                curTab.SetActive(true);
            }
        }

        public void ShowTab(HomeTab tab) {
            HideAllTabs();
            // The background image is activated before the fade because the tween only changes its
            // CanvasGroup alpha.
            imgBg.gameObject.SetActive(true);
            SoundManager.GetInstance().PlayButtonClick();
            GameObject _tabObj;
            switch (tab) {
                case HomeTab.Craft:
                    craftTab.SetActive(true);
                    // The shared item list is moved under the craft tab. Its rotation is reset and
                    // it is made the first sibling, so it draws behind the tab's other children.
                    this.listItemTab.transform.SetParent(craftTab.transform);
                    this.listItemTab.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    this.listItemTab.transform.SetAsFirstSibling();
                    _tabObj = craftTab;
                    break;
                case HomeTab.Fight:
                    fightTab.SetActive(true);
                    _tabObj = fightTab;
                    break;
                case HomeTab.Heroes:
                    heroesTab.SetActive(true);
                    this.listItemTab.transform.SetParent(heroesTab.transform);
                    this.listItemTab.transform.localRotation = Quaternion.Euler(0,0,0);
                    this.listItemTab.transform.SetAsFirstSibling();
                    _tabObj = heroesTab;
                    break;
                case HomeTab.Shop:
                    shopTab.SetActive(true);
                    _tabObj = shopTab;
                    break;
                case HomeTab.Upgrade:
                    upgradeTab.SetActive(true);
                    _tabObj = upgradeTab;
                    break;
                // Any value outside the five cases falls back to the fight tab object.
                default:
                    _tabObj = fightTab; 
                    
                    break;
            }
            // The new tab is hidden again until the background is fully opaque, so the switch is
            // not visible on screen.
            _tabObj.SetActive(false);
            // The background fades in over 0.3 s, the tabs swap, and the background fades out over
            // 0.3 s and is deactivated, about 0.6 s in all. curTab changes only at the midpoint.
            LeanTween.alphaCanvas(imgBg.GetComponent<CanvasGroup>(), 1, 0.3f).setOnComplete(() => {
                _tabObj.SetActive(true);
                if (curTab != null) {
                    curTab.SetActive(false);
                }
                curTab = _tabObj;
                LeanTween.alphaCanvas(imgBg.GetComponent<CanvasGroup>(), 0, 0.3f).setOnComplete(()=> {
                    imgBg.gameObject.SetActive(false);
                });
            });

        }

        public void ShowPopupVip() {
            // VIP levels 0 and 1 get the subscribe offer. Level 2 and above get the subscription
            // details.
            if(GameDataManager.GetInstance().playerData._playerdata.vipLevel < 2) {
                MainController.GetInstance().ShowPopupSubscribe();
            }else
            MainController.GetInstance().ShowPopupDetailSubscribe();
        }
        public GameObject notifiVipUser;
        public void ShowNotifiVipUser(bool show)
        {
            if (notifiVipUser != null)
            { 
                notifiVipUser.SetActive(show);
            }
        }
        /// <summary>
        /// The castle is reset only when its manager exists. The player record then receives the
        /// starting values and is saved before the data managers clear their own state.
        /// </summary>
        public void ResetData() {
            if (CastleManager.GetInstance() != null) {
                CastleManager.GetInstance().ResetData();
            }
            PlayerDataModel player = GameDataManager.GetInstance().playerData._playerdata;

            player.money = 0;
            player.diamond = 0;
            player.stamina = 500;
            player.level = 1;
            player.stageID = 0;
            player.zoneID = 1;
            player.raidTicket = 100;
            player.mainHero = 1;
            player.loginDay = 1;
            player.lastTimePlay = "";
            player.Tutorial = 0;
            player.coinLootBox = 5;
            player.gemLootBox = 1;
            player.DailyQuest = "";
            player.starBonus = 0;
            player.fixBug = 1;
            player.gift7day = 0;
            player.removeAds = 0;
            PlayerManager.GetInstance().SavePlayerData();
            // The cached game data is dropped too (loot boxes and black market reset with it), so the
            // Splash loads a new player; it comes before the player tables are cleared, which also
            // removes the starting hero it queues.
            GameDataManager.GetInstance().ResetData();
            PlayerManager.GetInstance().ResetData();
            GameStageManager.GetInstance().ResetData();

            // Every preference is deleted, including frame rate, language, tutorial and popup
            // flags, so the next Awake falls back to 60 fps and first-play behaviour.
            PlayerPrefs.DeleteAll();

            GotoScene("Splash");
        }
        /// <summary>
        /// Set once a push reward is found. It ends CheckPushData's polling and is never reset on
        /// this screen.
        /// </summary>
        bool isShowPush;
        /// <summary>
        /// Checks every 30 s, so the first check comes well after LoadDataOnStart has already
        /// handled rewards present at startup. One positive result stops the loop for the life of
        /// the screen.
        /// </summary>
        private IEnumerator CheckPushData() {
            while (!isShowPush) {
                yield return new WaitForSeconds(30);
                int gemBonus =  PlayerPrefs.GetInt("GemsBonusFromPushMsg", 0);
                int coinBonus = PlayerPrefs.GetInt("CoinBonusFromPushMsg", 0);
                int staminaBonus = PlayerPrefs.GetInt("StaminasBonusFromPushMsg", 0);
                if (coinBonus > 0 || gemBonus > 0 || staminaBonus > 0) {
                    MainController.GetInstance().ShowPopupNotificationMoneyPush();
                    isShowPush = true;
                }
                if (PlayerPrefs.GetInt("UnlockHeroFromPushMsg", 0) > 0) {
                    StartCoroutine(UnlockAllies());
                    isShowPush = true;
                }
            }
           
        }
    }
}
