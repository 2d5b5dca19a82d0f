/*
 * Plays each home-scene job the way a player would, by calling the handler behind its button, and
 * checks three places: the live player and bag objects, the rows read back through SavedDb, and
 * the text that Alert reads from a named alert popup. Each test calls StartHome first, or a
 * builder that calls it, because Screen<T> hangs every screen under the sceneRoot that StartHome
 * creates. Player values are mostly set after the screen is shown and before the handler runs.
 * Tests that run frames end by asserting that Engine.Exceptions is empty, so an error thrown
 * inside a frame still fails the test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using solrezo;
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.model;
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
    /// The home scene's jobs, each through the handler a button calls, on a scene the test builds:
    /// the loaded game data, the persistent MainController with its alert popups, and the screen's
    /// controller with the objects its Inspector fields name.
    /// </summary>
    public class HomeJobTests
    {
        // ---- the scene ----

        private GameObject sceneRoot;

        /// <summary>The game as the splash leaves it (see Scene.Home) and the home scene's root with its popup layer.</summary>
        private void StartHome()
        {
            Home();
            sceneRoot = new GameObject("SceneObj"); // the home scene's root
            // The root stays inactive while the popup layer and the loot box popup are added and
            // wired. Components under an inactive object get no Awake or OnEnable until it is
            // switched on, so they start with their fields already set.
            sceneRoot.SetActive(false);
            // The home scene's popup layer, with its dimming filter.
            var popups = Wire(Popups(sceneRoot), 2);
            var lootBoxPopup = popups.transform.Find("popupLootBoxInfo").gameObject;
            // The loot box popup stays hidden until ShowPopupLootBoxInfo opens it. The loot box
            // tests search with GetComponentsInChildren(false), which finds it only once it is
            // shown.
            lootBoxPopup.SetActive(false);
            lootBoxPopup.AddComponent<PopupController>();
            Wire(lootBoxPopup.AddComponent<PopupLootBoxInfo>(), 2);
            sceneRoot.SetActive(true);
            // Runs one frame so the Start methods of everything just enabled run before the test
            // continues.
            Engine.Frame();
        }

        /// <summary>A screen of the home scene, its fields filled as the scene would fill them.</summary>
        private T Screen<T>(int depth) where T : Component
        {
            var go = Child(sceneRoot, typeof(T).Name);
            // The object is made inactive before AddComponent, so the screen's Awake and OnEnable
            // wait until it is activated, after Wire has filled its fields.
            go.SetActive(false);
            T screen = go.AddComponent<T>();
            Wire(screen, depth);
            return screen;
        }

        /// <summary>The castle screen with the drag handle its Start uses.</summary>
        private CastleController CastleScreen()
        {
            var castle = Screen<CastleController>(4);
            castle.transform.Find("heroSelect").gameObject.AddComponent<MoveHeroUI>();
            var heroList = castle.gameObject.GetComponentsInChildren<ListMainHeroTabCastleUI>(true)[0];
            // The hero list gets its cell prefab here so the castle screen can fill it with hero
            // cells.
            Prefab<HeroCellTabCastleUI>(heroList, "mainHeroCellPrefabs", 1);
            return castle;
        }

        // ---- upgrade the castle ----

        [Fact]
        public void UpgradeCastle_TakesPriceAndRaisesLevelInDatabase()
        {
            StartHome();
            var castle = CastleScreen();
            Show(castle);
            Player.stageID = 5; // past the free first upgrade
            Player.money = 10000;
            Player.diamond = 500;
            // listLevelUp[1] is the row for level 2, the next step from level 1. Its coin and gem
            // prices are what this upgrade should take.
            var next = CastleManager.GetInstance().curCastleModel.listLevelUp[1];

            castle.UpgradeCastle();

            Assert.Equal(10000 - next.coinUpgrade, Player.money);
            Assert.Equal(500 - next.gemUpgrade, Player.diamond);
            // Reading the saved rows back proves the upgrade was written to the database, not only
            // held in memory.
            var db = SavedDb();
            Assert.Equal(2, db.Table<CastleDBModel>().First().level);
            Assert.Equal(10000 - next.coinUpgrade, db.Table<PlayerDataModel>().First().money);
            // The castle's slot count takes the value of the row it reached.
            Assert.Equal(next.slot, CastleManager.GetInstance().curCastleModel.slot);

            // On to level 10: the Shield unlocks at level 4, the Lava Trap at level 8.
            Player.money = Player.diamond = 1000000;
            // Each pass buys one level, from 3 to 10. After the pass for a level, each label shows
            // its feature name once that level reaches the unlock, or else the level it needs. For
            // example, after level 3 the shield label reads "Castle lv 4", and after level 4 it
            // reads "Shield".
            for (int level = 3; level <= 10; level++)
            {
                castle.UpgradeCastle();
                Assert.Equal(level < 4 ? "Castle lv 4" : "Shield", Get<TMP_Text>(castle, "lbbShield").text);
                Assert.Equal(level < 8 ? "Castle lv 8" : "Lava Trap", Get<TMP_Text>(castle, "lblLarvaTrap").text);
            }
            // Eight upgrades from level 2 leave the saved castle row at level 10.
            Assert.Equal(10, SavedDb().Table<CastleDBModel>().First().level);
        }

        [Fact]
        public void UpgradeCastle_RefusesWithoutCoinsAndAtMaxLevel()
        {
            StartHome();
            var castle = CastleScreen();
            Show(castle);
            Player.stageID = 5;
            Player.money = 10;
            Player.diamond = 500;

            // 10 coins is below the level-2 price, so the handler refuses with the no-money alert
            // and takes or saves nothing.
            castle.UpgradeCastle();

            Assert.Equal("Not enough coin to upgrade", Alert("popupNoMoney"));
            Assert.Equal(10, Player.money);
            Assert.Equal(500, Player.diamond);
            Assert.Equal(1, SavedDb().Table<CastleDBModel>().First().level);

            // At the last row the handler does nothing, whatever the purse.
            int last = CastleManager.GetInstance().curCastleModel.listLevelUp.Count;
            // A level equal to listLevelUp.Count has no next row: the row for level L+1 sits at
            // index L, which is one past the end.
            CastleManager.GetInstance().curCastleModel.level = last;
            Player.money = 100000;
            castle.UpgradeCastle();
            Assert.Equal(100000, Player.money);
            Assert.Equal(last, CastleManager.GetInstance().curCastleModel.level);
        }
        [Fact]
        public void UpgradeCastle_FirstLevelIsFreeBeforeStageFive()
        {
            StartHome();
            var castle = CastleScreen();
            Show(castle);
            // Stage 2 is below 5, so the first upgrade goes through even with an empty purse.
            Player.stageID = 2;
            Player.money = 0;
            Player.diamond = 0;

            castle.UpgradeCastle(); // level 2 costs 10 gems and 500 coins otherwise

            Assert.Equal(2, SavedDb().Table<CastleDBModel>().First().level);
            Assert.Equal(0, Player.money);
            // A null from Alert means that popup showed nothing, so no refusal was raised.
            Assert.Null(Alert("popupNoMoney"));
            Assert.Null(Alert("popupNoGem"));
            // Only the first step is free.
            castle.UpgradeCastle();
            // With both coins and gems at zero, the second upgrade is refused with the gem alert.
            // The gem check therefore decides the refusal here, and the saved level stays 2.
            Assert.Equal("Not enough gem to upgrade", Alert("popupNoGem"));
            Assert.Equal(2, SavedDb().Table<CastleDBModel>().First().level);
        }

        // ---- level up a main hero ----

        /// <summary>The Heroes tab's hero view, showing the main hero as ListHeroesController does.</summary>
        private UpgradeHeroController HeroUpgradeScreen(out CharacterModel hero)
        {
            var heroView = Screen<HeroUIController>(3);
            Show(heroView);
            hero = GameDataManager.GetInstance().GetMainHero();
            heroView.SetHeroData(hero);
            // Setting the hero data must not have thrown inside any handler before the upgrade is
            // tried.
            Assert.Empty(Engine.Exceptions);
            // The upgrade controller is a child of the hero view. The true argument finds it even
            // while it is inactive.
            return heroView.gameObject.GetComponentsInChildren<UpgradeHeroController>(true)[0];
        }

        [Fact]
        public void UpgradeHero_TakesPriceAndRaisesLevelInDatabase()
        {
            StartHome();
            var upgrade = HeroUpgradeScreen(out CharacterModel hero);
            Player.money = 1000;
            int price = hero.evolutionList[0].goldLvUp * hero.level; // 100 gold a level at level 1

            upgrade.UpgradeHero();

            Assert.Equal(2, hero.level);
            Assert.Equal(1000 - price, Player.money);
            var db = SavedDb();
            // Only this hero's saved row is checked, found by its charID.
            Assert.Equal(2, db.Table<MainHeroesDBModel>().First(h => h.charID == hero.charID).level);
            Assert.Equal(1000 - price, db.Table<PlayerDataModel>().First().money);
        }

        [Fact]
        public void UpgradeHero_RefusesWithoutCoinsAndAtMaxLevel()
        {
            StartHome();
            var upgrade = HeroUpgradeScreen(out CharacterModel hero);
            // 50 coins is below the level-1 price of 100.
            Player.money = 50;

            upgrade.UpgradeHero();

            Assert.Equal("Not enough coin to upgrade", Alert("popupNoMoney"));
            Assert.Equal(1, hero.level);
            Assert.Equal(50, Player.money);

            // At the first evolution's maxLevel the handler changes nothing. The level was raised
            // only in memory, so the saved row still holds level 1.
            hero.level = hero.evolutionList[0].maxLevel;
            Player.money = 100000;
            upgrade.UpgradeHero();
            Assert.Equal(hero.evolutionList[0].maxLevel, hero.level);
            Assert.Equal(100000, Player.money);
            Assert.Equal(1, SavedDb().Table<MainHeroesDBModel>().First(h => h.charID == hero.charID).level);
        }
        // ---- craft an item ----

        /// <summary>The Craft tab's detail panel with its six material slots and the recipe slot.</summary>
        private DetailCraftUI CraftScreen()
        {
            var detail = Screen<DetailCraftUI>(4);
            var materials = detail.gameObject.GetComponentsInChildren<ListMaterialCraftUI>(true)[0];
            // There are six material slots plus the recipe slot, and each gets its own
            // MaterialRecipeItemUI.
            foreach (string slot in new[] { "material1", "material2", "material3", "material4", "material5", "material6", "recipeUI" })
                Wire(materials.transform.Find(slot).gameObject.AddComponent<MaterialRecipeItemUI>(), 0);
            Wire(detail.transform.Find("itemCraftObj").gameObject.AddComponent<PopupController>(), 0);
            Wire(detail.transform.Find("imgItem").gameObject.AddComponent<solrezo.UI.GameItemTypeUI>(), 0); // the icon's rarity frame
            // The panel is shown only after every slot and child is wired.
            Show(detail);
            return detail;
        }

        [Fact]
        public void CraftItem_TakesMaterialsAndCoinsAndAddsTheItem()
        {
            StartHome();
            // Short Bow (recipe 1 -> weapon 1): 100 coins and 3 Wood (601), the recipe and the wood owned.
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.Recipe, 1, 1), false);
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.Material, 601, 3), false);
            var detail = CraftScreen();
            Player.money = 1000;
            var recipe = CraftManager.GetInstance().GetCraftModelByID(1);
            detail.SetRecipeData(recipe);

            detail.CraftItemAction();

            // The 100-coin price leaves 900 of 1000.
            Assert.Equal(900, Player.money);
            var bag = Bag;
            // All 3 Wood are used, so the bag lists no Wood, while the saved Wood row remains with
            // numb 0.
            Assert.Empty(bag.GetItemCraftWithID(601));
            Assert.NotNull(bag.GetItemModelWithID(1));
            // The single recipe copy claimed above is spent, so craftNumb goes from 1 to 0.
            Assert.Equal(0, bag.GetCraftDBModel(1).craftNumb);
            var db = SavedDb();
            Assert.Equal(0, db.Table<ItemsDBModel>().First(i => i.id == 601).numb);
            // The crafted bow is saved as exactly one row.
            Assert.Equal(1, db.Table<ItemsDBModel>().Count(i => i.id == 1));
            Assert.Equal(0, db.Table<CraftDBModel>().First(c => c.craftID == 1).craftNumb);
            Assert.Equal(900, db.Table<PlayerDataModel>().First().money);
            // The animation runs to its end and clears the panel.
            Engine.RunSeconds(8f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CraftItem_RefusesMissingMaterialsAndMissingRecipe()
        {
            StartHome();
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.Recipe, 1, 1), false);
            // Only 2 of the 3 Wood the bow needs are owned.
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.Material, 601, 2), false);
            var detail = CraftScreen();
            Player.money = 1000;
            detail.SetRecipeData(CraftManager.GetInstance().GetCraftModelByID(1));

            detail.CraftItemAction();

            // The alert names the shortfall: 3 needed less 2 owned gives "Need 1 Wood".
            Assert.Equal("Need 1 Wood to craft item", Alert("popupAlert"));
            Assert.Equal(1000, Player.money);
            Assert.Equal(2, Bag.GetItemCraftWithID(601)[0].numb);
            // A refused craft spends nothing and makes nothing.
            Assert.Null(Bag.GetItemModelWithID(1));

            // Broad sword (recipe 2): no recipe copy owned.
            detail.SetRecipeData(CraftManager.GetInstance().GetCraftModelByID(2));
            detail.CraftItemAction();
            // No copy of recipe 2 is owned, so the craft is refused on the recipe alone.
            Assert.Equal("Need recipe craft", Alert("popupAlert"));
            Assert.Equal(1000, Player.money);
        }
        [Fact]
        public void FillMaterials_BuysTheMissingOnesWithGems_ThenTheCraftGoesThrough()
        {
            StartHome();
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.Recipe, 1, 1), false);
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.Material, 601, 1), false);
            var detail = CraftScreen();
            var materials = detail.gameObject.GetComponentsInChildren<ListMaterialCraftUI>(true)[0];
            Player.money = 1000;
            // 9 gems is one short of the 10 that two Wood at 5 gems each would cost.
            Player.diamond = 9;
            detail.SetRecipeData(CraftManager.GetInstance().GetCraftModelByID(1));

            materials.FillAllMaterial(); // 2 Wood missing, 5 gems each (common material)

            Assert.Equal("Not enough gem to buy", Alert("popupNoGem"));
            // The refusal buys no Wood, so the count stays at 1.
            Assert.Equal(1, Bag.GetItemCraftWithID(601)[0].numb);
            Player.diamond = 100;
            materials.FillAllMaterial();
            // 100 - 2 × 5 = 90 gems, and Wood goes from 1 to 3.
            Assert.Equal(90, Player.diamond);
            Assert.Equal(3, Bag.GetItemCraftWithID(601)[0].numb);
            // Bought once: a second press charges nothing.
            materials.FillAllMaterial();
            Assert.Equal(90, Player.diamond);

            // All 3 Wood are now owned, so the craft takes 100 coins and uses them up, leaving a
            // saved Wood count of 0.
            detail.CraftItemAction();
            Assert.Equal(900, Player.money);
            Assert.NotNull(Bag.GetItemModelWithID(1));
            Assert.Equal(0, SavedDb().Table<ItemsDBModel>().First(i => i.id == 601).numb);
        }

        // ---- sell an item ----

        /// <summary>The item detail panel on an owned Short Bow, and the sell popup prefab MainController holds.</summary>
        private ItemDetailUIController SellScreen(bool equipped, out ItemsDBModel owned)
        {
            // Each sell test starts from a fresh home scene, since this builder calls StartHome
            // itself.
            StartHome();
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.ItemWeapon, 1), false);
            // The sell popup prefab is set on MainController, and the prefab gets its own
            // PopupController.
            Prefab<PopupSellItem>(MainController.GetInstance(), "popupSellItemPrefabs", 0).gameObject.AddComponent<PopupController>();
            var detail = Screen<ItemDetailUIController>(2);
            Show(detail);
            owned = Bag.GetItemModelWithID(1);
            if (equipped)
                owned.equip = owned._itemModel.equip = 1;
            detail.SetItemDetail(owned._itemModel);
            return detail;
        }

        [Fact]
        public void SellItem_PaysThePriceAndTakesTheItem()
        {
            var detail = SellScreen(false, out ItemsDBModel owned);
            var main = MainController.GetInstance();
            Player.money = 1000;

            detail.SellItemAction();
            // The sell popup is an instance under MainController, found even when inactive.
            // SellItemAction must have made it active.
            var popup = main.gameObject.GetComponentsInChildren<PopupSellItem>(true)[0];
            Assert.True(popup.gameObject.activeSelf);
            popup.SellItem();

            // A tenth of the black-market price: the Short Bow sells there for 200 coins.
            Assert.Equal(1020, Player.money);
            // 1000 + 20 = 1020, a tenth of the 200-coin price. The only copy is then gone, and the
            // popup closes.
            Assert.Equal(0, owned.numb);
            Assert.False(popup.gameObject.activeSelf);
            var db = SavedDb();
            Assert.Equal(0, db.Table<ItemsDBModel>().First(i => i.id == 1).numb);
            Assert.Equal(1020, db.Table<PlayerDataModel>().First().money);
        }

        [Fact]
        public void SellItem_RefusesAnEquippedItem()
        {
            var detail = SellScreen(true, out ItemsDBModel owned);
            var main = MainController.GetInstance();

            detail.SellItemAction();

            // An equipped item opens no popup at all: no PopupSellItem exists under
            // MainController, and the count stays 1.
            Assert.Empty(main.gameObject.GetComponentsInChildren<PopupSellItem>(true));
            Assert.Equal(1, owned.numb);
        }
        // ---- buy from the black market ----

        /// <summary>The Shop tab's black market, opened on a new cycle: three offers and the first extra slot.</summary>
        private BlackMarket Market()
        {
            StartHome();
            var market = Screen<BlackMarket>(2);
            Show(market);
            return market;
        }

        /// <summary>
        /// Reads the cell's curItem field. The tests skip cells where it is null.
        /// </summary>
        private static BlackMarketItemModel Offer(ItemBlackMarketUI cell)
        {
            return Get<BlackMarketItemModel>(cell, "curItem");
        }

        [Fact]
        public void BlackMarketBuy_TakesThePriceAfterConfirmAndGivesTheReward()
        {
            var market = Market();
            Player.money = 5000;
            Player.diamond = 500;
            // The first offer of the new cycle whose reward is an item or material.
            var cell = market.gameObject.GetComponentsInChildren<ItemBlackMarketUI>(false)
                .First(c => Offer(c) != null && Offer(c).items.bonusItemTypes != BonusItems.BonusItemType.AllyHero && Offer(c).items.bonusItemTypes != BonusItems.BonusItemType.MainHero);
            var offer = Offer(cell);
            int rewardId = offer.items.itemID;

            cell.BuyItem();
            Assert.Equal(5000, Player.money); // nothing is taken before the confirmation
            Assert.Equal(500, Player.diamond);
            // Confirming the popup is what runs the purchase.
            MainController.GetInstance().popupConfirm.GetComponent<PopupConfirmController>().YesAction();

            // An offer is paid in coins or in gems, at its price minus its sale amount. For
            // example, coins 200 with coinSale 50 take 150.
            if (offer.coinsOnly)
                Assert.Equal(5000 - (offer.coins - offer.coinSale), Player.money);
            else
                Assert.Equal(500 - (offer.gem - offer.gemSale), Player.diamond);
            var owned = Bag.GetItemModelWithID(rewardId);
            Assert.Equal(offer.items.numbItems, owned.numb);
            Assert.False(MainController.GetInstance().popupConfirm.activeSelf);
            var db = SavedDb();
            Assert.Equal(offer.items.numbItems, db.Table<ItemsDBModel>().First(i => i.id == rewardId).numb);
            Assert.Empty(Engine.Exceptions);

            // Every offer shown, then after a refresh with both extra slots open every offer again: each costs something.
            for (int round = 0; round < 2; round++)
            {
                // Only cells whose infoObj is active show an offer. ToList fixes the set to buy
                // before the first purchase.
                foreach (var shown in market.gameObject.GetComponentsInChildren<ItemBlackMarketUI>(false).Where(c => Get<GameObject>(c, "infoObj").activeSelf).ToList())
                {
                    (int purse, string name) = (Player.money + Player.diamond, Offer(shown).items.itemName);
                    shown.BuyItem();
                    MainController.GetInstance().popupConfirm.GetComponent<PopupConfirmController>().YesAction();
                    Assert.True(Player.money + Player.diamond < purse, name);
                }
                BlackMarketManager.GetInstance().blackmarketDBModel.slotExpand = 2; // as the two unlocks leave it
                market.ResetBlackMarketAction();
            }
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BlackMarketBuy_RefusesWithoutGems()
        {
            var market = Market();
            Player.money = 0;
            Player.diamond = 0;
            // This picks an offer paid in gems with a gem price above zero, which the empty purse
            // cannot meet.
            var cell = market.gameObject.GetComponentsInChildren<ItemBlackMarketUI>(false).First(c => Offer(c) != null && !Offer(c).coinsOnly && Offer(c).gem > 0);

            cell.BuyItem();

            Assert.Equal("Not enough gem to buy", Alert("popupNoGem"));
            // The refusal comes before any confirmation, so the confirm popup stays closed.
            Assert.False(MainController.GetInstance().popupConfirm.activeSelf);
        }

        [Fact]
        public void BlackMarketRefresh_TakesTheDoublingGemPriceAndSavesTheNewList()
        {
            var market = Market();
            Player.diamond = 35;
            var cost = Get<Text>(market, "lblResetCost");
            var saved = BlackMarketManager.GetInstance().blackmarketDBModel;
            // A fresh cycle's first refresh costs 10 gems.
            Assert.Equal("10", cost.text);

            market.ResetBlackMarketAction(); // 10 gems, then 20
            market.ResetBlackMarketAction();
            // 35 - 10 - 20 = 5 gems, and the price doubles again to 40.
            Assert.Equal((5, "40"), (Player.diamond, cost.text));
            market.ResetBlackMarketAction();

            Assert.Equal("Not enough gem to upgrade", Alert("popupNoGem"));
            Assert.Equal(5, Player.diamond);
            // The saved list still holds three '#'-separated ids because no slot has been opened.
            Assert.Equal(3, saved.listItemID.Split('#').Length);
            var db = SavedDb();
            Assert.Equal(5, db.Table<PlayerDataModel>().First().diamond);
            var row = db.Table<BlackMarketDBModel>().First();
            // numbReset counts the two paid refreshes. The refused third one is not counted.
            Assert.Equal((2, saved.listItemID), (row.numbReset, row.listItemID));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BlackMarketUnlockSlot_PaysAfterConfirmAndOpensTheSlot()
        {
            var market = Market();
            var cells = Get<List<ItemBlackMarketUI>>(market, "listItemBlackMarketUI");
            var slot = cells[3]; // after the three offers: the first extra slot, 1000 coins
            // exPandObj active marks the slot as still closed and up for unlocking.
            Assert.True(Get<GameObject>(slot, "exPandObj").activeSelf);
            Player.money = 999;
            slot.UnlockSlot();
            // 999 coins is one short of the 1000 the slot costs.
            Assert.Equal("not enough coin to unlock", Alert("popupNoMoney"));
            Player.money = 1500;

            slot.UnlockSlot();
            Assert.Equal(1500, Player.money); // nothing is taken before the confirmation
            MainController.GetInstance().popupConfirm.GetComponent<PopupConfirmController>().YesAction();

            // 1500 - 1000 = 500.
            Assert.Equal(500, Player.money);
            Assert.True(Get<GameObject>(slot, "infoObj").activeSelf);
            Assert.True(Get<GameObject>(cells[4], "exPandObj").activeSelf); // the second, for gems
            var saved = BlackMarketManager.GetInstance().blackmarketDBModel;
            // slotExpand becomes 1, and a fourth id is added for the opened slot's offer.
            Assert.Equal((1, 4), (saved.slotExpand, saved.listItemID.Split('#').Length));
            var db = SavedDb();
            Assert.Equal(500, db.Table<PlayerDataModel>().First().money);
            var row = db.Table<BlackMarketDBModel>().First();
            Assert.Equal((1, saved.listItemID), (row.slotExpand, row.listItemID));
            Assert.Empty(Engine.Exceptions);

            // A purchase afterwards saves the list with the opened slot's offer still in it.
            (Player.money, Player.diamond) = (5000, 500);
            cells[0].BuyItem();
            MainController.GetInstance().popupConfirm.GetComponent<PopupConfirmController>().YesAction();
            Assert.Equal(4, saved.listItemID.Split('#').Length);
        }
        // ---- open a loot box ----

        [Fact]
        public void OpenLootBox_TakesThePriceAndGivesOneReward()
        {
            StartHome();
            Player.money = 1000;
            Player.diamond = 100;
            var gold = LootBoxManager.GetInstance().GetTreaSureModelWithID(3); // 30 gems for one
            // Opens the loot box popup that StartHome added to the popup layer.
            GamePopupController.GetInstance().ShowPopupLootBoxInfo(gold);
            var popup = GamePopupController.GetInstance().gameObject.GetComponentsInChildren<PopupLootBoxInfo>(false)[0];

            // One box is paid at x1Gem.
            popup.OpenLootBox(1);

            Assert.Equal(100 - gold.x1Gem, Player.diamond);
            Engine.RunSeconds(5f);
            Assert.Empty(Engine.Exceptions);
            // The reward slot is the popup's direct child whose name starts with listItemRevice. A
            // single box gives exactly one.
            var slot = popup.gameObject.GetComponentsInChildren<ItemBonusUI>(false)
                .Single(u => u.transform.parent == popup.transform && u.name.StartsWith("listItemRevice"));
            var reward = Get<TreasureItemModel>(slot, "_itemBonus");
            var bag = Bag;
            // Where the reward lands depends on its type: coins go into the purse, an ally hero
            // into listAllyHeroesDB, and anything else into the bag as an item whose numb is the
            // reward count.
            switch (reward.items.bonusItemTypes)
            {
                case BonusItems.BonusItemType.Coins:
                    Assert.Equal(1000 + reward.numb, Player.money);
                    break;
                case BonusItems.BonusItemType.AllyHero:
                    Assert.Contains(bag.listAllyHeroesDB.Values, a => a.charID == reward.items.itemID);
                    break;
                default:
                    Assert.Equal(reward.numb, bag.GetItemModelWithID(reward.items.itemID).numb);
                    break;
            }
            // Whatever the reward was, the saved diamonds must show the gem price taken.
            Assert.Equal(100 - gold.x1Gem, SavedDb().Table<PlayerDataModel>().First().diamond);
        }

        [Fact]
        public void OpenLootBox_RefusesWithoutGemsForTen()
        {
            StartHome();
            Player.diamond = 100;
            var gold = LootBoxManager.GetInstance().GetTreaSureModelWithID(3); // 270 gems for ten
            GamePopupController.GetInstance().ShowPopupLootBoxInfo(gold);
            var popup = GamePopupController.GetInstance().gameObject.GetComponentsInChildren<PopupLootBoxInfo>(false)[0];

            // 100 gems is below the 270 that ten boxes cost.
            popup.OpenLootBox(10);

            Assert.Equal("Not enough gem to buy", Alert("popupNoGem"));
            Assert.Equal(100, Player.diamond);
            Engine.RunSeconds(5f);
            // Even after the time a draw would take, no reward slot appears.
            Assert.DoesNotContain(popup.gameObject.GetComponentsInChildren<ItemBonusUI>(false), u => u.name.StartsWith("listItemRevice"));
        }
        // ---- claim the daily login gift ----

        /// <summary>The daily gift popup prefab of the home popup layer: a calendar of 30 day slots.</summary>
        private static void DailyGiftPrefab()
        {
            var gift = Prefab<DailyGiftController>(GamePopupController.GetInstance(), "popupDailyGiftPrefabs", 0);
            gift.gameObject.AddComponent<PopupController>();
            var calendar = gift.transform.Find("listItemUIObj").gameObject;
            // Thirty slots, Day1 to Day30, each with its own DailyBonusItemUI.
            for (int day = 1; day <= 30; day++)
                Wire(Child(calendar, "Day" + day).AddComponent<DailyBonusItemUI>(), 0);
            calendar.transform.Find("Label").SetAsLastSibling(); // the days come first
            calendar.transform.Find("Text").SetAsLastSibling();
            // bonusItemObj is wired as a separate DailyBonusItemUI, outside the calendar.
            Wire(gift.transform.Find("bonusItemObj").gameObject.AddComponent<DailyBonusItemUI>(), 0);
        }

        [Fact]
        public void DailyGift_GivesTodaysRewardOnce()
        {
            StartHome();
            PlayerPrefs.SetInt("DailyGiftLogin", 1); // a new day, as the splash's login check leaves it
            DailyGiftPrefab();
            Player.money = 1000;
            GamePopupController.GetInstance().ShowPopupDailyGift();
            // Runs one frame so the new popup's Start can run.
            Engine.Frame();
            var gift = GamePopupController.GetInstance().gameObject.GetComponentsInChildren<DailyGiftController>(false)[0];

            gift.ClaimAction(); // day 1: 500 coins

            // 1000 + 500 = 1500.
            Assert.Equal(1500, Player.money);
            Assert.Equal(2, Player.loginDay);
            // The flag is cleared after the claim. The next paid claim below comes only after the
            // flag is set back to 1.
            Assert.Equal(0, PlayerPrefs.GetInt("DailyGiftLogin"));
            Engine.RunSeconds(2.5f); // the reward flies into the box, then the popup closes
            Assert.Empty(Engine.Exceptions);
            Assert.False(gift.gameObject.activeSelf);
            var saved = SavedDb().Table<PlayerDataModel>().First();
            Assert.Equal(1500, saved.money);
            Assert.Equal(2, saved.loginDay);

            // Claimed today: a second claim gives nothing.
            gift.ClaimAction();
            Assert.Equal(1500, Player.money);
            Assert.Equal(2, Player.loginDay);

            // A later day's home scene, login day 8: the calendar's eighth slot pays 1500 coins.
            UnityEngine.Object.Destroy(gift.gameObject);
            // Destroy takes effect at the end of a frame, so one frame passes before the popup is
            // shown again.
            Engine.Frame();
            Player.loginDay = 8;
            PlayerPrefs.SetInt("DailyGiftLogin", 1);
            GamePopupController.GetInstance().ShowPopupDailyGift();
            Engine.Frame();
            GamePopupController.GetInstance().gameObject.GetComponentsInChildren<DailyGiftController>(false)[0].ClaimAction();
            // 1500 + 1500 = 3000 coins, and loginDay moves from 8 to 9.
            Assert.Equal((3000, 9), (Player.money, Player.loginDay));
        }
        // ---- claim a quest reward ----

        /// <summary>The quest panel with its story and daily lists (each a scroll view: view / viewport / content).</summary>
        private QuestPanel QuestScreen()
        {
            var panel = Screen<QuestPanel>(0);
            panel.gameObject.AddComponent<Canvas>();
            panel.gameObject.AddComponent<GraphicRaycaster>();
            foreach (string list in new[] { "_progressionQuestContent", "_dailyQuestContent" })
            {
                var content = Child(Child(Child(panel.gameObject, list + "View"), "Viewport"), "Content");
                // Each list's content transform is stored in the panel field of the same name.
                Set(panel, list, content.transform);
            }
            Prefab<QuestCell>(panel, "_questCellPrefab", 1);
            Prefab<RewardCell>(panel, "RewardCellPrefab", 0);
            Show(panel);
            // Show activates the panel, then the panel's own Show runs, after which its quest
            // cells exist.
            panel.Show();
            return panel;
        }

        [Fact]
        public void ClaimQuest_GivesTheRewardAndMarksTheStepClaimed()
        {
            StartHome();
            Player.stageID = 1; // stage 1 cleared: the first step of "Conqueror" is done (100 coins)
            Player.money = 1000;
            var panel = QuestScreen();
            var cell = panel.gameObject.GetComponentsInChildren<QuestCell>(false).Single(c => c.name == "Conqueror");
            var claim = cell.transform.Find("_btnClaim").GetComponent<Button>();
            Assert.True(cell.CheckClaimable());

            // Invoking onClick runs the button's listener, as a tap would.
            claim.onClick.Invoke();

            Assert.Equal(1100, Player.money);
            // The claim is recorded under 2 and 1, and the saved Quest text must contain "2.1".
            Assert.True(PlayerManager.GetInstance().CheckQuestClaimState(false, 2, 1));
            Assert.Empty(Engine.Exceptions);
            var saved = SavedDb().Table<PlayerDataModel>().First();
            Assert.Equal(1100, saved.money);
            Assert.Contains("2.1", saved.Quest);

            // The cell has moved on to the next step (stage 3, not reached): the button now navigates.
            Assert.False(cell.CheckClaimable());
            Assert.Equal("Go", cell.transform.Find("_txtClaimButton").GetComponent<TextMeshProUGUI>().text);
        }
        // ---- equip an item ----

        /// <summary>The Heroes tab: the hero view, the item list and the small hero icons (toggles).</summary>
        private ListHeroesController HeroesTab()
        {
            var tab = Screen<ListHeroesController>(3);
            // Each small hero icon gets a Toggle and a SmallHeroUI.
            foreach (var icon in tab.heroSmallIcons)
            {
                icon.AddComponent<Toggle>();
                Wire(icon.AddComponent<solrezo.ui.SmallHeroUI>(), 0);
            }
            foreach (var list in tab.gameObject.GetComponentsInChildren<ListItemUIController>(true))
                Prefab<ItemUI>(list, "itemPrefabs", 1);
            Show(tab);
            return tab;
        }

        [Fact]
        public void EquipItem_PutsTheItemOnTheShownHeroInTheDatabase()
        {
            StartHome();
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.ItemWeapon, 1, 1), false); // Short Bow, for archers
            var tab = HeroesTab();
            var detail = Screen<ItemDetailUIController>(2);
            Show(detail);
            var bag = Bag;
            ItemsDBModel owned = bag.GetItemModelWithID(1);
            // The detail panel shows the owned bow's model, so EquipAction acts on that bow.
            detail.SetItemDetail(owned._itemModel);

            detail.EquipAction();

            Assert.Empty(Engine.Exceptions);
            Assert.Equal(1, owned.equip);
            // The hero's saved weapon refers to the bag entry by its counterID.
            Assert.Equal(owned.counterID, bag.listMainHeroesDB[1].itemWeapon);
            // The hero view on the Heroes tab must now show this same item model as its weapon.
            Assert.Same(owned._itemModel, tab._heroUISelect.GetCurWeapon().GetItemEquip());
            var db = SavedDb();
            Assert.Equal(1, db.Table<ItemsDBModel>().First(i => i.id == 1).equip);
            Assert.Equal(owned.counterID, db.Table<MainHeroesDBModel>().First(h => h.charID == 1).itemWeapon);

            // Pressed again, the same button takes the item off.
            detail.EquipAction();
            Assert.Equal(0, owned.equip);
            Assert.Equal(0, SavedDb().Table<ItemsDBModel>().First(i => i.id == 1).equip);

            // The Ruby Ring's 2 % crit scales the hero's crit once: 150 * 1.02.
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.ItemArtifact, 401), false);
            detail.SetItemDetail(bag.GetItemModelWithID(401)._itemModel);
            detail.EquipAction();
            // A new HeroData is built from the main hero after the ring is equipped. 150 × 1.02 =
            // 153, while scaling twice would give 156.06.
            var stats = new HeroData();
            stats.SetHeroModel(GameDataManager.GetInstance().GetMainHero());
            Assert.Equal(153f, stats.GetHeroCrit(), 0.01f);
        }
        // ---- pick a level on the map and play it ----

        [Fact]
        public void PlayLevel_TakesStaminaAndLoadsTheBattle_RefusesWithoutStamina()
        {
            StartHome();
            var popups = GamePopupController.GetInstance();
            // The raid popup prefab goes on the popup layer and the cover scene prefab on
            // MainController.
            var raidPopup = Prefab<RaidLevelController>(popups, "popupRaidLevelPrefabs", 1);
            raidPopup.gameObject.AddComponent<PopupController>();
            Prefab<CoverSceneController>(MainController.GetInstance(), "coverScenePopupPRefabs", 0);
            // Stage 1 of zone 1 as its level file gives it (the wave files are not shipped): 5 stamina, 3 plays a day.
            var level = new LevelModel { id = 1, zoneId = 1, stamina = 5, dailyPlay = 3 };
            var save = GameDataManager.GetInstance()._listLevelSave.GetLevel(1, 1);
            // 4 stamina is below the level's 5.
            Player.stamina = 4;
            popups.ShowPopupRaidLevel(level, save);
            var play = popups.gameObject.GetComponentsInChildren<RaidLevelController>(false)[0].transform.Find("_btnPlay").GetComponent<Button>();
            Engine.Frame(); // the popup's Start binds its Play button

            play.onClick.Invoke();

            // The stamina refusal is shown on the no-money popup.
            Assert.Equal("Not enough stamina to play", Alert("popupNoMoney"));
            Assert.Equal(4, Player.stamina);
            Player.stamina = 20;
            play.onClick.Invoke();
            // 20 - 5 = 15.
            Assert.Equal(15, Player.stamina);
            Assert.Same(save, GameDataManager.GetInstance().curLevelSelect);
            // Frames run until the battle scene is loaded, within the limit of 300 given to
            // RunUntil.
            Assert.True(Engine.RunUntil(() => Engine.LoadedSceneName == "GamePlayScene", 300));
            Assert.Equal(15, SavedDb().Table<PlayerDataModel>().First().stamina);
        }
    }
}
