/*
 * Tests that drive the hero, ally and item jobs by calling the same handlers the buttons call, on
 * controllers built under an inactive scene root and then shown together. Each test starts from
 * the loaded home game and builds only the objects its screen reads. It fills private fields by
 * name, calls the handlers in the order a player would tap, and then checks the in-memory player
 * and bag against the rows in the saved database. Most tests end by asserting that the engine
 * recorded no exceptions, so a failing Start or Update also fails the test.
 */
using System.Collections.Generic;
using System.Linq;
using solrezo;
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.model;
using solrezo.ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static Game.Tests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The hero, ally and item jobs, each through the handler a
    /// button calls, on the screen objects a scene would hand the controllers.
    /// </summary>
    public class HeroJobTests
    {
        // ---- the home scene ----

        /// <summary>The game as the splash leaves it (see Scene.Home) and the scene's root, inactive: the screens
        /// are built under it and shown at once, as a scene loads.</summary>
        private static GameObject StartHome()
        {
            // Home comes first so the data and save that the controllers read when they start
            // already exist before any component is added.
            Home();
            var root = new GameObject("SceneObj");
            // Under an inactive root, added components do not start yet, so every field can be
            // filled first and the whole screen starts at once when Show activates it.
            root.SetActive(false);
            return root;
        }

        /// <summary>The Heroes tab's hero view: its three item slots and the "Use" button label.</summary>
        private static HeroUIController HeroView(GameObject parent, string name)
        {
            var view = Add<HeroUIController>(parent, name);
            // Each name is a HeroUIController field, and it gets an ItemEquipController child
            // object with the same name.
            foreach (string slot in new[] { "_itemEquipWeapon", "_itemEquipArmor", "_itemEquipArtifact" })
                Set(view, slot, Add<ItemEquipController>(view.gameObject, slot));
            var use = Child(view.gameObject, "BtnUse");
            use.AddComponent<Button>();
            // btnUsed holds the Text on a Label child of BtnUse, so a test can reach the Button
            // through the label's parent.
            Set(view, "btnUsed", Child(use, "Label").AddComponent<Text>());
            return view;
        }

        /// <summary>Gives the player a new ally of the given character and returns it.</summary>
        private static CharacterModel NewAlly(int charID)
        {
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.AllyHero, charID), false);
            // Reading Last relies on the claim appending the new ally to the end of the support
            // list.
            return Bag.listSupportCharacter.listCharacters.Last();
        }

        // ---- the castle lineup ----

        [Fact]
        public void Lineup_PlacesAndTakesOffAnAlly_AndSetsTheMainHero()
        {
            var root = StartHome();
            // Hero 2 is unlocked so that the main slot can later be given a hero other than the
            // starting one.
            GameItemManager.GetInstance().UnlockMainHero(2);
            var ally = NewAlly(5);
            // The home screen's tabs: the lineup, the ally list and its detail panel are on the Upgrade tab.
            var home = Add<HomeController>(root, "HomeController");
            // With the component disabled, its own Start and Update do not run, and the test
            // switches tabs itself through ShowTab.
            home.enabled = false;
            Get<Image>(home, "imgBg").gameObject.AddComponent<CanvasGroup>();
            // The Upgrade tab starts closed, so the castle screen built under it only starts when
            // the tab is first opened.
            home.upgradeTab.SetActive(false);
            var slots = Add<CastleSlotUI>(home.upgradeTab, "CastleSlotUI");
            string[] names = { "mainHero", "leftHero1", "rightHero1", "leftHero2", "rightHero2" };
            for (int i = 0; i < names.Length; i++)
            {
                var slot = Add<HeroInCastleUI>(slots.gameObject, names[i]);
                // The loop index is the slot ID: 0 is mainHero, 1 leftHero1, 2 rightHero1, 3
                // leftHero2, 4 rightHero2. This is why slot 1 below maps to the leftHero1 column.
                Set(slot, "slotID", i);
                Set(slots, names[i], slot);
            }
            // There is one tab object per slot, named "Tab" plus the slot name and kept in slot
            // order, so index i in heroSelectObjs matches slotID i.
            Set(slots, "heroSelectObjs", names.Select(n => Child(slots.gameObject, "Tab" + n)).ToArray());
            var heroList = Add<ListMainHeroTabCastleUI>(slots.gameObject, "lisHeroUI");
            // A single cell prefab, with a Button and a wired HeroCellTabCastleUI, serves both the
            // main hero list and the ally list.
            var cell = Engine.NewPrefab("HeroCell");
            cell.AddComponent<Button>();
            Wire(cell.AddComponent<HeroCellTabCastleUI>());
            Set(heroList, "mainHeroCellPrefabs", cell);
            Set(heroList, "heroUI", HeroView(heroList.gameObject, "HeroView"));
            Set(slots, "lisHeroUI", heroList);
            var allies = Add<ListAlliesUI>(home.upgradeTab, "ListAllies");
            Set(allies, "alliesCellPrefabs", cell);
            var allyView = Add<HeroSupportDetailUI>(home.upgradeTab, "AllyDetail");
            Set(allyView, "allieSkillUI", Add<SkillAlliesUI>(allyView.gameObject, "allieSkillUI"));
            Set(allies, "alliesUI", allyView);
            Show(root);
            // The tab bar opens the Upgrade tab, another tab, then the Upgrade tab again.
            foreach (var tab in new[] { HomeController.HomeTab.Upgrade, HomeController.HomeTab.Fight, HomeController.HomeTab.Upgrade })
            {
                // Each switch gets a second of engine time, so anything the tab change starts has
                // run before the next switch and before the exception check.
                home.ShowTab(tab);
                Engine.RunSeconds(1);
            }
            // What the castle screen's Start does.
            slots.LoadHeroSlotOnCastle();
            Assert.Empty(Engine.Exceptions);
            // The ally detail panel being open with its Equip button active shows that the ally
            // list picked an ally once the tab opened.
            Assert.True(allyView.gameObject.activeInHierarchy && Get<GameObject>(allyView, "btnEquip").activeSelf);

            // Tab 1 (left slot 1), the ally the list shows, then its Equip button.
            slots.SelectHeroInLineUp(1);
            // The detail panel shows the only ally the player owns, the one added above.
            Assert.Same(ally, allyView.GetCurentHero());
            slots.EquipAlliesHero(allyView);

            Assert.True(ally.equip);
            // The support-hero map is keyed by slot ID, so key 1 holds the ally placed on left
            // slot 1.
            Assert.Same(ally, CastleManager.GetInstance().GetListSupportHero()[1]);
            // The castle row stores the ally's index, not its charID, so two allies of the same
            // kind stay apart.
            Assert.Equal(ally.index, SavedDb().Table<CastleDBModel>().First().leftHero1);

            // The same button on an ally already placed takes it off.
            slots.EquipAlliesHero(allyView);
            Assert.False(ally.equip);
            Assert.False(CastleManager.GetInstance().GetListSupportHero().ContainsKey(1));
            // After the ally is taken off, the column holds 0 for an empty slot.
            Assert.Equal(0, SavedDb().Table<CastleDBModel>().First().leftHero1);

            // Tab 0: the main hero shown in the hero view goes into the main slot.
            slots.SelectHeroInLineUp(0);
            var heroView = Get<HeroUIController>(heroList, "heroUI");
            // The hero view is set straight to hero 2, as picking that hero in the list would set
            // it.
            heroView.SetHeroData(GameDataManager.GetInstance().GetMainHeroWithId(2));
            slots.EquipMainHero(heroView);
            Assert.Equal(2, Player.mainHero);
            Assert.Equal(2, SavedDb().Table<PlayerDataModel>().First().mainHero);
            Assert.Equal(2, GameDataManager.GetInstance().GetMainHero().charID);
            Assert.False(CastleManager.GetInstance().GetListSupportHero().ContainsKey(0)); // the allies' map
            Assert.Empty(Engine.Exceptions);
        }

        // ---- choose the main hero ----

        [Fact]
        public void UseHero_MakesTheShownHeroTheMainHeroAndSavesIt()
        {
            var root = StartHome();
            GameItemManager.GetInstance().UnlockMainHero(2);
            var tab = Add<ListHeroesController>(root, "ListHeroes");
            var view = HeroView(tab.gameObject, "HeroView");
            // The one view built is both the selected view and the only entry in listHero.
            tab._heroUISelect = view;
            tab.listHero.Add(view);
            tab.heroSmallIcons = Enumerable.Range(0, 3).Select(i =>
            {
                // Three small hero icons, each a Toggle with a wired SmallHeroUI, named Icon0 to
                // Icon2.
                var icon = Child(tab.gameObject, "Icon" + i);
                icon.AddComponent<Toggle>();
                Wire(icon.AddComponent<SmallHeroUI>());
                return icon;
            }).ToArray();
            Show(root);
            var useButton = Get<Text>(view, "btnUsed");

            // The tab opens on the main hero: its button reads "Using" and is off.
            Assert.Equal(1, view.GetCurentHero().charID);
            Assert.Equal("Using", useButton.text);
            Assert.False(useButton.transform.parent.GetComponent<Button>().interactable);

            // Selecting hero 2, which is not the main hero yet, turns the label back to "Use".
            tab.OnSelectHero(2);
            Assert.Equal("Use", useButton.text);
            view.UsedHeroAction();

            Assert.Equal(2, Player.mainHero);
            Assert.Equal("Using", useButton.text);
            Assert.Equal(2, SavedDb().Table<PlayerDataModel>().First().mainHero);
            Assert.Equal(2, GameDataManager.GetInstance().GetMainHero().charID);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- evolve a main hero ----

        /// <summary>The hero view on the main hero at its evolution's top level, and the popup controller.</summary>
        private static HeroUIController EvolutionScreen(GameObject root, out CharacterModel hero)
        {
            // The evolution popup is built as a prefab that the popup controller instantiates. Its
            // two hero views show the hero's current evolution and its next one.
            var popups = Wire(Popups(root));
            var prefab = Engine.NewPrefab("PopupEvolutionHero");
            prefab.AddComponent<PopupController>();
            var evolution = Wire(prefab.AddComponent<EvolutionHeroUI>());
            Set(evolution, "curEvolutionHero", HeroView(prefab, "Cur"));
            Set(evolution, "nextEvolutionHero", HeroView(prefab, "Next"));
            Set(popups, "popupEvolutionHeroPrefabs", prefab);
            var view = HeroView(root, "HeroView");
            Show(root);
            hero = GameDataManager.GetInstance().GetMainHero();
            // Setting the level to the first evolution stage's maxLevel puts the hero at the top
            // of stage 1, which is what makes the evolve button show.
            hero.level = hero.evolutionList[0].maxLevel;
            view.SetHeroData(hero);
            Assert.True(Get<GameObject>(view, "btnEvolution").activeSelf);
            return view;
        }

        [Fact]
        public void EvolveHero_TakesPriceRaisesEvolutionAndResetsLevel()
        {
            var root = StartHome();
            var view = EvolutionScreen(root, out CharacterModel hero);
            Player.money = 5000;
            Player.diamond = 100;
            // The price comes from evolutionList[1], the entry of the stage being reached: going
            // from evolution 1 to 2 costs that entry's gold and gems.
            var price = hero.evolutionList[1];

            view.EvolutionHero();
            // The popup is a new instance, so it is found under the root rather than through the
            // prefab.
            var popup = root.GetComponentInChildren<EvolutionHeroUI>();
            popup.EvolutionHero();

            // Evolving raises evolutionLevel from 1 to 2 and starts level over at 1.
            Assert.Equal((2, 1), (hero.evolutionLevel, hero.level));
            Assert.Equal(5000 - price.goldEvolution, Player.money);
            Assert.Equal(100 - price.gemEvolution, Player.diamond);
            Assert.False(popup.gameObject.activeSelf);
            var db = SavedDb();
            var row = db.Table<MainHeroesDBModel>().First(h => h.charID == hero.charID);
            Assert.Equal((2, 1), (row.evolutionLevel, row.level));
            Assert.Equal(100 - price.gemEvolution, db.Table<PlayerDataModel>().First().diamond);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EvolveHero_RefusesWithoutGems()
        {
            var root = StartHome();
            var view = EvolutionScreen(root, out CharacterModel hero);
            Player.money = 5000;
            // Diamonds are one short of the gem price: with a gemEvolution of 50, the player holds
            // 49 and the evolution is refused.
            Player.diamond = hero.evolutionList[1].gemEvolution - 1;

            view.EvolutionHero();
            root.GetComponentInChildren<EvolutionHeroUI>().EvolutionHero();

            Assert.Equal("Not enough gem to upgrade", Alert("popupNoGem"));
            // A refused evolution charges nothing, so the gold stays at 5000 as well.
            Assert.Equal((1, 5000), (hero.evolutionLevel, Player.money));
            Assert.Equal(1, SavedDb().Table<MainHeroesDBModel>().First(h => h.charID == hero.charID).evolutionLevel);
        }

        // ---- upgrade a hero skill ----

        /// <summary>The hero view with its three skill buttons and the skill detail popup they open.</summary>
        private static List<SkillUIController> SkillScreen(GameObject root, out SkillDetailUI detail)
        {
            Wire(Popups(root));
            // One inactive detail popup is shared by all three skill buttons. Its three arrow
            // positions, ArrowPos1 to ArrowPos3, give one position per skill.
            var popup = Child(root, "PopupSkillDetail");
            popup.SetActive(false);
            popup.AddComponent<PopupController>();
            detail = Wire(popup.AddComponent<SkillDetailUI>());
            Set(detail, "arroPos", Enumerable.Range(1, 3).Select(i => Child(popup, "ArrowPos" + i).transform).ToArray());
            var view = HeroView(root, "HeroView");
            var list = Add<ListSkillUIController>(view.gameObject, "listSkillUI");
            var skills = new List<SkillUIController>();
            for (int i = 1; i <= 3; i++)
            {
                var skill = Add<SkillUIController>(list.gameObject, "Skill" + i);
                Set(skill, "popupSkillDetail", popup);
                // Skill IDs run from 1 to 3, matching the skill1Level to skill3Level style columns
                // of the saved hero row.
                Set(skill, "skillID", i);
                skills.Add(skill);
            }
            Set(list, "listSkill", skills);
            Set(view, "listSkillUI", list);
            Show(root);
            // The hero data is set after Show, so the skill list is already started when it is
            // filled from the main hero.
            view.SetHeroData(GameDataManager.GetInstance().GetMainHero());
            return skills;
        }

        [Fact]
        public void UpgradeSkill_TakesPriceAndRaisesTheSkillInDatabase()
        {
            var root = StartHome();
            var skills = SkillScreen(root, out SkillDetailUI detail);
            // skillList[0] is skill 1, which is saved in the skill1Level column of the main hero's
            // row.
            var skill = GameDataManager.GetInstance().GetMainHero().skillList[0];
            Player.money = 1000;

            // SelectSkill opens the shared detail popup on skill 1, and the popup's UpgradeSkill
            // does the purchase.
            skills[0].SelectSkill();
            detail.UpgradeSkill();

            Assert.Equal(2, skill.level);
            Assert.Equal(1000 - skill.goldUpgrade, Player.money);
            // The skill button's level label is refreshed to "lv 2".
            Assert.Equal("lv 2", Get<Text>(skills[0], "lblLevel").text);
            var db = SavedDb();
            Assert.Equal(2, db.Table<MainHeroesDBModel>().First(h => h.charID == 1).skill1Level);
            Assert.Equal(1000 - skill.goldUpgrade, db.Table<PlayerDataModel>().First().money);

            // The level comes back on the next start.
            TestWorld.ReloadGame();
            Assert.Equal(2, GameDataManager.GetInstance().GetMainHero().skillList[0].level);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UpgradeSkill_RefusesWithoutCoins()
        {
            var root = StartHome();
            var skills = SkillScreen(root, out SkillDetailUI detail);
            // 100 coins are below the price of skill 1 at level 1, so the upgrade must be refused.
            Player.money = 100;

            skills[0].SelectSkill();
            detail.UpgradeSkill();

            Assert.Equal("Not enough coin to upgrade", Alert("popupNoMoney"));
            Assert.Equal(1, GameDataManager.GetInstance().GetMainHero().skillList[0].level);
            Assert.Equal(100, Player.money);
            Assert.Equal(1, SavedDb().Table<MainHeroesDBModel>().First(h => h.charID == 1).skill1Level);
        }

        // ---- upgrade an item ----

        /// <summary>The item popup (PopupItemsController) with its detail panel and upgrade panel, showing the item.</summary>
        private static ItemDetailUIController ItemScreen(GameObject root, ItemModel item)
        {
            var popup = Add<PopupItemsController>(root, "PopupItems");
            var detail = Add<ItemDetailUIController>(popup.gameObject, "itemDetail");
            Set(popup, "itemDetail", detail.gameObject);
            var upgrade = Child(popup.gameObject, "ItemUpgrade");
            // The upgrade panel starts closed; the detail panel's UpgradeAction opens it for the
            // shown item.
            upgrade.SetActive(false);
            upgrade.AddComponent<PopupController>();
            Set(popup, "itemUpgradeController", Wire(upgrade.AddComponent<ItemUpgradeController>()));
            Show(root);
            popup.showItemDetail(item);
            return detail;
        }

        private static ItemModel NewWeapon()
        {
            // Claims weapon 1 and returns the last weapon in the bag, relying on the claim to
            // append it.
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.ItemWeapon, 1), false);
            return Bag.listItemWeapontModel.listItemModel.Last();
        }

        [Fact]
        public void UpgradeItem_TakesPriceAndRaisesLevelInDatabase()
        {
            var root = StartHome();
            var item = NewWeapon();
            var detail = ItemScreen(root, item);
            Player.money = 1000;

            // The detail's UpgradeAction only opens the upgrade panel, and the panel's own
            // UpgradeAction charges the coins and raises the level.
            detail.UpgradeAction();
            root.GetComponentInChildren<ItemUpgradeController>().UpgradeAction();

            Assert.Equal(2, item.level);
            Assert.Equal(1000 - item.lvUpGold, Player.money);
            var db = SavedDb();
            // Item rows are matched by counterID, so the right copy is checked even when the bag
            // holds several of the same item id.
            Assert.Equal(2, db.Table<ItemsDBModel>().First(i => i.counterID == item.counterID).level);
            Assert.Equal(1000 - item.lvUpGold, db.Table<PlayerDataModel>().First().money);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UpgradeItem_RefusesWithoutCoinsAndAtMaxLevel()
        {
            var root = StartHome();
            var item = NewWeapon();
            var detail = ItemScreen(root, item);
            Player.money = 50;
            detail.UpgradeAction();
            var upgrade = root.GetComponentInChildren<ItemUpgradeController>();

            upgrade.UpgradeAction();
            Assert.Equal("Not enough coin to upgrade", Alert("popupNoMoney"));
            Assert.Equal((1, 50), (item.level, Player.money));

            // With enough coins, reaching maxLevelUpgrade is the only reason left for a refusal.
            item.level = item.maxLevelUpgrade;
            Player.money = 100000;
            upgrade.UpgradeAction();
            Assert.Equal("Max Level Upgrade", Alert("popupAlert"));
            Assert.Equal((item.maxLevelUpgrade, 100000), (item.level, Player.money));
            // The saved row is still at level 1 because the max level was only set in memory and
            // both attempts were refused.
            Assert.Equal(1, SavedDb().Table<ItemsDBModel>().First(i => i.counterID == item.counterID).level);
        }

        // ---- level up an ally, upgrade its skill ----

        [Fact]
        public void UpgradeAlly_TakesPriceAndRaisesLevelInDatabase()
        {
            var root = StartHome();
            var ally = NewAlly(5);
            var view = Add<HeroSupportDetailUI>(root, "AllyDetail");
            Show(root);
            view.SetHeroData(ally);
            Player.money = 1000;
            // The level-up price is the first evolution entry's goldLvUp times the current level.
            // At level 1 with a goldLvUp of 100, it costs 100 coins.
            int price = ally.evolutionList[0].goldLvUp * ally.level;

            view.UpgradeHero();

            Assert.Equal(2, ally.level);
            Assert.Equal(1000 - price, Player.money);
            var db = SavedDb();
            Assert.Equal(2, db.Table<AllyHeroesDBModel>().First(a => a.indexHero == ally.index).level);
            Assert.Equal(1000 - price, db.Table<PlayerDataModel>().First().money);

            // Not enough coins for the next level.
            Player.money = 10;
            view.UpgradeHero();
            Assert.Equal("Not enough coin to upgrade", Alert("popupNoMoney"));
            Assert.Equal((2, 10), (ally.level, Player.money));
            Assert.Empty(Engine.Exceptions);

            // At its evolution's top level the button does nothing.
            ally.level = ally.evolutionList[0].maxLevel;
            view.SetHeroData(ally);
            Player.money = 1000000;
            view.UpgradeHero();
            Assert.Equal((ally.evolutionList[0].maxLevel, 1000000), (ally.level, Player.money));
        }

        [Fact]
        public void UpgradeAllySkill_TakesPriceAndSavesTheLevelOnThatAlly()
        {
            var root = StartHome();
            Player.Tutorial = 9;
            var ally = NewAlly(5); // index 1, charID 5
            // A second ally of the same charID gets its own row with no skill upgrades, so the
            // reload check can show the level belongs to one ally only.
            NewAlly(5);
            var view = Add<HeroSupportDetailUI>(root, "AllyDetail");
            // The skill view is wired before Show, so it starts together with the detail panel it
            // belongs to.
            var skillView = Add<SkillAlliesUI>(view.gameObject, "allieSkillUI");
            Set(view, "allieSkillUI", skillView);
            Show(root);
            view.SetHeroData(ally);
            var skill = ally.skillList[0];
            Player.money = 1000;

            skillView.UpgradeSkill();

            Assert.Equal(2, skill.level);
            Assert.Equal(1000 - skill.goldUpgrade, Player.money);
            var db = SavedDb();
            // The skillLevel column is a string, so the saved level reads "2".
            Assert.Equal("2", db.Table<AllyHeroesDBModel>().First(a => a.indexHero == ally.index).skillLevel);
            Assert.Equal(1000 - skill.goldUpgrade, db.Table<PlayerDataModel>().First().money);

            // Upgraded again to 3, the level comes back on the next start, though the other ally of
            // its kind saved none.
            skillView.UpgradeSkill();
            // Two frames pass before the reload, and then the player data is read again from the
            // save.
            Engine.Frames(2);
            TestWorld.ReloadGame();
            PlayerManager.GetInstance().GetPlayerData();
            // The ally is looked up by its index, so the level found is the first ally's, not that
            // of the other ally of charID 5.
            Assert.Equal(3, GameDataManager.GetInstance().playerData.GetAlliesHeroWithID(ally.index).skillList[0].level);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- evolve an ally by sacrificing others ----

        /// <summary>The ally evolution screen, its lists built; returns the target and material cells' owner.</summary>
        private static AlliesEvolutionControl AllyEvolutionScreen(GameObject root)
        {
            var cell = Engine.NewPrefab("AllyCell");
            cell.AddComponent<Button>();
            Wire(cell.AddComponent<HeroCellTabCastleUI>());
            // The screen gets four fixed cells, for the target, the two materials and the success
            // view, on top of the list cells made from the prefab.
            var screen = Add<AlliesEvolutionControl>(root, "AlliesEvolution");
            Set(screen, "alliesCell", cell);
            foreach (string slot in new[] { "heroUpgradate", "heroMat1", "heroMat2", "heroUpgradateSuccess" })
                Set(screen, slot, Add<HeroCellTabCastleUI>(screen.gameObject, slot));
            // alertPercent needs a PopupController, since it is the warning shown before an
            // evolution that is not certain.
            Get<GameObject>(screen, "alertPercent").AddComponent<PopupController>();
            Show(root);
            Engine.RunSeconds(1); // the list fills one cell at a time
            return screen;
        }

        private static void Click(GameObject cell)
        {
            // Invoking onClick runs whatever listeners the cell set on its button, just as a tap
            // would.
            cell.GetComponent<Button>().onClick.Invoke();
        }

        private static GameObject CellOf(AlliesEvolutionControl screen, string list, CharacterModel ally)
        {
            // Only active cells are searched, and First throws if no cell in the named list shows
            // that ally.
            return Get<Transform>(screen, list).gameObject.GetComponentsInChildren<HeroCellTabCastleUI>(false)
                .First(c => c.GetCurrentHero() == ally).gameObject;
        }

        [Fact]
        public void EvolveAlly_TwoEqualMaterialsMakeItSure_TakesPriceAndRemovesThem()
        {
            var root = StartHome();
            // Three allies of the same charID 3, so both materials match the target.
            var target = NewAlly(3);
            var mat1 = NewAlly(3);
            var mat2 = NewAlly(3);
            var screen = AllyEvolutionScreen(root);
            Player.money = 1000;
            Player.diamond = 100;
            var price = target.evolutionList[1];

            Click(CellOf(screen, "_listAllies", target));
            Click(CellOf(screen, "_listAlliesMat", mat1));
            Click(CellOf(screen, "_listAlliesMat", mat2));
            // Two matching materials give a 100% rate, so the evolution runs with no warning.
            Assert.Equal("100%", Get<TMP_Text>(screen, "lblSuccessRate").text);
            screen.EvolutionHeroAction();

            Assert.Equal(2, target.evolutionLevel);
            Assert.Equal((1000 - price.goldEvolution, 100 - price.gemEvolution), (Player.money, Player.diamond));
            Assert.Equal("Evolution Success!!!!", Alert("popupAlert"));
            var allies = Bag;
            // Both materials leave the bag, and only the target is left.
            Assert.Equal(new[] { target }, allies.listSupportCharacter.listCharacters);
            var db = SavedDb();
            var rows = db.Table<AllyHeroesDBModel>().ToList();
            Assert.Equal(new[] { target.index }, rows.Select(r => r.indexHero));
            Assert.Equal(2, rows[0].evolutionLevel);
            Assert.Equal(100 - price.gemEvolution, db.Table<PlayerDataModel>().First().diamond);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EvolveAlly_BelowFullRate_AsksFirst_AndAFailedRollLosesTheMaterial()
        {
            var root = StartHome();
            var target = NewAlly(3);
            // A single matching material gives a 50% rate.
            var mat = NewAlly(3);
            var screen = AllyEvolutionScreen(root);
            Player.money = 1000;
            Player.diamond = 100;
            var price = target.evolutionList[1];

            Click(CellOf(screen, "_listAllies", target));
            Click(CellOf(screen, "_listAlliesMat", mat));
            screen.EvolutionHeroAction();

            // 50 %: the warning asks first and nothing is charged yet.
            Assert.True(Get<GameObject>(screen, "alertPercent").activeSelf);
            Assert.Equal((1000, 100), (Player.money, Player.diamond));

            // Its Yes button, with a roll above one half: the material is lost, the evolution stays at 1.
            int seed = 0;
            // Seeds are tried from 0 until the first Random.value of a seed is above 0.5. The seed
            // is then set again, so the evolution's roll, taken as the first draw after seeding,
            // is that value.
            for (UnityEngine.Random.InitState(seed); UnityEngine.Random.value <= 0.5f; UnityEngine.Random.InitState(++seed)) { }
            UnityEngine.Random.InitState(seed);
            screen.EvolitionHero();

            Assert.Equal("Evolution fail!!!!", Alert("popupAlert"));
            Assert.Equal(1, target.evolutionLevel);
            // The price is charged even though the roll fails.
            Assert.Equal((1000 - price.goldEvolution, 100 - price.gemEvolution), (Player.money, Player.diamond));
            var rows = SavedDb().Table<AllyHeroesDBModel>().ToList();
            // The lost material's row is deleted, and the target keeps its row at evolution 1.
            Assert.Equal(new[] { target.index }, rows.Select(r => r.indexHero));
            Assert.Equal(1, rows[0].evolutionLevel);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EvolveAlly_VideoAddsTenPercentOnlyWhenWatchedHere_AndMaxEvolutionIsRefused()
        {
            var root = StartHome();
            var target = NewAlly(3);
            var mat = NewAlly(3);
            var done = NewAlly(4);
            // Setting evolutionLevel to the number of evolution entries puts this ally at its last
            // stage.
            done.evolutionLevel = done.evolutionList.Count;
            var screen = AllyEvolutionScreen(root);
            var rate = Get<TMP_Text>(screen, "lblSuccessRate");

            // A fully evolved ally cannot be picked.
            Click(CellOf(screen, "_listAllies", done));
            Assert.Equal("Hero reach max eveolution", Alert("popupAlert"));
            // After the refusal no target is chosen, so the rate shows "--|--".
            Assert.Equal("--|--", rate.text);

            Click(CellOf(screen, "_listAllies", target));
            Click(CellOf(screen, "_listAlliesMat", mat));
            Assert.Equal("50%", rate.text);

            // A video watched for another screen while this one is closed adds nothing.
            root.SetActive(false);
            // The reward video is made ready and played while the root is inactive, so the
            // evolution screen is not running when the reward is given.
            AdsStandIn.TestAds.MakeRewardedReady();
            IronSource.Agent.showRewardedVideo();
            Engine.RunSeconds(2);
            root.SetActive(true);
            Engine.Frame();
            // The material is cleared and picked again, so the rate is worked out afresh after the
            // video; it stays at 50%.
            screen.ResetHeroMat1();
            Click(CellOf(screen, "_listAlliesMat", mat));
            Assert.Equal("50%", rate.text);

            // Watched from this screen's button: +10 %.
            AdsStandIn.TestAds.MakeRewardedReady();
            // Started from this screen, the video's reward adds 10 points to the rate, from 50% to
            // 60%.
            screen.ShowVideoAds();
            Engine.RunSeconds(2);
            Assert.Equal("60%", rate.text);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
