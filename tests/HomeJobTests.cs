using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using solrezo;
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.model;
using solrezo.UI;
using Solrezo.DK.UI;
using SQLite4Unity3d;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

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

        /// <summary>Loads the data as the splash does, with the persistent objects it leaves behind, and the
        /// home scene's root with its popup layer.</summary>
        private void StartHome()
        {
            TestWorld.Start();
            new GameObject("GameTextAssets").AddComponent<GameTextAssets>();
            new GameObject("GamePrefabs").AddComponent<GamePrefabsManager>();
            sceneRoot = new GameObject("SceneObj"); // the home scene's root
            sceneRoot.SetActive(false);
            var main = new GameObject("MainController");
            main.SetActive(false);
            main.AddComponent<Canvas>();
            main.AddComponent<MainController>();
            Wire(main.GetComponent<MainController>(), 0);
            foreach (string popup in new[] { "popupAlert", "popupNoMoney", "popupNoGem", "popupConfirm" })
            {
                var go = main.transform.Find(popup).gameObject;
                go.SetActive(false);
                Wire(go.AddComponent<PopupController>(), 0);
                Wire(go.AddComponent<AlertController>(), 0);
            }
            Wire(main.transform.Find("popupConfirm").gameObject.AddComponent<PopupConfirmController>(), 0);
            // The home scene's popup layer, with its dimming filter.
            var popups = Under(sceneRoot, "GamePopupController").AddComponent<GamePopupController>();
            Wire(popups, 2);
            popups.transform.Find("blackFilter").gameObject.AddComponent<Image>();
            var lootBoxPopup = popups.transform.Find("popupLootBoxInfo").gameObject;
            lootBoxPopup.SetActive(false);
            lootBoxPopup.AddComponent<PopupController>();
            Wire(lootBoxPopup.AddComponent<PopupLootBoxInfo>(), 2);
            main.SetActive(true);
            sceneRoot.SetActive(true);
            GameDataManager.GetInstance();
            PlayerManager.GetInstance().GetPlayerData();
            CastleManager.GetInstance().GetCastleData();
            // Past the first-run battle, which gives main hero 1.
            GameItemManager.GetInstance().UnlockMainHero(1);
            Engine.Frame();
        }

        /// <summary>Sets an Inspector field to a prefab holding the given component, filled like a screen.</summary>
        private static T Prefab<T>(Component owner, string field, int depth) where T : Component
        {
            var prefab = Engine.NewPrefab(field);
            T part = prefab.AddComponent<T>();
            prefab.AddComponent<Button>();
            Wire(part, depth);
            owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, prefab);
            return part;
        }

        /// <summary>A screen of the home scene, its fields filled as the scene would fill them.</summary>
        private T Screen<T>(int depth) where T : Component
        {
            var go = Under(sceneRoot, typeof(T).Name);
            go.SetActive(false);
            T screen = go.AddComponent<T>();
            Wire(screen, depth);
            return screen;
        }

        /// <summary>Shows a screen built inactive and runs a frame so that its Start has run.</summary>
        private static void Show(Component screen)
        {
            screen.gameObject.SetActive(true);
            Engine.Frame();
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>The castle screen with the drag handle its Start uses.</summary>
        private CastleController CastleScreen()
        {
            var castle = Screen<CastleController>(4);
            castle.transform.Find("heroSelect").gameObject.AddComponent<MoveHeroUI>();
            var heroList = castle.gameObject.GetComponentsInChildren<ListMainHeroTabCastleUI>(true)[0];
            Prefab<HeroCellTabCastleUI>(heroList, "mainHeroCellPrefabs", 1);
            return castle;
        }

        /// <summary>The alert text MainController showed last in the named popup, or null if it is closed.</summary>
        private string Alert(string popup)
        {
            var go = MainController.GetInstance().transform.Find(popup).gameObject;
            return go.activeSelf ? go.transform.Find("lblContent").GetComponent<TextMeshProUGUI>().text : null;
        }

        /// <summary>The saved database, read afresh after the queued writes have run.</summary>
        private static SQLiteConnection SavedDb()
        {
            Engine.Frames(2);
            return new DataService("gamedata2.sqlite")._connection;
        }

        private static PlayerDataModel Player
        {
            get { return GameDataManager.GetInstance().playerData._playerdata; }
        }

        private static GameObject Under(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>
        /// Gives every empty Inspector field (public or [SerializeField]) what a scene gives it: a child
        /// object with the field's component (panels and buttons with labels, buttons with an image),
        /// five cells for a list of the game's cells, blank icon sets, asset objects, empty strings.
        /// The game's own components are made and filled in turn down to the given depth (below it, or
        /// where a view would hold its own kind again, they stay unset as optional links do);
        /// tutorials start hidden; other components get only their assets.
        /// </summary>
        private static void Wire(Component owner, int depth)
        {
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(fields))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(NonSerializedAttribute)) || field.IsInitOnly)
                        continue;
                    Type type = field.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : field.FieldType;
                    object value = field.GetValue(owner);
                    if (type == typeof(string))
                    {
                        if (value == null) field.SetValue(owner, "");
                    }
                    else if (type == typeof(Sprite[]))
                    {
                        // Icon sets (coin / gem, rarity frames, ...) as blank art.
                        if (value == null || ((Sprite[])value).Length == 0)
                            field.SetValue(owner, Enumerable.Range(0, 10).Select(i => Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero)).ToArray());
                    }
                    else if (type.IsArray && depth > 0 && (value == null || ((Array)value).Length == 0)
                             && (type.GetElementType() == typeof(GameObject) || IsGameType(type.GetElementType())))
                    {
                        // Rows, stars and cells laid out in the scene: five of them.
                        Type element = type.GetElementType();
                        Array rows = Array.CreateInstance(element, 5);
                        for (int i = 0; i < rows.Length; i++)
                        {
                            var row = Under(owner.gameObject, field.Name + i);
                            if (element == typeof(GameObject))
                            {
                                rows.SetValue(row, i);
                                continue;
                            }
                            var cell = row.AddComponent(element);
                            Wire(cell, depth - 1);
                            rows.SetValue(cell, i);
                        }
                        field.SetValue(owner, rows);
                    }
                    else if (type.IsArray)
                    {
                        if (value == null) field.SetValue(owner, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && depth > 0
                             && IsGameType(type.GetGenericArguments()[0]) && (value == null || ((IList)value).Count == 0))
                    {
                        // Cells laid out in the scene: five of them.
                        var cells = (IList)Activator.CreateInstance(type);
                        for (int i = 0; i < 5; i++)
                        {
                            var cell = Under(owner.gameObject, field.Name + i).AddComponent(type.GetGenericArguments()[0]);
                            Wire(cell, depth - 1);
                            cells.Add(cell);
                        }
                        field.SetValue(owner, cells);
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        if (value == null) field.SetValue(owner, Activator.CreateInstance(type));
                    }
                    else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        // Assets (skeleton data, ...) are always set on a scene's components.
                        if (value != null)
                            continue;
                        var asset = Activator.CreateInstance(type, true);
                        if (asset is Solrezo.DK.Setting.SpriteDataByString sprites)
                        {
                            // Icons by hero class and by stat, the keys the code asks for.
                            foreach (string key in Enum.GetNames(typeof(CharacterType)).Concat(new[] { "Damage", "Armor", "Blood", "Crit", "Rate" }))
                                sprites.Sprites.Add(new Solrezo.DK.Setting.SpriteSettingByString { Key = key, Image = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero) });
                        }
                        field.SetValue(owner, asset);
                    }
                    else if (depth < 0)
                    {
                        continue;
                    }
                    else if ((type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
                             && (value == null || (value is UnityEngine.Object o && o == null)))
                    {
                        // A view does not hold its own kind again inside itself: such a link is left open.
                        if (IsGameType(type) && (depth == 0 || InParents(owner.transform, type)))
                            continue;
                        // The hero pictures' weapon needs skeleton art, which the tests have none of.
                        if (type == typeof(Solrezo.DK.Hero.HeroWeaponManager))
                            continue;
                        var child = Under(owner.gameObject, field.Name);
                        // Buttons and plain objects (price tags, panels) carry labels; the game's own cells are buttons.
                        if (type == typeof(Button) || type == typeof(GameObject))
                        {
                            Under(child, "Label").AddComponent<TextMeshProUGUI>();
                            Under(child, "Text").AddComponent<Text>();
                        }
                        if (type == typeof(GameObject))
                        {
                            if (field.Name.StartsWith("btn", StringComparison.OrdinalIgnoreCase))
                                child.AddComponent<Button>();
                            field.SetValue(owner, child);
                            continue;
                        }
                        // A tutorial stays hidden until its step comes.
                        if (type.Name.StartsWith("Tutorial"))
                            child.SetActive(false);
                        if (type == typeof(Button))
                            child.AddComponent<Image>(); // a button draws through its image
                        Component part = type == typeof(Transform) ? child.transform : child.AddComponent(type);
                        field.SetValue(owner, part);
                        if (IsGameType(type))
                        {
                            if (child.GetComponent<Button>() == null)
                                child.AddComponent<Button>();
                            Wire(part, depth - 1);
                        }
                        else
                        {
                            Wire(part, -1);
                        }
                    }
                }
            }
        }

        private static bool IsGameType(Type type)
        {
            string ns = type.Namespace ?? "";
            return typeof(MonoBehaviour).IsAssignableFrom(type) && (ns.Length == 0 || ns.StartsWith("solrezo", StringComparison.OrdinalIgnoreCase));
        }

        private static bool InParents(Transform at, Type type)
        {
            for (; at != null; at = at.parent)
            {
                if (at.gameObject.GetComponent(type) != null)
                    return true;
            }
            return false;
        }

        // ---- J10: upgrade the castle ----

        [Fact]
        public void UpgradeCastle_TakesPriceAndRaisesLevelInDatabase()
        {
            StartHome();
            var castle = CastleScreen();
            Show(castle);
            Player.stageID = 5; // past the free first upgrade
            Player.money = 10000;
            Player.diamond = 500;
            var next = CastleManager.GetInstance().curCastleModel.listLevelUp[1];

            castle.UpgradeCastle();

            Assert.Equal(10000 - next.coinUpgrade, Player.money);
            Assert.Equal(500 - next.gemUpgrade, Player.diamond);
            var db = SavedDb();
            Assert.Equal(2, db.Table<CastleDBModel>().First().level);
            Assert.Equal(10000 - next.coinUpgrade, db.Table<PlayerDataModel>().First().money);
            Assert.Equal(next.slot, CastleManager.GetInstance().curCastleModel.slot);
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

            castle.UpgradeCastle();

            Assert.Equal("Not enough coin to upgrade", Alert("popupNoMoney"));
            Assert.Equal(10, Player.money);
            Assert.Equal(500, Player.diamond);
            Assert.Equal(1, SavedDb().Table<CastleDBModel>().First().level);

            // At the last row the handler does nothing, whatever the purse.
            int last = CastleManager.GetInstance().curCastleModel.listLevelUp.Count;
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
            Player.stageID = 2;
            Player.money = 0;
            Player.diamond = 0;

            castle.UpgradeCastle(); // level 2 costs 10 gems and 500 coins otherwise

            Assert.Equal(2, SavedDb().Table<CastleDBModel>().First().level);
            Assert.Equal(0, Player.money);
            Assert.Null(Alert("popupNoMoney"));
            Assert.Null(Alert("popupNoGem"));
            // Only the first step is free.
            castle.UpgradeCastle();
            Assert.Equal("Not enough gem to upgrade", Alert("popupNoGem"));
            Assert.Equal(2, SavedDb().Table<CastleDBModel>().First().level);
        }

        // ---- J13: level up a main hero ----

        /// <summary>The Heroes tab's hero view, showing the main hero as ListHeroesController does.</summary>
        private UpgradeHeroController HeroUpgradeScreen(out CharacterModel hero)
        {
            var heroView = Screen<HeroUIController>(3);
            Show(heroView);
            hero = GameDataManager.GetInstance().GetMainHero();
            heroView.SetHeroData(hero);
            Assert.Empty(Engine.Exceptions);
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
            Assert.Equal(2, db.Table<MainHeroesDBModel>().First(h => h.charID == hero.charID).level);
            Assert.Equal(1000 - price, db.Table<PlayerDataModel>().First().money);
        }

        [Fact]
        public void UpgradeHero_RefusesWithoutCoinsAndAtMaxLevel()
        {
            StartHome();
            var upgrade = HeroUpgradeScreen(out CharacterModel hero);
            Player.money = 50;

            upgrade.UpgradeHero();

            Assert.Equal("Not enough coin to upgrade", Alert("popupNoMoney"));
            Assert.Equal(1, hero.level);
            Assert.Equal(50, Player.money);

            hero.level = hero.evolutionList[0].maxLevel;
            Player.money = 100000;
            upgrade.UpgradeHero();
            Assert.Equal(hero.evolutionList[0].maxLevel, hero.level);
            Assert.Equal(100000, Player.money);
            Assert.Equal(1, SavedDb().Table<MainHeroesDBModel>().First(h => h.charID == hero.charID).level);
        }
        // ---- J19: craft an item ----

        /// <summary>The Craft tab's detail panel with its six material slots and the recipe slot.</summary>
        private DetailCraftUI CraftScreen()
        {
            var detail = Screen<DetailCraftUI>(4);
            var materials = detail.gameObject.GetComponentsInChildren<ListMaterialCraftUI>(true)[0];
            foreach (string slot in new[] { "material1", "material2", "material3", "material4", "material5", "material6", "recipeUI" })
                Wire(materials.transform.Find(slot).gameObject.AddComponent<MaterialRecipeItemUI>(), 0);
            Wire(detail.transform.Find("itemCraftObj").gameObject.AddComponent<PopupController>(), 0);
            Wire(detail.transform.Find("imgItem").gameObject.AddComponent<solrezo.UI.GameItemTypeUI>(), 0); // the icon's rarity frame
            Show(detail);
            return detail;
        }

        private static BonusItems Bonus(BonusItems.BonusItemType type, int id, int count)
        {
            return new BonusItems { bonusItemTypes = type, itemID = id, numbItems = count };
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

            Assert.Equal(900, Player.money);
            var bag = GameDataManager.GetInstance().playerData;
            Assert.Empty(bag.GetItemCraftWithID(601));
            Assert.NotNull(bag.GetItemModelWithID(1));
            Assert.Equal(0, bag.GetCraftDBModel(1).craftNumb);
            var db = SavedDb();
            Assert.Equal(0, db.Table<ItemsDBModel>().First(i => i.id == 601).numb);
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
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.Material, 601, 2), false);
            var detail = CraftScreen();
            Player.money = 1000;
            detail.SetRecipeData(CraftManager.GetInstance().GetCraftModelByID(1));

            detail.CraftItemAction();

            Assert.Equal("Need 1 Wood to craft item", Alert("popupAlert"));
            Assert.Equal(1000, Player.money);
            Assert.Equal(2, GameDataManager.GetInstance().playerData.GetItemCraftWithID(601)[0].numb);
            Assert.Null(GameDataManager.GetInstance().playerData.GetItemModelWithID(1));

            // Iron Sword (recipe 2): no recipe copy owned.
            detail.SetRecipeData(CraftManager.GetInstance().GetCraftModelByID(2));
            detail.CraftItemAction();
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
            Player.diamond = 9;
            detail.SetRecipeData(CraftManager.GetInstance().GetCraftModelByID(1));

            materials.FillAllMaterial(); // 2 Wood missing, 5 gems each (common material)

            Assert.Equal("Not enough gem to buy", Alert("popupNoGem"));
            Assert.Equal(1, GameDataManager.GetInstance().playerData.GetItemCraftWithID(601)[0].numb);
            Player.diamond = 100;
            materials.FillAllMaterial();
            Assert.Equal(90, Player.diamond);
            Assert.Equal(3, GameDataManager.GetInstance().playerData.GetItemCraftWithID(601)[0].numb);
            // Bought once: a second press charges nothing.
            materials.FillAllMaterial();
            Assert.Equal(90, Player.diamond);

            detail.CraftItemAction();
            Assert.Equal(900, Player.money);
            Assert.NotNull(GameDataManager.GetInstance().playerData.GetItemModelWithID(1));
            Assert.Equal(0, SavedDb().Table<ItemsDBModel>().First(i => i.id == 601).numb);
        }

        // ---- J18: sell an item ----

        [Fact]
        public void SellItem_PaysThePriceAndTakesTheItem()
        {
            StartHome();
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.ItemWeapon, 1, 1), false);
            var main = MainController.GetInstance();
            Prefab<PopupSellItem>(main, "popupSellItemPrefabs", 0).gameObject.AddComponent<PopupController>();
            var detail = Screen<ItemDetailUIController>(2);
            Show(detail);
            ItemsDBModel owned = GameDataManager.GetInstance().playerData.GetItemModelWithID(1);
            detail.SetItemDetail(owned._itemModel);
            Player.money = 1000;

            detail.SellItemAction();
            var popup = main.gameObject.GetComponentsInChildren<PopupSellItem>(true)[0];
            Assert.True(popup.gameObject.activeSelf);
            popup.SellItem();

            // A tenth of the black-market price: the Short Bow sells there for 200 coins.
            Assert.Equal(1020, Player.money);
            Assert.Equal(0, owned.numb);
            Assert.False(popup.gameObject.activeSelf);
            var db = SavedDb();
            Assert.Equal(0, db.Table<ItemsDBModel>().First(i => i.id == 1).numb);
            Assert.Equal(1020, db.Table<PlayerDataModel>().First().money);
        }

        [Fact]
        public void SellItem_RefusesAnEquippedItem()
        {
            StartHome();
            GameItemManager.GetInstance().ClaimBonusItem(Bonus(BonusItems.BonusItemType.ItemWeapon, 1, 1), false);
            var main = MainController.GetInstance();
            Prefab<PopupSellItem>(main, "popupSellItemPrefabs", 0).gameObject.AddComponent<PopupController>();
            var detail = Screen<ItemDetailUIController>(2);
            Show(detail);
            ItemsDBModel owned = GameDataManager.GetInstance().playerData.GetItemModelWithID(1);
            owned.equip = 1;
            owned._itemModel.equip = 1;
            detail.SetItemDetail(owned._itemModel);

            detail.SellItemAction();

            Assert.Empty(main.gameObject.GetComponentsInChildren<PopupSellItem>(true));
            Assert.Equal(1, owned.numb);
        }
        // ---- J22: buy from the black market ----

        private static BlackMarketItemModel Offer(ItemBlackMarketUI cell)
        {
            return (BlackMarketItemModel)typeof(ItemBlackMarketUI).GetField("curItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cell);
        }

        [Fact]
        public void BlackMarketBuy_TakesThePriceAfterConfirmAndGivesTheReward()
        {
            StartHome();
            var market = Screen<BlackMarket>(2);
            Show(market);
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
            MainController.GetInstance().popupConfirm.GetComponent<PopupConfirmController>().YesAction();

            if (offer.coinsOnly)
                Assert.Equal(5000 - (offer.coins - offer.coinSale), Player.money);
            else
                Assert.Equal(500 - (offer.gem - offer.gemSale), Player.diamond);
            var owned = GameDataManager.GetInstance().playerData.GetItemModelWithID(rewardId);
            Assert.Equal(offer.items.numbItems, owned.numb);
            Assert.False(MainController.GetInstance().popupConfirm.activeSelf);
            var db = SavedDb();
            Assert.Equal(offer.items.numbItems, db.Table<ItemsDBModel>().First(i => i.id == rewardId).numb);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BlackMarketBuy_RefusesWithoutGems()
        {
            StartHome();
            var market = Screen<BlackMarket>(2);
            Show(market);
            Player.money = 0;
            Player.diamond = 0;
            var cell = market.gameObject.GetComponentsInChildren<ItemBlackMarketUI>(false).First(c => Offer(c) != null && !Offer(c).coinsOnly && Offer(c).gem > 0);

            cell.BuyItem();

            Assert.Equal("Not enough gem to buy", Alert("popupNoGem"));
            Assert.False(MainController.GetInstance().popupConfirm.activeSelf);
        }
        // ---- J23: open a loot box ----

        [Fact]
        public void OpenLootBox_TakesThePriceAndGivesOneReward()
        {
            StartHome();
            Player.money = 1000;
            Player.diamond = 100;
            var gold = LootBoxManager.GetInstance().GetTreaSureModelWithID(3); // 30 gems for one
            GamePopupController.GetInstance().ShowPopupLootBoxInfo(gold);
            var popup = GamePopupController.GetInstance().gameObject.GetComponentsInChildren<PopupLootBoxInfo>(false)[0];

            popup.OpenLootBox(1);

            Assert.Equal(100 - gold.x1Gem, Player.diamond);
            Engine.RunSeconds(5f);
            Assert.Empty(Engine.Exceptions);
            var slot = popup.gameObject.GetComponentsInChildren<ItemBonusUI>(false)
                .Single(u => u.transform.parent == popup.transform && u.name.StartsWith("listItemRevice"));
            var reward = (TreasureItemModel)typeof(ItemBonusUI).GetField("_itemBonus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(slot);
            var bag = GameDataManager.GetInstance().playerData;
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

            popup.OpenLootBox(10);

            Assert.Equal("Not enough gem to buy", Alert("popupNoGem"));
            Assert.Equal(100, Player.diamond);
            Engine.RunSeconds(5f);
            Assert.DoesNotContain(popup.gameObject.GetComponentsInChildren<ItemBonusUI>(false), u => u.name.StartsWith("listItemRevice"));
        }
        // ---- J25: claim the daily login gift ----

        /// <summary>The daily gift popup prefab of the home popup layer: a calendar of 30 day slots.</summary>
        private static void DailyGiftPrefab()
        {
            var gift = Prefab<DailyGiftController>(GamePopupController.GetInstance(), "popupDailyGiftPrefabs", 0);
            gift.gameObject.AddComponent<PopupController>();
            var calendar = gift.transform.Find("listItemUIObj").gameObject;
            for (int day = 1; day <= 30; day++)
                Wire(Under(calendar, "Day" + day).AddComponent<DailyBonusItemUI>(), 0);
            calendar.transform.Find("Label").SetAsLastSibling(); // the days come first
            calendar.transform.Find("Text").SetAsLastSibling();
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
            Engine.Frame();
            var gift = GamePopupController.GetInstance().gameObject.GetComponentsInChildren<DailyGiftController>(false)[0];

            gift.ClaimAction(); // day 1: 500 coins

            Assert.Equal(1500, Player.money);
            Assert.Equal(2, Player.loginDay);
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
        }
        // ---- J28: claim a quest reward ----

        /// <summary>The quest panel with its story and daily lists (each a scroll view: view / viewport / content).</summary>
        private QuestPanel QuestScreen()
        {
            var panel = Screen<QuestPanel>(0);
            panel.gameObject.AddComponent<Canvas>();
            panel.gameObject.AddComponent<GraphicRaycaster>();
            foreach (string list in new[] { "_progressionQuestContent", "_dailyQuestContent" })
            {
                var content = Under(Under(Under(panel.gameObject, list + "View"), "Viewport"), "Content");
                typeof(QuestPanel).GetField(list, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, content.transform);
            }
            Prefab<QuestCell>(panel, "_questCellPrefab", 1);
            Prefab<RewardCell>(panel, "RewardCellPrefab", 0);
            Show(panel);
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

            claim.onClick.Invoke();

            Assert.Equal(1100, Player.money);
            Assert.True(PlayerManager.GetInstance().CheckQuestClaimState(false, 2, 1));
            Assert.Empty(Engine.Exceptions);
            var saved = SavedDb().Table<PlayerDataModel>().First();
            Assert.Equal(1100, saved.money);
            Assert.Contains("2.1", saved.Quest);

            // The cell has moved on to the next step (stage 3, not reached): the button now navigates.
            Assert.False(cell.CheckClaimable());
            Assert.Equal("Go", cell.transform.Find("_txtClaimButton").GetComponent<TextMeshProUGUI>().text);
        }
        // ---- J16: equip an item ----

        /// <summary>The Heroes tab: the hero view, the item list and the small hero icons (toggles).</summary>
        private ListHeroesController HeroesTab()
        {
            var tab = Screen<ListHeroesController>(3);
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
            var bag = GameDataManager.GetInstance().playerData;
            ItemsDBModel owned = bag.GetItemModelWithID(1);
            detail.SetItemDetail(owned._itemModel);

            detail.EquipAction();

            Assert.Empty(Engine.Exceptions);
            Assert.Equal(1, owned.equip);
            Assert.Equal(owned.counterID, bag.listMainHeroesDB[1].itemWeapon);
            Assert.Same(owned._itemModel, tab._heroUISelect.GetCurWeapon().GetItemEquip());
            var db = SavedDb();
            Assert.Equal(1, db.Table<ItemsDBModel>().First(i => i.id == 1).equip);
            Assert.Equal(owned.counterID, db.Table<MainHeroesDBModel>().First(h => h.charID == 1).itemWeapon);

            // Pressed again, the same button takes the item off.
            detail.EquipAction();
            Assert.Equal(0, owned.equip);
            Assert.Equal(0, SavedDb().Table<ItemsDBModel>().First(i => i.id == 1).equip);
        }
        // ---- J5: pick a level on the map and play it ----

        [Fact]
        public void PlayLevel_TakesStaminaAndLoadsTheBattle_RefusesWithoutStamina()
        {
            StartHome();
            var popups = GamePopupController.GetInstance();
            var raidPopup = Prefab<RaidLevelController>(popups, "popupRaidLevelPrefabs", 1);
            raidPopup.gameObject.AddComponent<PopupController>();
            Prefab<CoverSceneController>(MainController.GetInstance(), "coverScenePopupPRefabs", 0);
            // Stage 1 of zone 1 as its level file gives it (the wave files are not shipped): 5 stamina, 3 plays a day.
            var level = new LevelModel { id = 1, zoneId = 1, stamina = 5, dailyPlay = 3 };
            var save = GameDataManager.GetInstance()._listLevelSave.GetLevel(1, 1);
            Player.stamina = 4;
            popups.ShowPopupRaidLevel(level, save);
            var play = popups.gameObject.GetComponentsInChildren<RaidLevelController>(false)[0].transform.Find("_btnPlay").GetComponent<Button>();
            Engine.Frame(); // the popup's Start binds its Play button

            play.onClick.Invoke();

            Assert.Equal("Not enough stamina to play", Alert("popupNoMoney"));
            Assert.Equal(4, Player.stamina);
            Player.stamina = 20;
            play.onClick.Invoke();
            Assert.Equal(15, Player.stamina);
            Assert.Same(save, GameDataManager.GetInstance().curLevelSelect);
            Assert.True(Engine.RunUntil(() => Engine.LoadedSceneName == "GamePlayScene", 300));
            Assert.Equal(15, SavedDb().Table<PlayerDataModel>().First().stamina);
        }
    }
}
