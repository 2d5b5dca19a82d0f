using System;
using System.Linq;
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
    /// Reward jobs of the home scene (raid, star chest, star bonus, free loot box, 7-day gift, VIP gems,
    /// a home tutorial step), each through the handler its button calls, on objects the test builds as
    /// the scene holds them.
    /// </summary>
    public class RewardJobTests
    {
        // ---- raid a 3-star level ----------------------------------------------------------------

        [Fact]
        public void Raid_ThreeStarLevel_PaysEachRunAndStopsAtTheDailyLimit()
        {
            var popups = Home();
            Player.raidTicket = 5;
            Player.stamina = 100;
            var stage = GameStageManager.GetInstance().GetGameStage(1, 1);
            stage.hardMode = stage.normalMode = stage.easyMode = 1; // hard mode cleared: 3 stars
            GameStageManager.GetInstance().SaveGameStage(stage);
            int money = Player.money, diamond = Player.diamond;

            popups.ShowPopupRaidLevel(RaidLevel(), Save(1, 1));
            var raid = popups.GetComponentInChildren<RaidLevelController>();
            Assert.True(Get<Button>(raid, "btnRaidX10").interactable);

            raid.RaidLevel(10); // clamped to the 3 turns left today

            // Every run drops 100 coins, 2 gems, 1 recipe of the Short Bow and 2 Wood.
            Assert.Equal((money + 300, diamond + 6, 2, 85), (Player.money, Player.diamond, Player.raidTicket, Player.stamina));
            Assert.Equal(3, stage.dailyPlay);
            var bag = Bag;
            Assert.Equal(3, bag.GetCraftDBModel(1).craftNumb);
            Assert.Equal(6, bag.GetItemModelWithID(601).numb);
            Engine.Frame();
            var db = Db;
            var saved = db.Table<PlayerDataModel>().First();
            Assert.Equal((money + 300, diamond + 6, 2, 85), (saved.money, saved.diamond, saved.raidTicket, saved.stamina));
            Assert.Equal(3, db.Table<GameStageDBModel>().First(s => s.zoneID == 1 && s.stageID == 1).dailyPlay);
            Assert.Equal(3, db.Table<CraftDBModel>().First(c => c.craftID == 1).craftNumb);
            Assert.Equal(6, db.Table<ItemsDBModel>().First(i => i.id == 601).numb);

            // The day's turns are used up: a further raid is refused and charges nothing.
            raid.RaidLevel(1);
            Assert.Equal("Maximum daily play", Alert("popupAlert"));
            Assert.Equal((money + 300, 2, 85), (Player.money, Player.raidTicket, Player.stamina));
            Engine.RunSeconds(10); // the result popup plays its rewards out
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Raid_RefusedWithoutTicketsOrBelowThreeStars()
        {
            var popups = Home();
            Player.raidTicket = 0;
            var stage = GameStageManager.GetInstance().GetGameStage(1, 1);
            stage.hardMode = stage.normalMode = stage.easyMode = 1;
            int money = Player.money, stamina = Player.stamina;

            popups.ShowPopupRaidLevel(RaidLevel(), Save(1, 1));
            var raid = popups.GetComponentInChildren<RaidLevelController>();
            raid.RaidLevel(1);

            Assert.Equal("Not enough raid ticket to play", Alert("popupNoMoney"));
            Assert.Equal((money, stamina, 0), (Player.money, Player.stamina, stage.dailyPlay));

            // Normal mode cleared only: two stars, the raid buttons stay off.
            var second = GameStageManager.GetInstance().GetGameStage(1, 2);
            second.easyMode = second.normalMode = 1;
            var level = RaidLevel();
            level.id = 2;
            popups.ShowPopupRaidLevel(level, Save(1, 2));
            Assert.Equal(2, second.numbStar);
            Assert.False(Get<Button>(raid, "btnRaidX1").interactable);
            Assert.False(Get<Button>(raid, "btnRaidX10").interactable);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>The level as its (encoded, not shipped) wave file gives it: every raid drop certain.</summary>
        private static LevelModel RaidLevel()
        {
            var level = new LevelModel
            {
                id = 1, zoneId = 1, stamina = 5, dailyPlay = 3,
                minCoinRaid = 100, maxCoinRaid = 101, coinRaidRate = 100,
                minGemRaid = 2, maxGemRaid = 3, gemRaidRate = 100,
            };
            level.listBonusRecipe.Add(new BonusRecipe { recipeID = 1, recipeRateHard = 100, minNumbRecipe = 1, maxNumbRecipe = 2 });
            level.listBonusMaterial.Add(new BonusMaterial { materialId = 601, materialRateHard = 100, minNumbMaterial = 2, maxNumbMaterial = 3 });
            return level;
        }

        private static LevelSaveModel Save(int zone, int stage)
        {
            return new LevelSaveModel { id = stage, zoneID = zone, levelJsonPath = "Level_" + zone + "_" + stage + ".json" };
        }

        // ---- a zone's star chests ----------------------------------------------------------------

        [Fact]
        public void StarChest_FifteenStarsOpenTheSilverChestOnce()
        {
            Home();
            ClearedZoneOne();
            var list = LevelList(1);
            int diamond = Player.diamond;
            Assert.Null(Bag.GetItemModelWithID(401));
            Assert.True(Get<Button>(list, "btnTreasureSilver").interactable);

            list.ClaimTreasureBonusStar();
            Engine.RunSeconds(5);

            var zone = GameStageManager.GetInstance().listZoneID[1];
            Assert.Equal(1, zone.treasureClaim);
            var chest = MainController.GetInstance().popupItemDetail.GetComponentInChildren<PopupLootBoxInfo>();
            Assert.Equal(2, Get<TreaSureModel>(chest, "curLootBox").id); // the Silver chest, free
            Assert.Equal(diamond, Player.diamond);
            // The roll (Random is seeded by the engine's reset) gives the chest's epic Ruby Ring.
            var reward = Get<TreasureItemModel>(Get<ItemBonusUI[]>(chest, "listItemRevice")[0], "_itemBonus");
            Assert.Equal((BonusItems.BonusItemType.ItemArtifact, 401), (reward.items.bonusItemTypes, reward.items.itemID));
            Assert.NotNull(Bag.GetItemModelWithID(401));
            Assert.Equal(1, Db.Table<ItemsDBModel>().Count(i => i.id == 401));
            Assert.Equal(1, Db.Table<ZoneDBModel>().First(z => z.zoneID == 1).treasureClaim);

            // The gold chest needs 20 stars: the buttons are off and a second press gives nothing.
            Assert.False(Get<Button>(list, "btnTreasureSilver").interactable);
            Assert.False(Get<Button>(list, "btnTreasureGold").interactable);
            list.ClaimTreasureBonusStar();
            Assert.Equal(1, zone.treasureClaim);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void StarChest_AfterSwitchingZone_IsRecordedForTheZoneShown()
        {
            Home();
            ClearedZoneOne();
            Player.zoneID = 2; // zone 1 cleared, the player plays on in zone 2
            var list = LevelList(2);
            var silver = Get<Button>(list, "btnTreasureSilver");
            Assert.False(silver.interactable);

            list.SetZoneID(1);
            Assert.True(silver.interactable);
            list.ClaimTreasureBonusStar();
            Engine.RunSeconds(5);

            var zones = GameStageManager.GetInstance().listZoneID;
            Assert.Equal((1, 0), (zones[1].treasureClaim, zones[2].treasureClaim));
            var saved = Db.Table<ZoneDBModel>().ToList();
            Assert.Equal((1, 0), (saved.First(z => z.zoneID == 1).treasureClaim, saved.First(z => z.zoneID == 2).treasureClaim));

            // Back on zone 2 (one level): its list shows that one level, not zone 1's other two.
            list.SetZoneID(2);
            Assert.Equal(1, Get<System.Collections.Generic.List<LevelCell>>(list, "listLevelCell").Count(c => c.gameObject.activeSelf));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The save of a player who cleared five stages of zone 1 on hard (the data's zone 1 lists three
        /// stages; the save holds a row for every stage played), and the levels as their encoded wave
        /// files would give them, in MapManager's cache.
        /// </summary>
        private static void ClearedZoneOne()
        {
            for (int id = 1; id <= 5; id++)
            {
                var stage = GameStageManager.GetInstance().GetGameStage(1, id) ?? new GameStageDBModel { zoneID = 1, stageID = id };
                stage.numbStar = 3;
                stage.hardMode = 1;
                GameStageManager.GetInstance().SaveGameStage(stage);
            }
            foreach (var save in GameDataManager.GetInstance()._listLevelSave.listLevelSaveModel)
                MapManager.GetInstance().dictAllLevel[save.levelJsonPath] = new LevelModel { id = save.id, zoneId = save.zoneID, stamina = 5, dailyPlay = 3 };
        }

        /// <summary>The Fight tab's level list, opened on the given zone, with its cells and chest buttons.</summary>
        private LevelController LevelList(int zone)
        {
            var go = Child(scene, "LevelController");
            go.SetActive(false);
            var list = go.AddComponent<LevelController>();
            list.stageID = zone;
            Wire(list, 0);
            var cell = Engine.NewPrefab("LevelCell");
            cell.AddComponent<RectTransform>();
            Wire(cell.AddComponent<LevelCell>(), 1);
            Set(list, "levelCell", cell);
            Set(list, "contentPanel", Child(go, "Content").AddComponent<RectTransform>());
            go.SetActive(true);
            Engine.Frame();
            Assert.Empty(Engine.Exceptions);
            return list;
        }

        // ---- star milestone bonus ----------------------------------------------------------------

        [Fact]
        public void StarBonus_PaysTheMilestoneOnceThenWaitsForMoreStars()
        {
            Home();
            Player.Tutorial = 9;
            Player.starBonus = 1; // second milestone: 10 stars
            foreach (var stage in new[] { (1, 1), (1, 2), (1, 3), (2, 1) })
                GameStageManager.GetInstance().GetGameStage(stage.Item1, stage.Item2).numbStar = 3;
            int money = Player.money, diamond = Player.diamond;
            var home = HomeScreen();
            home._bonusStar = StarPanel("HomeBonusStar", false);
            var panel = StarPanel("PopupStarBonus", true);
            Assert.True(Get<Button>(panel, "btnClaim").interactable);

            panel.ClaimBonus();

            Assert.Equal((money + 30000, diamond + 10, 2), (Player.money, Player.diamond, Player.starBonus));
            Engine.Frame();
            var saved = SavedPlayer();
            Assert.Equal((money + 30000, diamond + 10, 2), (saved.money, saved.diamond, saved.starBonus));

            // 12 stars are short of the next milestone (20): after the reload the claim is refused.
            Engine.RunSeconds(3);
            Assert.False(Get<Button>(panel, "btnClaim").interactable);
            panel.ClaimBonus();
            Assert.Equal((money + 30000, 2), (Player.money, Player.starBonus));
            Assert.Equal("12/20", Get<TMP_Text>(panel, "lblNumbStar").text);
            Assert.Empty(Engine.Exceptions);
        }

        private BonusStarUI StarPanel(string name, bool withPrizes)
        {
            var go = Child(scene, name);
            go.SetActive(false);
            var panel = go.AddComponent<BonusStarUI>();
            Set(panel, "sprLootBox", new Sprite[4]);
            Set(panel, "lblNumbStar", Child(go, "lblNumbStar").AddComponent<TextMeshProUGUI>());
            if (withPrizes)
                Wire(panel, 1);
            go.SetActive(true);
            Engine.Frame();
            return panel;
        }

        // ---- the free daily loot box ------------------------------------------------------------

        [Fact]
        public void FreeLootBox_OpensOnceThenWaitsTenMinutes()
        {
            var popups = Home();
            Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Player.coinLootBox = 5; // the day's free boxes
            Player.gemLootBox = 0;
            Player.timeCoinLootBoxOpen = "";
            int tickets = Player.raidTicket, diamond = Player.diamond;
            var chest = Child(popups.gameObject, "PopupLootBoxInfo");
            chest.SetActive(false);
            chest.AddComponent<PopupController>();
            var info = LootBoxPopup(chest);
            Set(popups, "popupLootBoxInfo", chest);
            var shopGo = Child(scene, "ShopLootBox");
            shopGo.SetActive(false);
            var shop = shopGo.AddComponent<ShopLootBoxController>();
            Wire(shop, 1);
            Get<LootBoxFreeUI>(shop, "freeGemLootBox").lootBoxType = LootBoxFreeUI.LootBoxFreeType.Gem;
            shopGo.SetActive(true);
            Engine.Frame();
            var coinBox = Get<LootBoxFreeUI>(shop, "freeCoinLootBox");
            var gemBox = Get<LootBoxFreeUI>(shop, "freeGemLootBox");
            Assert.True(coinBox.gameObject.activeSelf);
            Assert.False(gemBox.gameObject.activeSelf); // none left today
            gemBox.OpenFreeLootBox();
            Assert.False(chest.activeSelf);

            coinBox.OpenFreeLootBox();
            Assert.True(chest.activeSelf);
            info.OpenFreeLootBox();
            Engine.RunSeconds(5);
            // One roll of the Wooden chest (Random is seeded by the engine's reset): two raid tickets.
            var reward = Get<TreasureItemModel>(Get<ItemBonusUI[]>(info, "listItemRevice")[0], "_itemBonus");
            Assert.Equal((-1, 2), (reward.items.itemID, reward.numb));
            Assert.Equal(tickets + 2, Player.raidTicket);
            info.ClosePopupReward();

            Assert.Equal(4, Player.coinLootBox);
            Assert.Equal(diamond, Player.diamond);
            Assert.False(chest.activeSelf);
            Engine.Frame();
            var saved = SavedPlayer();
            Assert.Equal((4, tickets + 2), (saved.coinLootBox, saved.raidTicket));
            Assert.Equal(Player.timeCoinLootBoxOpen, saved.timeCoinLootBoxOpen);

            // The next free box waits 600 s: the button opens nothing meanwhile.
            coinBox.OpenFreeLootBox();
            Assert.False(chest.activeSelf);
            Assert.Matches("^09:5[89]$", Get<TextMeshProUGUI>(coinBox, "lblTime").text);
            Engine.RunSeconds(600);
            Assert.Equal("Free", Get<TextMeshProUGUI>(coinBox, "lblTime").text);
            coinBox.OpenFreeLootBox();
            Assert.True(chest.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>The loot box popup's panel: box card, reward slots, open buttons, close button.</summary>
        private static PopupLootBoxInfo LootBoxPopup(GameObject go)
        {
            var info = go.AddComponent<PopupLootBoxInfo>();
            Wire(info, 1);
            Set(info, "btnOpen", new[] { Child(go, "btnOpen1"), Child(go, "btnOpen10"), Child(go, "btnOpenFree") });
            Set(info, "listItemRevice", Cells<ItemBonusUI>(go, "Reward", 10));
            Set(info, "listItemBonus", Cells<ItemBonusUI>(go, "Slot", 6));
            return info;
        }

        // ---- the 7-day gift ---------------------------------------------------------------------

        [Fact]
        public void SevenDayGift_FirstDayPays5000CoinsOncePerDay()
        {
            Home();
            Player.Tutorial = 8;
            PlayerPrefs.SetInt("Gift7DayLogin", 1);
            int money = Player.money, diamond = Player.diamond;
            var prefab = Engine.NewPrefab("Popup7DayGift");
            prefab.AddComponent<PopupController>();
            var template = prefab.AddComponent<Popup7DayBonusUI>();
            Wire(template, 0);
            Set(template, "listDailyBonus", Cells<DailyBonusItemUI>(prefab, "Day", 7));
            Set(template, "listITemBonusUI", Cells<ItemBonusPackUI>(prefab, "Item", 3));
            Set(MainController.GetInstance(), "popup7dayGiftPrefab", prefab);

            MainController.GetInstance().ShowPopup7DayGift();
            Engine.Frame();
            var popup = MainController.GetInstance().GetComponentInChildren<Popup7DayBonusUI>();
            Assert.Equal("Claim", Get<TMP_Text>(popup, "lblClaim").text);
            popup.ClaimAction();
            Get<DailyBonusItemUI[]>(popup, "listDailyBonus")[0].CollectGift7Day(); // the day's slot tapped again

            Assert.Equal((money + 5000, 1), (Player.money, Player.gift7day));
            Assert.Equal(diamond, Player.diamond); // not the second day's 100 gems
            Assert.Equal(0, PlayerPrefs.GetInt("Gift7DayLogin"));
            Assert.False(popup.gameObject.activeSelf);
            Engine.Frame();
            var saved = SavedPlayer();
            Assert.Equal((money + 5000, 1), (saved.money, saved.gift7day));

            // Opened again the same day, the button only closes the popup.
            MainController.GetInstance().ShowPopup7DayGift();
            popup.ClaimAction();
            Assert.Equal((money + 5000, 1), (Player.money, Player.gift7day));
            Assert.False(popup.gameObject.activeSelf);
            Engine.RunSeconds(2);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- the VIP daily gems -----------------------------------------------------------------

        [Fact]
        public void VipGems_RefusedToNonVip_VipClaimsOneHundredOnce()
        {
            Home();
            var home = HomeScreen();
            home.notifiVipUser = Child(scene, "NotifiVip");
            PlayerPrefs.SetInt("VipUserDailyGift", 1); // the day's reset
            int diamond = Player.diamond;
            var main = MainController.GetInstance();
            var offer = Engine.NewPrefab("PopupSubscribe");
            offer.AddComponent<PopupController>();
            Set(main, "popupIAPSubscribePrefabs", offer);
            var prefab = Engine.NewPrefab("PopupDetailSubscribe");
            prefab.AddComponent<PopupController>();
            Wire(prefab.AddComponent<DetailSubscribeControl>(), 0);
            Set(main, "popupDetailSubscribePrefabs", prefab);

            // A player without the subscription is sent to the store's offer.
            home.ShowPopupVip();
            Assert.NotNull(Get<GameObject>(main, "popupIAPSubscribe"));
            Assert.Null(Get<GameObject>(main, "popupDetailSubscribe"));
            Assert.Equal(diamond, Player.diamond);

            // vipLevel as the save holds it after the subscription was bought.
            Player.vipLevel = 2;
            home.ShowPopupVip();
            var vip = main.GetComponentInChildren<DetailSubscribeControl>();
            vip.ClaimGem();

            Assert.Equal(diamond + 100, Player.diamond);
            Assert.Equal(0, PlayerPrefs.GetInt("VipUserDailyGift"));
            Assert.False(home.notifiVipUser.activeSelf);
            Assert.False(vip.gameObject.activeSelf);
            Engine.Frame();
            Assert.Equal(diamond + 100, SavedPlayer().diamond);

            // The same day the popup shows the countdown and the claim gives nothing more.
            Player.lastTimePlay = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            home.ShowPopupVip();
            vip.ClaimGem();
            Assert.Equal(diamond + 100, Player.diamond);
            Assert.False(Get<Button>(vip, "btnClaim").interactable);

            // A session begun yesterday and played past midnight: reopened, the popup gives nothing more today.
            vip.GetComponent<PopupController>().ClosePopup();
            Player.lastTimePlay = DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            home.ShowPopupVip();
            vip.ClaimGem();
            Assert.Equal(diamond + 100, Player.diamond);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- a step of the guided home tutorial --------------------------------------------------

        [Fact]
        public void HomeTutorial_EquipHeroStepAdvancesOnceAndShowsTheFightHint_CraftStepPlaysToStepFive()
        {
            var popups = Home();
            Player.Tutorial = 1;
            var prefab = Engine.NewPrefab("PopupTutorial");
            var hints = prefab.AddComponent<TutorialHomeUI>();
            Set(hints, "listTutorialObj", Enumerable.Range(0, 6).Select(i => Child(prefab, "Step" + i)).ToArray());
            Set(popups, "popupTutorialEquipHeroPrefabs", prefab);
            var overlay = Child(scene, "TutorialPanel");
            var go = Child(overlay, "TutorialEquipHero");
            go.SetActive(false);
            var step = go.AddComponent<TutorialEquipHero>();
            Wire(step, 0);
            go.SetActive(true);
            Engine.RunSeconds(1);

            step.EquipHero();
            step.EquipHero();

            Assert.Equal(2, Player.Tutorial);
            Assert.False(go.activeSelf);
            var shown = popups.GetComponentInChildren<TutorialHomeUI>();
            var steps = Get<GameObject[]>(shown, "listTutorialObj");
            Assert.Equal(new[] { false, false, false, true, false, false }, steps.Select(s => s.activeSelf).ToArray());
            Assert.Equal(1, PlayerPrefs.GetInt("ShowMapTutorial"));
            Engine.Frame();
            Assert.Equal(2, SavedPlayer().Tutorial);
            // Step 3: the hero's upgrade button, once the step is ready, advances the step and saves it.
            PlayerPrefs.SetInt("ReadyTutorial", 1);
            step.UpgradeHero();
            Engine.Frame();
            Assert.Equal((3, 3), (Player.Tutorial, SavedPlayer().Tutorial));
            Assert.Empty(Engine.Exceptions);

            // Step 4 (set by winning stage 1-3): the Craft tab gives recipe 10 and its materials, then the craft hint.
            Player.Tutorial = 4;
            PlayerPrefs.SetInt("ReadyTutorial", 1);
            var tab = Child(scene, "CraftTab");
            tab.SetActive(false);
            var hint = Get<GameObject>(Wire(tab.AddComponent<CraftTabController>()), "tutorialCraft");
            hint.SetActive(false);
            hint.AddComponent<RectTransform>();
            var craft = Wire(hint.AddComponent<TutorialCraft>(), 1);
            tab.SetActive(true);
            Get<ItemRecipeUI>(craft, "itemRecipeInListItem").SetRecipeData(CraftManager.GetInstance().GetCraftModelByID(10)); // the recipe list's cell
            Engine.RunSeconds(1.5f);
            Assert.True(hint.activeSelf && Get<GameObject>(craft, "handObj").activeSelf);
            Assert.Equal((1, 2, 2), (Bag.GetCraftDBModel(10).craftNumb, Bag.GetItemModelWithID(604).numb, Bag.GetItemModelWithID(605).numb));
            craft.SelectRecipe();
            craft.CraftAction();
            Engine.Frame();
            Assert.Equal(5, SavedPlayer().Tutorial);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- the scene ---------------------------------------------------------------------------

        private GameObject scene;

        /// <summary>
        /// The game loaded as the splash leaves it (data, save, persistent MainController with its
        /// popups) and the home scene's popup controller.
        /// </summary>
        private GamePopupController Home()
        {
            var main = Scene.Home();
            scene = new GameObject("SceneObj");
            scene.SetActive(false);
            main.popupAddMoney.AddComponent<PopupController>();
            main.popupItemDetail.AddComponent<PopupController>();
            var detail = Wire(main.popupItemDetail.AddComponent<DetailGameItemController>());
            LootBoxPopup(Get<GameObject>(detail, "lootBoxDetail"));

            var popups = Popups(scene);
            var raid = Engine.NewPrefab("PopupRaidLevel");
            raid.AddComponent<PopupController>();
            var raidLevel = Wire(raid.AddComponent<RaidLevelController>(), 1);
            Set(raidLevel, "_stars", Cells<Image>(raid, "Star", 3));
            Set(raidLevel, "raidPopupPrefabs", RaidResultPrefab());
            Set(popups, "popupRaidLevelPrefabs", raid);
            scene.SetActive(true);
            Engine.Frame();
            Assert.Empty(Engine.Exceptions);
            return popups;
        }

        /// <summary>The raid result popup: a reward grid, the reward cell prefab and the flying presenter.</summary>
        private static GameObject RaidResultPrefab()
        {
            var prefab = Engine.NewPrefab("PopupRaid");
            var result = prefab.AddComponent<PopupRaid>();
            Wire(result, 1);
            var cell = Engine.NewPrefab("RaidRewardCell");
            Wire(cell.AddComponent<RaidRewardCell>(), 0);
            Set(result, "_raidRewardPrefab", cell.GetComponent<RaidRewardCell>());
            return prefab;
        }

        /// <summary>The home screen's controller, reached by the popups (its own Start, the home set-up, is not part of these jobs).</summary>
        private HomeController HomeScreen()
        {
            var home = Child(scene, "HomeController").AddComponent<HomeController>();
            home.enabled = false;
            return home;
        }
    }
}
