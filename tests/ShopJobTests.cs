/*
 * Exercises the home screen, battle and push rewards, offers, the subscription, gem exchange,
 * settings, data reset, leaderboard bests and interstitials by calling the same handlers their
 * buttons call. It then checks the player's live values, the saved player row, PlayerPrefs keys
 * and Engine.Exceptions. Every test starts from TestWorld.LoadGame, directly or through OpenHome
 * or OpenPushReward. It builds only the objects and fields its handler reads, and advances the
 * engine by frames or seconds before asserting. Confirm, OfferCard, ExchangeRow and SettingPrefab
 * are shared pieces, and the private Home class returns the built home scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Host;
using Newtonsoft.Json.Linq;
using solrezo;
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using solrezo.ui;
using solrezo.UI;
using Solrezo.DK.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// Home-screen moves, end-of-battle and push rewards, packs, offers, gem exchange, settings, reset,
    /// leaderboard bests and interstitials: each through the handler its button calls.
    /// </summary>
    public class ShopJobTests
    {
        // ---- moving around the home screen ---------------------------------------------------

        [Fact]
        public void HomeTabs_TabBarSwitchesTheShownTab_AndBackKeyClosesPopupThenAsksToQuit()
        {
            var home = OpenHome();
            // Runs a second and a half so the tab bar's start-up code has opened its default tab
            // before anything is asserted.
            Engine.RunSeconds(1.5f);
            // The tab bar opens its default tab (Fight) at start.
            Assert.Equal(HomeController.HomeTab.Fight, home.Controller.curHomeTab);
            // The Tabs array follows HomeController's order (Heroes, Craft, Fight, Shop, Upgrade),
            // so the third entry is Fight.
            Assert.Equal(new[] { false, false, true, false, false }, home.Tabs.Select(t => t.activeSelf));

            // The bar takes the tab as an int of GameTabbar.Tabbar, whose order differs from the
            // Tabs array: Shop here shows Tabs[3] but the first background.
            home.Tabbar.OnTabButtonClicked((int)GameTabbar.Tabbar.Shop);
            Engine.RunSeconds(1);
            Assert.Equal(HomeController.HomeTab.Shop, home.Controller.curHomeTab);
            Assert.Equal(new[] { false, false, false, true, false }, home.Tabs.Select(t => t.activeSelf));
            // Backgrounds follow GameTabbar.Tabbar order, so Shop maps to index 0 and Heroes to
            // index 3.
            Assert.Same(home.Backgrounds[0], home.Background.sprite);
            // The fade image is used during the switch and must be hidden again once the second
            // has passed.
            Assert.False(home.Fade.activeSelf);

            home.Tabbar.OnTabButtonClicked((int)GameTabbar.Tabbar.Heroes);
            Engine.RunSeconds(1);
            Assert.Equal(new[] { true, false, false, false, false }, home.Tabs.Select(t => t.activeSelf));
            // Opening Heroes also moves the shared item list under the Heroes tab object.
            Assert.Same(home.Tabs[0].transform, home.Controller.listItemTab.transform.parent);
            Assert.Same(home.Backgrounds[3], home.Background.sprite);

            // While the map tutorial's hand is shown the bar ignores taps.
            home.Tabbar.canChangeTab = false;
            // With canChangeTab false this tap must leave the current tab at Heroes.
            home.Tabbar.OnTabButtonClicked((int)GameTabbar.Tabbar.Craft);
            Engine.RunSeconds(1);
            Assert.Equal(HomeController.HomeTab.Heroes, home.Controller.curHomeTab);

            // Back key: closes the open popup first, then offers to quit; the quit button ends the app.
            home.Popups.ShowPopupSetting();
            Engine.Frame();
            // ShowPopupSetting instantiates the settings prefab under the popup layer, so it is
            // found as a child.
            var setting = home.Popups.GetComponentInChildren<SettingController>();
            Assert.NotNull(setting);
            Engine.PressKey(KeyCode.Escape);
            Engine.Frame();
            // The first Escape only closes the open popup; the quit dialog must stay hidden.
            Assert.False(setting.gameObject.activeSelf);
            Assert.False(home.Main.popupQuitGame.activeSelf);
            Engine.PressKey(KeyCode.Escape);
            Engine.Frame();
            Assert.True(home.Main.popupQuitGame.activeSelf);
            // Showing the quit dialog alone must not request a quit; only its button does.
            Assert.False(Engine.QuitRequested);
            home.Main.popupQuitGame.GetComponent<AlertController>().QuitGameAction();
            Assert.True(Engine.QuitRequested);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- doubling the battle coins with a video ---------------------------------------------

        [Fact]
        public void X2BattleCoins_PaysTheCoinsAgainAfterAReadyVideo_AndNothingWithoutOne()
        {
            TestWorld.LoadGame();
            // The reward paths below run with the network reported as reachable.
            Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Main();
            // The battle that was just lost: its level and the coins picked up during it.
            var waves = new GameObject("EnemyWaveManager").AddComponent<EnemyWaveManager>();
            // Disabled so that only its level and collected-coin fields are used by the lose
            // popup.
            waves.enabled = false;
            Set(waves, "currentLevel", new LevelModel { id = 1, zoneId = 1, leveMode = LevelMode.Easy });
            // 120 coins picked up in the battle: ShowPopupLose pays them once, and a doubling pays
            // another 120.
            waves.curMoney = 120;
            var popup = new GameObject("PopupLose");
            popup.AddComponent<PopupController>();
            var lose = popup.AddComponent<PopupLoseController>();
            // Each reward slot is built under the popup and wired into the controller's named
            // field before the frame runs its start-up.
            var coins = EndGameReward(popup.transform, "Coins");
            Set(lose, "itemCoins", coins);
            Set(lose, "itemGems", EndGameReward(popup.transform, "Gems"));
            var x2 = Child(popup.transform, "X2Coins").AddComponent<Button>();
            Set(lose, "btnX2Coins", x2.gameObject);
            Engine.Frame();
            int money = Player.money;
            lose.ShowPopupLose();
            // After the lose popup: money + 120.
            Assert.Equal(money + 120, Player.money);
            Assert.True(x2.interactable);

            // No video ready: the button does nothing.
            lose.X2GoldAction();
            // Without a ready rewarded video the handler must leave money at money + 120.
            Engine.RunSeconds(1);
            Assert.Equal(money + 120, Player.money);

            AdsStandIn.TestAds.MakeRewardedReady();
            lose.X2GoldAction();
            Engine.RunSeconds(1);
            // 120 paid on showing plus 120 from the video gives money + 240, which is also the
            // saved value and the label text.
            Assert.Equal(money + 240, Player.money);
            Assert.Equal(money + 240, SavedPlayer().money);
            Assert.Equal("240", coins.lblNumb.text);
            // The button is disabled after one doubling so it cannot pay twice.
            Assert.False(x2.interactable);
            // The x2CoinsOnLose counter records the doubled reward.
            Assert.Equal(1, PlayerPrefs.GetInt("x2CoinsOnLose", 0));
            Assert.Empty(Engine.Exceptions);
        }

        // ---- push-notification reward ------------------------------------------------------

        [Fact]
        public void PushReward_ClaimPaysTheStoredAmountsOnce_AndClearsThem()
        {
            var note = OpenPushReward();
            // Captured before the claim: OpenPushReward stored 500 coins, 20 gems and 30 stamina
            // in PlayerPrefs.
            int money = Player.money, diamond = Player.diamond, stamina = Player.stamina;

            note.ClaimCoinsAction();
            Engine.Frame();
            // 500, 20 and 30 are added to the live player.
            Assert.Equal((money + 500, diamond + 20, stamina + 30), (Player.money, Player.diamond, Player.stamina));
            var saved = SavedPlayer();
            Assert.Equal((money + 500, diamond + 20, stamina + 30), (saved.money, saved.diamond, saved.stamina));
            // Each key is read with a default of -1, so a deleted key would pull the sum below
            // zero; the test expects all three kept and set to 0.
            Assert.Equal(0, PlayerPrefs.GetInt("GemsBonusFromPushMsg", -1) + PlayerPrefs.GetInt("CoinBonusFromPushMsg", -1) + PlayerPrefs.GetInt("StaminasBonusFromPushMsg", -1));
            Assert.False(note.gameObject.activeSelf);

            // A second tap (or a late video reward) pays nothing more.
            note.ClaimCoinsAction();
            // Because the stored amounts are now 0, a second claim adds nothing.
            Assert.Equal(money + 500, Player.money);

            // A later push in the same session: the next home screen reopens the kept popup, which
            // shows and pays the new amount.
            PlayerPrefs.SetInt("CoinBonusFromPushMsg", 300);
            // The same popup instance is shown again and must reread the stored amount rather than
            // keep 500.
            MainController.GetInstance().ShowPopupNotificationMoneyPush();
            Engine.Frame();
            Assert.Equal("300", Get<TMP_Text>(note, "lblCoins").text);
            note.ClaimCoinsAction();
            // 500 + 300 coins in total, while gems stay at +20 because their key now holds 0.
            Assert.Equal((money + 800, diamond + 20), (Player.money, Player.diamond));
            Assert.Equal(0, PlayerPrefs.GetInt("CoinBonusFromPushMsg", -1));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PushReward_X2WithAReadyVideo_DoublesOnlyTheCoins()
        {
            var note = OpenPushReward();
            int money = Player.money, diamond = Player.diamond;

            AdsStandIn.TestAds.MakeRewardedReady();
            // With a ready video the coins are doubled: 500 × 2 = 1000, while the 20 gems are paid
            // once.
            note.X2CoinAction();
            Engine.RunSeconds(1.5f);
            Assert.Equal((money + 1000, diamond + 20), (Player.money, Player.diamond));
            Assert.Equal(money + 1000, SavedPlayer().money);
            // The x2CoinsPush counter records the doubled push reward.
            Assert.Equal(1, PlayerPrefs.GetInt("x2CoinsPush", 0));
            Assert.Empty(Engine.Exceptions);
        }

        // ---- packs and the subscription ------------------------------------------------------

        [Fact]
        public void BuySubscription_UnpaidOrWithAReceiptTheGateCannotCheck_GrantsNothing()
        {
            TestWorld.LoadGame();
            var main = Main();
            var iap = main.gameObject.AddComponent<IAPMoneyController>();
            // An empty item list, so the IAP controller has no shop cards to update.
            iap.listITemIap = new ItemIAPController[0];
            var prefab = Engine.NewPrefab("PopupSubscribe");
            var price = Child(prefab.transform, "Price").AddComponent<TextMeshProUGUI>();
            prefab.AddComponent<PopupController>();
            var ui = prefab.AddComponent<PopupBonusPackUI>();
            Set(ui, "lblPrice", price);
            // Marks this popup as the subscription pack, which is what BuyPackBonus buys.
            Set(ui, "isPackSubscribe", true);
            Set(main, "popupIAPSubscribePrefabs", prefab);
            Engine.Frame();
            // The VIP button on the home screen for a player who is not VIP.
            main.ShowPopupSubscribe();
            Engine.Frame();
            var pack = main.GetComponentInChildren<PopupBonusPackUI>();
            var player = Player;
            // Snapshot of every value a successful subscription could change, compared again at
            // the end.
            var before = (player.money, player.diamond, player.stamina, player.vipLevel);
            var failures = new List<string>();
            int successes = 0;
            // Failure messages and success calls are counted to prove which IAP path ran.
            iap.OnIapFail += msg => failures.Add(msg);
            iap.OnIapSuccess += t => successes++;

            // The store answers unpaid.
            pack.BuyPackBonus();
            Engine.Frame();
            // With no purchase prepared the store declines, and exactly this one failure message
            // is reported.
            Assert.Equal(new[] { "Giao dịch bị huỷ." }, failures);

            // The store says paid, but the game holds no licence key to check the receipt with.
            string json = new JObject
            {
                ["orderId"] = "GPA.0002", ["packageName"] = Application.identifier, ["productId"] = "com.game.vip",
                ["purchaseTime"] = 1700000000000L, ["purchaseState"] = 0
            }.ToString(Newtonsoft.Json.Formatting.None);
            // The receipt is well-formed JSON for the VIP product, so the purchase reaches receipt
            // validation before it is rejected.
            StoreStandIn.TestStore.SucceedNextPurchase("com.game.vip", StoreStandIn.TestStore.GooglePlayReceipt(json, Convert.ToBase64String(new byte[256])));
            pack.BuyPackBonus();
            // Two frames let the store's purchase callback and the validation log run.
            Engine.Frames(2);
            Assert.Contains("[Log] Invalid receipt, not unlocking content", Engine.Logs);

            // A rejected receipt must not raise OnIapSuccess, change the player or save, increment
            // numbInApp, or close the pack popup.
            Assert.Equal(0, successes);
            Assert.Equal(before, (player.money, player.diamond, player.stamina, player.vipLevel));
            var saved = SavedPlayer();
            Assert.Equal(before, (saved.money, saved.diamond, saved.stamina, saved.vipLevel));
            Assert.Equal(0, PlayerPrefs.GetInt("numbInApp", 0));
            Assert.True(pack.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- special offers --------------------------------------------------------------------

        [Fact]
        public void SpecialOffer_BuysWithGemsAndWithCoins_AndRefusesWithoutEnough()
        {
            TestWorld.LoadGame();
            var main = Main();
            // The saved rotation: offer 2 (a sword for 30 gems, 10 % off) and offer 1 (10 iron ore for 500 coins, 20 % off).
            var rotation = SpecialOfferManager.GetInstance().specialOfferDBModel;
            rotation.timeCreate = DateTime.Now.ToString();
            // Offer ids joined by '#'; their order fills the cards, so card 0 shows offer 2 and
            // card 1 shows offer 1.
            rotation.listItem = "2#1";
            SpecialOfferManager.GetInstance().SaveSpecialDBModel(rotation);
            var shop = new GameObject("SpecialOffer");
            // Kept inactive until its fields are wired, because Unity defers a component's Awake
            // and OnEnable on an inactive object until SetActive(true).
            shop.SetActive(false);
            var offers = shop.AddComponent<SpecialOfferController>();
            Set(offers, "lblResetTime", Child(shop.transform, "ResetTime").AddComponent<Text>());
            var cards = new List<SpecialOfferItemUI> { OfferCard(shop.transform), OfferCard(shop.transform) };
            Set(offers, "listSpecialOfflerUI", cards);
            shop.SetActive(true);
            Engine.Frame();
            Assert.Equal("27", Get<Text>(cards[0], "lblSafeGems").text);
            Assert.Equal("400", Get<Text>(cards[1], "lblSaleCoins").text);
            var player = Player;
            player.diamond = 100;
            player.money = 1000;
            // Iron ore count before the purchase; ItemCount returns 0 when the row does not exist
            // yet.
            int ore = ItemCount(602);

            cards[0].BuyItem();
            // Each buy opens the shared confirmation, and only Yes takes the price.
            Confirm(main);
            cards[1].BuyItem();
            Confirm(main);
            Engine.Frame();
            // 100 − 27 = 73 gems and 1000 − 400 = 600 coins.
            Assert.Equal((73, 600), (player.diamond, player.money));
            var saved = SavedPlayer();
            Assert.Equal((73, 600), (saved.diamond, saved.money));
            // The sword (item id 2) now has a row in the items table.
            Assert.Contains(PlayerManager.GetInstance().ds._connection.Table<ItemsDBModel>().ToList(), i => i.id == 2);
            Assert.Equal(ore + 10, ItemCount(602));

            // Not enough: an alert, no confirmation, nothing taken.
            player.diamond = 26;
            player.money = 399;
            cards[0].BuyItem();
            Assert.Equal("Not enough gem to buy", AlertText(main.popupNoGem));
            cards[1].BuyItem();
            Assert.Equal("Not enough coin to buy", AlertText(main.popupNoMoney));
            // A refusal shows the matching alert and never opens the confirmation, so nothing is
            // taken.
            Assert.False(main.popupConfirm.activeSelf);
            Assert.Equal((26, 399), (player.diamond, player.money));
            Assert.Empty(Engine.Exceptions);
        }

        // ---- exchanging gems ---------------------------------------------------------------------

        [Fact]
        public void ExchangeGems_ForStaminaTicketsAndCoins_ChargesGems_AndRefusesWithoutEnough()
        {
            TestWorld.LoadGame();
            var main = Main();
            var player = Player;
            // Exchange rates depend on the zone, and the amounts asserted below are for zone 2.
            player.zoneID = 2;
            player.diamond = 100;
            var popup = Child(main.transform, "PopupExchange");
            // Inactive while its fields are wired, for the same deferred-Awake reason as the offer
            // shop.
            popup.SetActive(false);
            popup.AddComponent<PopupController>();
            var exchange = popup.AddComponent<ExchangeGame>();
            Set(exchange, "staminaUI", ExchangeRow(popup.transform));
            Set(exchange, "raidTicketUI", ExchangeRow(popup.transform));
            // Three coin rows, matching the three coin labels; ExchangeCoins takes the row index.
            Set(exchange, "coinsUI", new[] { ExchangeRow(popup.transform), ExchangeRow(popup.transform), ExchangeRow(popup.transform) });
            Set(exchange, "lblStamina", Child(popup.transform, "Stamina").AddComponent<TextMeshProUGUI>());
            Set(exchange, "lblCoins", Enumerable.Range(0, 3).Select(i => Child(popup.transform, "Coins" + i).AddComponent<TextMeshProUGUI>()).ToArray());
            main.popupExchangeGem = popup;
            Engine.Frame();
            // The currency bar's exchange button.
            main.ShowPopupExchangeGem();
            Engine.Frame();
            int stamina = player.stamina, tickets = player.raidTicket, money = player.money;

            exchange.ExchangeStamina();
            Confirm(main);
            exchange.ExchangeRaidTicket();
            Confirm(main);
            // Row 0 of the coin exchange.
            exchange.ExchangeCoins(0);
            Confirm(main);
            Engine.Frame();
            // Zone 2: 200 stamina for 50 gems, 10 tickets for 30, 2000 x 3 coins for 10.
            var expected = (stamina + 200, tickets + 10, money + 6000, 10);
            Assert.Equal(expected, (player.stamina, player.raidTicket, player.money, player.diamond));
            var saved = SavedPlayer();
            Assert.Equal(expected, (saved.stamina, saved.raidTicket, saved.money, saved.diamond));

            // Tickets cost 30 gems and only 10 remain, so this must alert and leave tickets and
            // gems unchanged.
            exchange.ExchangeRaidTicket();
            Assert.Equal("Not enough gem to buy", AlertText(main.popupNoGem));
            Assert.False(main.popupConfirm.activeSelf);
            Assert.Equal((tickets + 10, 10), (player.raidTicket, player.diamond));
            Assert.Empty(Engine.Exceptions);
        }

        // ---- settings ------------------------------------------------------------------------

        [Fact]
        public void Settings_SoundMusicFrameRateNotificationsAndSkillSide_AreSavedAndReadBack()
        {
            var home = OpenHome();
            Engine.Frame();
            home.Popups.ShowPopupSetting();
            Engine.Frame();
            var setting = home.Popups.GetComponentInChildren<SettingController>();
            // The MasterAudio playlist the music toggle starts and stops.
            var music = PlaylistController.InstanceByName("PlaylistController", true);
            Assert.True(Get<Toggle>(setting, "_tgSound").isOn);
            Assert.True(music.IsPlaying);

            setting.OnChangeSound();
            setting.OnChangeMusic();
            // Setting isOn raises the toggle's change event, which the controller handles as
            // tapping it.
            Get<Toggle>(setting, "_toggleFrameRate").isOn = false;
            // One tap of the skill-area button switches the side to Left.
            Get<Button>(setting, "_btnSkillArea").onClick.Invoke();

            Assert.False(Get<Toggle>(setting, "_tgSound").isOn);
            Assert.False(music.IsPlaying);
            // The frame-rate toggle off sets a target of 30 frames per second.
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal("Left", Get<TMP_Text>(setting, "_txtSkillArea").text);
            // Each key is read with a default that differs from the expected value (1 for the off
            // switches, 0 for SKILL_AREA), so each assert proves the value was written.
            Assert.Equal((0, 0, 0, 1), (PlayerPrefs.GetInt("sound_enabled", 1), PlayerPrefs.GetInt("music_enabled", 1),
                PlayerPrefs.GetInt("HIGH_FRAME_RATE", 1), PlayerPrefs.GetInt("SKILL_AREA", 0)));
            // The next session reads them back.
            TestWorld.ResetSingletons();
            Assert.False(SoundManager.GetInstance().isPlaySound);
            Assert.False(SoundManager.GetInstance().isPlayMusic);

            // Music back on restarts the playlist.
            setting.OnChangeMusic();
            Assert.True(music.IsPlaying);
            Assert.Equal(1, PlayerPrefs.GetInt("music_enabled", 0));

            // Frame rate back on, then notifications off: after a restart the settings read both back.
            Get<Toggle>(setting, "_toggleFrameRate").isOn = true;
            // Only the toggles change here; whether the values survive is checked on a fresh
            // instance after another reset.
            Get<Toggle>(setting, "_toggleReviceNotification").isOn = false;
            TestWorld.ResetSingletons();
            // A new settings popup from the same prefab must take its toggle states from the saved
            // values, not from the old instance.
            var again = UnityEngine.Object.Instantiate(Get<GameObject>(home.Popups, "popupSettingPrefabs")).GetComponent<SettingController>();
            Engine.Frame();
            Assert.True(Get<Toggle>(again, "_toggleFrameRate").isOn);
            Assert.False(Get<Toggle>(again, "_toggleReviceNotification").isOn);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- reset all game data -----------------------------------------------------------------

        [Fact]
        public void ResetData_WipesTheSave_AndTheSplashStartsANewPlayer()
        {
            var home = OpenHome();
            // Lets the home screen finish its start-up before the save is modified.
            Engine.RunSeconds(1.5f);
            // A played save: coins, zone 2, an item, a castle level, stars, the daily flags.
            var player = Player;
            player.money = 5000;
            player.zoneID = 2;
            // The player is saved explicitly so the reset has to clear stored data, not only the
            // in-memory values.
            PlayerManager.GetInstance().SavePlayerData();
            // false is passed as ClaimBonusItem's second argument, and the weapon gets an item row
            // for the reset to delete.
            GameItemManager.GetInstance().ClaimBonusItem(new BonusItems { itemID = 2, numbItems = 1, bonusItemTypes = BonusItems.BonusItemType.ItemWeapon }, false);
            var castle = CastleManager.GetInstance().curCastleDBModel;
            castle.level = 2;
            CastleManager.GetInstance().UpdateCastle(castle);
            var stage = GameStageManager.GetInstance().GetGameStage(1, 1);
            stage.numbStar = 3;
            GameStageManager.GetInstance().SaveGameStage(stage);
            PlayerPrefs.SetInt("DailyGiftLogin", 1);
            Engine.Frame();

            // ResetData wipes the save and then loads the Splash scene; RunUntil advances the
            // engine until that scene is loaded or its limit of 300 is reached.
            home.Controller.ResetData();
            Assert.True(Engine.RunUntil(() => Engine.LoadedSceneName == "Splash", 300));

            var db = PlayerManager.GetInstance().ds._connection;
            var saved = db.Table<PlayerDataModel>().First();
            // The player row stays but is reset to a new player: tutorial 0, zone 1, stage 0.
            Assert.Equal((0, 1, 0), (saved.Tutorial, saved.zoneID, saved.stageID));
            Assert.Equal(0, db.Table<MainHeroesDBModel>().Count());
            Assert.Equal(0, db.Table<ItemsDBModel>().Count());
            Assert.Equal(1, db.Table<CastleDBModel>().First().level);
            // Stage rows may remain, but all stars must be back to 0.
            Assert.All(db.Table<GameStageDBModel>().ToList(), s => Assert.Equal(0, s.numbStar));
            // The DailyGiftLogin flag is cleared along with the database.
            Assert.Equal(0, PlayerPrefs.GetInt("DailyGiftLogin", 0));

            // The Splash scene loads the data again and sends the new player to the tutorial.
            SplashScene.Build(out _);
            // Errors logged during loading are joined into the failure message to show why the
            // scene did not load.
            Assert.True(Engine.RunUntil(() => Engine.LoadedSceneName == "TutorialScene", 900), string.Join("\n", Engine.Errors));
            player = Player;
            var config = GameDataManager.GetInstance().gameConfig;
            // The new player gets the starting coins and gems from gameConfig.
            Assert.Equal((config.initialCoins, config.initialDiamond, 0), (player.money, player.diamond, player.Tutorial));
            // The new player's bag holds no main characters after the reset.
            Assert.Empty(Bag.listMainCharacter.listCharacters);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- leaderboard bests -------------------------------------------------------------------

        [Fact]
        public void TopUser_KeepsTheBestLevelStarsAndPower_ThatTheLeaderBoardReadsNextLaunch()
        {
            TestWorld.LoadGame();
            // A leaderboard is present while the bests are reported.
            new GameObject("LeaderBoard").AddComponent<LeaderBoardControl>();
            Engine.Frame();
            var top = TopUserManager.GetInstance();

            // Wins (PopupWinController) and lineup power (CastleSlotUI) report their results.
            top.CheckTopLevel(3, 1);
            // The three reports arrive out of order; the test expects the best one, 11, to be kept
            // and a later lower report not to replace it.
            top.CheckTopLevel(1, 2);
            top.CheckTopLevel(2, 1);
            var stage = GameStageManager.GetInstance().GetGameStage(1, 1);
            stage.numbStar = 3;
            GameStageManager.GetInstance().SaveGameStage(stage);
            // CheckTopStar reads the stars saved in the stage table, so the stage has to be saved
            // first; one three-star stage gives 3.
            top.CheckTopStar();
            top.CheckTopCP(12345);
            // A lower combat power afterwards must not overwrite 12345.
            top.CheckTopCP(99);

            // Combat power is stored as a string and levels and stars as ints.
            Assert.Equal((11, 3, "12345"), (PlayerPrefs.GetInt("topLevel", 0), PlayerPrefs.GetInt("topStar", 0), PlayerPrefs.GetString("topCombatPower", "")));
            var next = new GameObject("LeaderBoard2").AddComponent<LeaderBoardControl>();
            Engine.Frame();
            // A leaderboard created afterwards loads the saved bests into its private fields, and
            // reads combat power back as a long.
            Assert.Equal((11, 3, 12345L), (Get<int>(next, "mHighestPostedLevel"), Get<int>(next, "mHighestPostedStar"), Get<long>(next, "mHighestPostedCombatPower")));
            Assert.Empty(Engine.Exceptions);
        }

        // ---- interstitials -----------------------------------------------------------------------

        [Fact]
        public void Interstitial_NotInTutorialNorWithRemoveAds_EveryThirdCall()
        {
            TestWorld.LoadGame();
            var main = Main();
            Engine.Frame();
            var player = Player;
            int shown = 0;
            // Counts interstitials the SDK actually reports as shown, which can differ from what
            // ShowAds returns.
            Action count = () => shown++;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += count;
            // Only one interstitial is made ready, so at most one can be shown.
            AdsStandIn.TestAds.MakeInterstitialReady();

            player.Tutorial = 8;
            // Tutorial 8 is still inside the tutorial, so no ad.
            Assert.False(main.ShowAds());
            player.Tutorial = 9;
            player.removeAds = 1;
            Assert.False(main.ShowAds());
            // The refused calls did not advance numbAds, so refusals do not count towards the
            // third call.
            Assert.Equal((0, 0), (main.numbAds, shown));

            player.removeAds = 0;
            // Six eligible calls; ShowAds returns true on every third one.
            var results = Enumerable.Range(0, 6).Select(i => main.ShowAds()).ToList();
            // The third call shows the ready ad; at the sixth none is ready, so the SDK shows nothing.
            Assert.Equal(new[] { false, false, true, false, false, true }, results);
            // Unsubscribed before the count is checked so the handler does not remain on the
            // static event.
            IronSourceEvents.onInterstitialAdShowSucceededEvent -= count;
            Assert.Equal(1, shown);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- scene pieces the tests build ---------------------------------------------------------------

        private static int ItemCount(int itemID)
        {
            // Reads the stored items table directly, so it counts what was saved and not in-memory
            // state.
            var row = PlayerManager.GetInstance().ds._connection.Table<ItemsDBModel>().ToList().FirstOrDefault(i => i.id == itemID);
            // A missing row counts as 0, so a first purchase of an item can be compared against a
            // starting count of 0.
            return row == null ? 0 : row.numb;
        }

        /// <summary>The player taps Yes on the open confirmation.</summary>
        private static void Confirm(MainController main)
        {
            // Fails if the buy skipped the confirmation or a refusal showed none.
            Assert.True(main.popupConfirm.activeSelf);
            main.popupConfirm.GetComponent<PopupConfirmController>().YesAction();
            // Yes must close the popup before the next buy opens it again.
            Assert.False(main.popupConfirm.activeSelf);
        }

        private static ExchangeItemUI ExchangeRow(Transform parent)
        {
            // One exchange row with its amount and gem-price labels, which ExchangeGame fills.
            var row = Child(parent, "Row").AddComponent<ExchangeItemUI>();
            Set(row, "lblAmount", Child(row.transform, "Amount").AddComponent<TextMeshProUGUI>());
            Set(row, "lblGem", Child(row.transform, "Gem").AddComponent<TextMeshProUGUI>());
            return row;
        }

        private static SpecialOfferItemUI OfferCard(Transform parent)
        {
            // An offer card carrying every label, image and object field the card fills; a gap
            // would leave one of its fields null.
            var card = Child(parent, "Offer").AddComponent<SpecialOfferItemUI>();
            foreach (var label in new[] { "lblName", "lblNumb", "lblGems", "lblSafeGems", "lblCoins", "lblSaleCoins", "lblSale" })
                Set(card, label, Child(card.transform, label).AddComponent<Text>());
            foreach (var image in new[] { "imgItem", "imgCenter", "imgBoder" })
                Set(card, image, Child(card.transform, image).AddComponent<Image>());
            foreach (var obj in new[] { "gemObj", "coinObj", "saleObj" })
                Set(card, obj, Child(card.transform, obj));
            return card;
        }

        /// <summary>Home with a push reward stored by the Firebase handler: the popup MainController shows for it.</summary>
        private static NotificationMoneyControl OpenPushReward()
        {
            TestWorld.LoadGame();
            Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // The three amounts claimed later: 20 gems, 500 coins and 30 stamina.
            PlayerPrefs.SetInt("GemsBonusFromPushMsg", 20);
            PlayerPrefs.SetInt("CoinBonusFromPushMsg", 500);
            PlayerPrefs.SetInt("StaminasBonusFromPushMsg", 30);
            var main = Main();
            // The popup is a prefab that MainController instantiates; it is not placed in the
            // scene here.
            var prefab = Engine.NewPrefab("PopupNotificationMoney");
            prefab.AddComponent<PopupController>();
            var note = prefab.AddComponent<NotificationMoneyControl>();
            // Each row gets an item object and a label whose names follow the pattern "item"/"lbl"
            // + row, matching the control's field names.
            foreach (var row in new[] { "Coins", "Gems", "Staminas" })
            {
                var item = Child(prefab.transform, "item" + row);
                Set(note, "item" + row, item);
                Set(note, "lbl" + row, Child(item.transform, "lbl" + row).AddComponent<TextMeshProUGUI>());
            }
            Set(note, "btnX2", Child(prefab.transform, "btnX2").AddComponent<Button>());
            Set(main, "popupNotificationMoneyPrefab", prefab);
            Engine.Frame();
            // HomeController.LoadDataOnStart finds the stored reward.
            main.ShowPopupNotificationMoneyPush();
            Engine.Frame();
            var shown = main.GetComponentInChildren<NotificationMoneyControl>();
            // The coin label must already show the stored 500 before the popup is returned.
            Assert.Equal("500", Get<TMP_Text>(shown, "lblCoins").text);
            return shown;
        }

        /// <summary>
        /// Handles to the pieces OpenHome builds, so tests can drive the tab bar and popups and
        /// inspect tabs, fade and background.
        /// </summary>
        private sealed class Home
        {
            public MainController Main;
            public HomeController Controller;
            public GameTabbar Tabbar;
            public GamePopupController Popups;
            public GameObject[] Tabs;
            public GameObject Fade;
            public Image Background;
            public Sprite[] Backgrounds;
        }

        /// <summary>
        /// HomeScene for a player past the tutorial: the persistent objects (MainController, the touch
        /// effects, the cloud cache), the popup layer with the settings prefab, the tab contents, the
        /// background, the tab bar and HomeController.
        /// </summary>
        private static Home OpenHome()
        {
            TestWorld.LoadGame();
            // Tutorial 9 together with ReadyTutorial 1 gives a player who is past the tutorial, so
            // the home screen shows no tutorial steps.
            Player.Tutorial = 9;
            PlayerPrefs.SetInt("ReadyTutorial", 1);
            var home = new Home { Main = Main() };
            new GameObject("CacheSaveDataFirebase").AddComponent<CacheSaveDataFirebase>();
            var touch = new GameObject("GameTouchScreen");
            // The touch-effect component gets a pool object to place its effects under.
            Set(touch.AddComponent<GameTouchScreen>(), "_touchFXPool", Child(touch.transform, "TouchFX"));

            // The popup layer is created with null passed to Popups, and the settings prefab is
            // wired in so ShowPopupSetting can instantiate it.
            home.Popups = Popups(null);
            Set(home.Popups, "popupSettingPrefabs", SettingPrefab());

            var canvas = new GameObject("HomeCanvas").transform;
            home.Tabs = new[] { "Heroes", "Craft", "Fight", "Shop", "Upgrade" }.Select(n => Child(canvas, n + "Tab")).ToArray();
            foreach (var tab in home.Tabs)
                tab.SetActive(false);
            home.Background = Child(canvas, "Background").AddComponent<Image>();
            var background = home.Background.gameObject.AddComponent<HomeCanvasBackground>();
            Set(background, "_imgBG", home.Background);
            // In GameTabbar.Tabbar order: shop, craft, fight, heroes, castle.
            home.Backgrounds = Enumerable.Range(0, 5).Select(i => Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
            string[] sprites = { "_shopBG", "_craftBG", "_fightBG", "_heroesBG", "_castleBG" };
            for (int i = 0; i < 5; i++)
                Set(background, sprites[i], home.Backgrounds[i]);
            home.Fade = Child(canvas, "Fade");
            home.Fade.AddComponent<Image>();
            home.Fade.AddComponent<CanvasGroup>();
            // Starts hidden; the Shop test checks that it is hidden again after a switch.
            home.Fade.SetActive(false);

            var bar = Child<RectTransform>(canvas, "Tabbar");
            bar.sizeDelta = new Vector2(500, 100);
            var buttons = new RectTransform[5];
            var titles = new TMP_Text[5];
            var icons = new Image[5];
            var cursors = new TabbarCursor[5];
            for (int i = 0; i < 5; i++)
            {
                // Each tab button has a title, an icon and a cursor with an Animator, filled into
                // the bar's parallel arrays by index.
                var button = buttons[i] = Child<RectTransform>(bar, "Tab" + i);
                titles[i] = Child(button.transform, "Title").AddComponent<TextMeshProUGUI>();
                icons[i] = Child(button.transform, "Icon").AddComponent<Image>();
                var cursor = Child(button.transform, "Cursor");
                cursor.AddComponent<Animator>();
                cursors[i] = cursor.AddComponent<TabbarCursor>();
            }
            home.Tabbar = bar.gameObject.AddComponent<GameTabbar>();
            Set(home.Tabbar, "_buttonTrans", buttons);
            Set(home.Tabbar, "_arrayTitle", titles);
            Set(home.Tabbar, "_arrayIcons", icons);
            Set(home.Tabbar, "_Cursors", cursors);

            // The HomeController is added after the tabs, background and tab bar exist, and its
            // fields point at them.
            home.Controller = new GameObject("HomeController").AddComponent<HomeController>();
            home.Controller.heroesTab = home.Tabs[0];
            home.Controller.craftTab = home.Tabs[1];
            home.Controller.fightTab = home.Tabs[2];
            home.Controller.shopTab = home.Tabs[3];
            home.Controller.upgradeTab = home.Tabs[4];
            home.Controller.listItemTab = Child(canvas, "ListItemTab");
            Set(home.Controller, "imgBg", home.Fade.GetComponent<Image>());
            Set(home.Controller, "_canvasBackground", background);
            Set(home.Controller, "_tabbar", home.Tabbar);
            // A quest button is supplied as the controller's _btnQuest field.
            Set(home.Controller, "_btnQuest", Child(canvas, "BtnQuest").AddComponent<Button>());
            return home;
        }

        private static GameObject SettingPrefab()
        {
            var prefab = Engine.NewPrefab("PopupSetting");
            // Child names equal the controller's field names, so the loops below wire each
            // component by its object's name.
            var toggles = new[] { "_tgSound", "_tgMusic", "_toggleFrameRate", "_toggleReviceNotification" }.Select(n => Child(prefab.transform, n)).ToArray();
            var skillArea = Child(prefab.transform, "_btnSkillArea");
            var texts = new[] { "_txtSkillArea", "_txtVersion" }.Select(n => Child(prefab.transform, n)).ToArray();
            prefab.AddComponent<PopupController>();
            var setting = prefab.AddComponent<SettingController>();
            foreach (var toggle in toggles)
                Set(setting, toggle.name, toggle.AddComponent<Toggle>());
            Set(setting, "_btnSkillArea", skillArea.AddComponent<Button>());
            foreach (var text in texts)
                Set(setting, text.name, text.AddComponent<TextMeshProUGUI>());
            return prefab;
        }
    }
}
