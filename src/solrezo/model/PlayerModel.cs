/*
 * Holds the player's runtime state: the saved profile, the saved hero, ally and item records, and
 * the character and item lists built from those records. Each list entry is made by pairing a
 * saved record with a template fetched from GameDataManager. GetPlayerData runs first: it loads
 * the profile, seeds a new profile when Tutorial is 0, and then calls GetPlayerSaveData, which
 * rebuilds every hero and item list from the PlayerManager store. The Add methods create a record
 * and its runtime item together, save the record through PlayerManager and append the item to the
 * lists, so GetPlayerSaveData must have built those lists first. Lookups search these in-memory
 * collections and return null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using solrezo.Character;
using solrezo.Items;
using solrezo.DataManager;
using System.Linq;

namespace solrezo.model
{
    /// <summary>
    /// Each GetPlayerSaveData call replaces the hero and item lists with new objects, so references
    /// kept from an earlier call stop reflecting later additions.
    /// </summary>
    public class PlayerModel
    {
        /// <summary>
        /// GetPlayerData replaces this with the object returned by PlayerManager and registers that
        /// same object back through SetPlayerData.
        /// </summary>
        public PlayerDataModel _playerdata = new PlayerDataModel();

        /// <summary>
        /// Saved main-hero records keyed by charID, as GetDataStartGame and UpdateMainHero index
        /// it.
        /// </summary>
        public Dictionary<int, MainHeroesDBModel> listMainHeroesDB = new Dictionary<int, MainHeroesDBModel>();
        public Dictionary<int, AllyHeroesDBModel> listAllyHeroesDB = new Dictionary<int, AllyHeroesDBModel>();
        /// <summary>
        /// Saved item records keyed by counterID; GetItemCounterID issues new ids one above the
        /// largest key present.
        /// </summary>
        public Dictionary<int, ItemsDBModel> listAllItemsDB = new Dictionary<int, ItemsDBModel>();

        /// <summary>
        /// Runtime copies of the main heroes, one per saved record whose charID has a template.
        /// </summary>
        public ListCharacter listMainCharacter { get; set; }
        public ListCharacter listSupportCharacter { get; set; }
        /// <summary>
        /// Category lists, filled by item id range on load and by itemType on add.
        /// </summary>
        public ListItemModel listItemWeapontModel { get; set; }
        public ListItemModel listItemArmorModel { get; set; }
        public ListItemModel listItemArtifactModel { get; set; }
        public ListItemModel listItemMaterialModel { get; set; }

        /// <summary>
        /// Per-class lists filled by CheckItemType; an item with CharacterType.All is the same
        /// object in all three. On load, materials are not routed here.
        /// </summary>
        public ListItemModel listItemArcherModel { get; set; }
        public ListItemModel listItemKnightModel { get; set; }
        public ListItemModel listItemMageModel { get; set; }

        /// <summary>
        /// Every item of every category; entries are the same objects held by the category lists
        /// and linked from each record's _itemModel.
        /// </summary>
        public ListItemModel listItemAllModel { get; set; }
       
        /// <summary>
        /// Never null after GetPlayerSaveData, which falls back to an empty list.
        /// </summary>
        public List<CraftDBModel> listCraftModel { get; set; }

        //Quest
        public List<PlayerQuestData> QuestData = new List<PlayerQuestData>();
        public List<string> QuestClaimedData = new List<string>();

        //Main hero data
        public HeroData _mainHeroData = new HeroData();

        /// <summary>
        /// Loads the profile and chooses between first-run setup and a normal load by testing
        /// Tutorial == 0; both paths end in GetPlayerSaveData, so the hero and item lists are built
        /// either way.
        /// </summary>
        public void GetPlayerData(GameConfiguration gameConfig)
        {
            _playerdata = PlayerManager.GetInstance().GetSavePlayerDataModel();
            // Tutorial 0 is treated as a fresh profile: every field set below is overwritten,
            // whatever was stored in it.
            if (_playerdata.Tutorial == 0)
            {
                // Starting currencies, energy and levels come from the configuration; ids, zone
                // and stage get fixed starting values.
                _playerdata.money = gameConfig.initialCoins;
                _playerdata.diamond = gameConfig.initialDiamond;
                _playerdata.stamina = gameConfig.initialEnergy;
                _playerdata.level = gameConfig.initialLevel;
                _playerdata.vipLevel = gameConfig.initialViplevel;
                _playerdata.id = 1;
                _playerdata.mainHero = 1;
                _playerdata.loginDay = 1;
                _playerdata.zoneID = 1;
                _playerdata.stageID = 0;
                _playerdata.Quest = "";
                _playerdata.DailyQuest = "";
                // Local time, month first, 24-hour clock with seconds.
                _playerdata.lastTimePlay = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                // fixBug is set to 1 so the one-time gem grant in GetPlayerSaveData is skipped for
                // a new profile.
                _playerdata.fixBug = 1;
                _playerdata.gift7day = 0;
                // This PlayerPrefs write is flushed by the PlayerPrefs.Save call at the end of
                // this branch.
                PlayerPrefs.SetInt("firstOpenApp", 1);
                //Quests
                PlayerManager.GetInstance().ResetQuestAsNew();
                // Quest and ally data are reset before the profile is handed to PlayerManager and
                // saved.
                PlayerManager.GetInstance().ResetAllyDataAsNew();

                // SavePlayerData passes no data to PlayerManager, so the profile is registered
                // here first.
                PlayerManager.GetInstance().SetPlayerData(_playerdata);
                    
                SavePlayerData();

                //Khoi tao list craft rong
                listCraftModel = new List<CraftDBModel>();

                // Builds the lists from the store, reading listCraftModel back from PlayerManager
                // and falling back to an empty list.
                GetPlayerSaveData();
                PlayerPrefs.Save();
                // Returning here skips the existing-profile path below.
                return;
            }
            // Existing profile: it is reloaded and registered with PlayerManager, as the
            // new-profile path does.
            _playerdata = PlayerManager.GetInstance().GetSavePlayerDataModel();
            PlayerManager.GetInstance().SetPlayerData(_playerdata);

            // A negative gift7day is clamped to 0; the change is not saved here.
            if (_playerdata.gift7day <= 0)
            {
                _playerdata.gift7day = 0;             
            }
            GetPlayerSaveData();
        }

        /// <summary>
        /// Passes no data to PlayerManager; GetPlayerData registers the profile with SetPlayerData
        /// before its first call here.
        /// </summary>
        public void SavePlayerData()
        {
            PlayerManager.GetInstance().SavePlayerData();
        }
        /// <summary>
        /// Returns level × (level / 10 × 5) with integer division, since the loop adds the same
        /// amount level times. Level 25 gives 25/10 = 2, 2 × 5 = 10, and 10 × 25 = 250. Any level
        /// below 10 gives 0, and a level of 0 or less gives 0 without looping.
        /// </summary>
        int GetGemUpgrade(int level)
        {
            int tem = 0;
            for (int i = 0; i < level; i++)
            {
                tem += (level / 10 * 5);
            }
            return tem;
        }

        /// <summary>
        /// Appends an item to the class list or lists for its characterType. All puts the same
        /// object in all three lists, and any other value adds nothing. The class lists must
        /// already exist, which GetPlayerSaveData ensures.
        /// </summary>
        void CheckItemType(ItemModel _newItems)
        {
            switch (_newItems.characterType)
            {
                case CharacterType.Archer:
                    listItemArcherModel.listItemModel.Add(_newItems);
                    break;
                case CharacterType.Knight:
                    listItemKnightModel.listItemModel.Add(_newItems);
                    break;
                case CharacterType.Magic:
                    listItemMageModel.listItemModel.Add(_newItems);
                    break;
                case CharacterType.All:
                    listItemArcherModel.listItemModel.Add(_newItems);
                    listItemKnightModel.listItemModel.Add(_newItems);
                    listItemMageModel.listItemModel.Add(_newItems);
                    break;

            }
        }

        /// <summary>
        /// Rebuilds the runtime hero, ally and item lists from PlayerManager's saved records,
        /// pairing each record with the GameDataManager template of the same id; records with no
        /// matching template are skipped. It also runs the one-time gem grant when fixBug is 0.
        /// Call it after _playerdata is loaded, since it reads mainHero and fixBug.
        /// </summary>
        public void GetPlayerSaveData()
        {

            listCraftModel = PlayerManager.GetInstance().GetListCraft();
            // An empty craft list lets GetCraftDBModel iterate without a null check.
            if(listCraftModel == null)
            {
                listCraftModel = new List<CraftDBModel>();
            }
            listAllyHeroesDB = PlayerManager.GetInstance().GetListAllyHeroes();
            listMainHeroesDB = PlayerManager.GetInstance().GetListMainHeroes();
            listMainCharacter = new ListCharacter();
            foreach (int key in listMainHeroesDB.Keys)
            {
                MainHeroesDBModel heroDB = listMainHeroesDB[key];

                    // Linear scan of the templates for each saved hero, stopping at the first
                    // template with the same charID.
                    for (int i = 0; i < GameDataManager.GetInstance().GetListMainCharacter().listCharacters.Count; i++)
                {
                    CharacterModel health = GameDataManager.GetInstance().GetListMainCharacter().listCharacters[i];

                    #region Fix Bug Change Equip Hero Wrong
                    // Sets equip on the shared template itself, true only for the profile's
                    // mainHero. This runs before the copy below, so the new hero inherits the
                    // flag.
                    health.equip = (health.charID == _playerdata.mainHero ? true : false);
                    #endregion

                        if (health.charID == heroDB.charID)
                    {
                        CharacterModel newHero = new CharacterModel();
                        // A new CharacterModel is filled from the template, then level and
                        // evolution are taken from the saved record.
                        newHero.CopyDataFromOtherChar(health);
                        newHero.level = heroDB.level;
                        newHero.evolutionLevel = heroDB.evolutionLevel;                 
                        // Skill data from the saved record is applied to the new hero.
                        heroDB.GetListSkill(newHero);
                        listMainCharacter.AddNewCharacterModel(newHero);
                        break;
                    }
                }
            }


            // One-time gem grant for profiles with fixBug 0: sums a per-hero amount chosen by
            // evolution level, plus GetGemUpgrade(level).
            if(_playerdata.fixBug == 0)
            {
                int gemBonus = 0;
                for (int i = 0; i < listMainCharacter.listCharacters.Count; i++)
                {
                    CharacterModel health = listMainCharacter.listCharacters[i];
                    // Evolution 3 adds 1350, evolution 2 adds 300, and anything else adds only the
                    // level part. One evolution-2 hero at level 25 gives 300 + 250 = 550, and the
                    // 200 added below makes 750 diamonds.
                    if (health.evolutionLevel == 3)
                    {
                        gemBonus += 1350 + GetGemUpgrade(health.level);
                    }
                    else if (health.evolutionLevel == 2)
                    {
                        gemBonus += 300 + GetGemUpgrade(health.level);
                    }
                    else
                    {
                        gemBonus += GetGemUpgrade(health.level);
                    }
                }
                // Nothing is granted or recorded when the sum is 0, for example when every hero is
                // below level 10 at evolution 1.
                if(gemBonus > 0)
                {
                    gemBonus += 200;
                    _playerdata.IncreaseDiamond(gemBonus, Solrezo.DK.UI.CurrencyDestination.Others);
                    // Records the granted amount in PlayerPrefs and flushes it immediately.
                    PlayerPrefs.SetInt("gemFixBugUpgrade", gemBonus);
                    PlayerPrefs.Save();
                }
                // Setting fixBug and saving makes the grant run once per profile, even when it
                // granted nothing.
                _playerdata.fixBug = 1;
                SavePlayerData();
            }

            // Allies are rebuilt the same way as main heroes, adding the slot index and the
            // isSupport flag.
            listSupportCharacter = new ListCharacter();
            foreach (int key in listAllyHeroesDB.Keys)
            {
                AllyHeroesDBModel alliesDB = listAllyHeroesDB[key];
                for (int i = 0; i < GameDataManager.GetInstance().GetlistSupportCharacter().listCharacters.Count; i++)
                {
                    CharacterModel hero = GameDataManager.GetInstance().GetlistSupportCharacter().listCharacters[i];
                    if (hero.charID == alliesDB.charID)
                    {
                        // An evolution below 1 is raised to 1 on the saved record itself, in
                        // memory only; it is not saved here.
                        if (alliesDB.evolutionLevel < 1)
                        {
                            alliesDB.evolutionLevel = 1;
                        }
                        CharacterModel newHero = new CharacterModel();
                        newHero.CopyDataFromOtherChar(hero);
                        newHero.level = alliesDB.level;
                        newHero.evolutionLevel = alliesDB.evolutionLevel;
                        // index is the ally's slot taken from indexHero; GetAlliesHeroWithID looks
                        // allies up by this value.
                        newHero.index = alliesDB.indexHero;
                        newHero.isSupport = true;
                        listSupportCharacter.AddNewCharacterModel(newHero);
                        break;
                    }
                }
            }

            //GET SAVE ITEMS
            listAllItemsDB = PlayerManager.GetInstance().GetListItemsDB();

            // New list objects are made on every call, so items held from an earlier load are not
            // in these lists.
            listItemWeapontModel = new ListItemModel();
            listItemArmorModel = new ListItemModel();
            listItemArtifactModel = new ListItemModel();
            listItemMaterialModel = new ListItemModel();

            listItemAllModel = new ListItemModel();

            listItemArcherModel = new ListItemModel();
            listItemKnightModel = new ListItemModel();
            listItemMageModel = new ListItemModel();

            foreach (int key in listAllItemsDB.Keys)
            {
                ItemsDBModel items = listAllItemsDB[key];

                // Category is chosen by item id range: below 201 is weapon, 201–400 armor, 401–600
                // artifact and 601–1000 material, so id 450 is an artifact. Records with id 1001
                // or above go into no list.
                if (items.id < 201)
                {
                    //WEAPON
                    for (int i = 0; i < GameDataManager.GetInstance().GetlisItemWeaponModel().listItemModel.Count; i++)
                    {
                        ItemModel itemBasic = GameDataManager.GetInstance().GetlisItemWeaponModel().listItemModel[i];
                        // There is no break here, so every template with this itemID yields an
                        // item.
                        if (itemBasic.itemID == items.id)
                        {
                            ItemModel newItemModel = new ItemModel();
                            // The template is cloned through ObjectCopier, then the saved level,
                            // count, equip state and counterID are laid over the clone.
                            newItemModel = ObjectCopier.Clone(itemBasic);
                            newItemModel.level = items.level;
                            newItemModel.numb = items.numb;
                            newItemModel.equip = items.equip;
                            newItemModel.counterID = items.counterID;
                            listItemWeapontModel.listItemModel.Add(newItemModel);
                            // The record keeps a link to its runtime item, and that same object
                            // goes into the category list, the all-items list and the class lists.
                            items._itemModel = newItemModel;
                            listItemAllModel.listItemModel.Add(newItemModel);
                            CheckItemType(newItemModel);
                        }
                    }
                }
                else if (items.id >= 201 && items.id < 401)
                {
                    //ARMOR
                    for (int i = 0; i < GameDataManager.GetInstance().GetlisItemArmorModel().listItemModel.Count; i++)
                    {
                        ItemModel itemBasic = GameDataManager.GetInstance().GetlisItemArmorModel().listItemModel[i];
                        if (itemBasic.itemID == items.id)
                        {
                            ItemModel newItemModel = new ItemModel();
                            newItemModel = ObjectCopier.Clone(itemBasic);
                            newItemModel.level = items.level;
                            newItemModel.numb = items.numb;
                            newItemModel.equip = items.equip;
                            newItemModel.counterID = items.counterID;
                            listItemArmorModel.listItemModel.Add(newItemModel);
                            items._itemModel = newItemModel;
                            listItemAllModel.listItemModel.Add(newItemModel);
                            CheckItemType(newItemModel);
                        }
                    }
                }
                else if (items.id >= 401 && items.id < 601)
                {
                    //ARTIFACT
                    for (int i = 0; i < GameDataManager.GetInstance().GetlisItemArtifactModel().listItemModel.Count; i++)
                    {
                        ItemModel itemBasic = GameDataManager.GetInstance().GetlisItemArtifactModel().listItemModel[i];
                        if (itemBasic.itemID == items.id)
                        {
                            ItemModel newItemModel = new ItemModel();
                            newItemModel = ObjectCopier.Clone(itemBasic);
                            newItemModel.level = items.level;
                            newItemModel.numb = items.numb;
                            newItemModel.equip = items.equip;
                            newItemModel.counterID = items.counterID;
                            listItemArtifactModel.listItemModel.Add(newItemModel);
                            items._itemModel = newItemModel;
                            listItemAllModel.listItemModel.Add(newItemModel);
                            CheckItemType(newItemModel);
                        }
                    }
                }
                else if (items.id >= 601 && items.id < 1001)
                {
                    //MATERIAL
                    for (int i = 0; i < GameDataManager.GetInstance().GetlisItemMaterialModel().listItemModel.Count; i++)
                    {
                        ItemModel itemBasic = GameDataManager.GetInstance().GetlisItemMaterialModel().listItemModel[i];
                        if (itemBasic.itemID == items.id)
                        {
                            ItemModel newItemModel = new ItemModel();
                            newItemModel = ObjectCopier.Clone(itemBasic);
                            newItemModel.level = items.level;
                            newItemModel.numb = items.numb;
                            newItemModel.equip = items.equip;
                            newItemModel.counterID = items.counterID;
                            listItemMaterialModel.listItemModel.Add(newItemModel);
                            items._itemModel = newItemModel;
                            // Materials go only to the material and all-items lists; CheckItemType
                            // is not called for them on load.
                            listItemAllModel.listItemModel.Add(newItemModel);
                        }
                    }
                }


            }


                
        }

        /// <summary>
        /// Adds a runtime ally for a new record, taking level and evolution from the template
        /// rather than from _allyes, and index from its indexHero. It does not store the record in
        /// listAllyHeroesDB or save it, and listSupportCharacter must already exist. If no template
        /// matches, nothing is added.
        /// </summary>
        public void AddNewAllies(AllyHeroesDBModel _allyes)
        {
            for (int i = 0; i < GameDataManager.GetInstance().GetlistSupportCharacter().listCharacters.Count; i++)
            {
                CharacterModel hero = GameDataManager.GetInstance().GetlistSupportCharacter().listCharacters[i];
                if (hero.charID == _allyes.charID)
                {
                    CharacterModel newHero = new CharacterModel();
                    newHero.CopyDataFromOtherChar(hero);
                    newHero.level = hero.level;
                    newHero.evolutionLevel = hero.evolutionLevel;
                    newHero.index = _allyes.indexHero;
                    newHero.isSupport = true;
                    listSupportCharacter.AddNewCharacterModel(newHero);
                    break;
                }
            }
        }

        /// <summary>
        /// Matches on index, the ally's slot, not on charID; returns the first match or null.
        /// </summary>
        public CharacterModel GetAlliesHeroWithID(int idAllies)
        {
            for (int i = 0; i < listSupportCharacter.listCharacters.Count; i++)
            {
                if (listSupportCharacter.listCharacters[i].index == idAllies)
                {
                    return listSupportCharacter.listCharacters[i];
                }
            }
            return null;
        }

        //NEW START GAME
        public void GetDataStartGame()
        {
            // This local variable shadows the field. The template list is copied into a new
            // ListCharacter assigned to the field, and a saved record is created only for charID
            // 1.
            ListCharacter listMainCharacter = GameDataManager.GetInstance().GetListMainCharacter();
            this.listMainCharacter = new ListCharacter();
            this.listMainCharacter.CopyDataFromOther(listMainCharacter);
            for (int i = 0; i < this.listMainCharacter.listCharacters.Count; i++)
            {
                CharacterModel hero = this.listMainCharacter.listCharacters[i];
                // The hero with charID 1 gets level, evolution and skill levels of 1 and no
                // equipped items. Its record is written to both listMainHeroesDB and
                // PlayerManager.
                if (hero.charID == 1)
                {
                    MainHeroesDBModel mainHero = new MainHeroesDBModel();
                    mainHero.charID = hero.charID;
                    mainHero.level = 1;
                    mainHero.evolutionLevel = 1;

                    mainHero.skill1Level = 1;
                    mainHero.skill2Level = 1;
                    mainHero.skill3Level = 1;

                    mainHero.itemArmor = 0;
                    mainHero.itemWeapon = 0;
                    mainHero.itemArtifact = 0;

                    // Skill data of the template hero is written into the record.
                    mainHero.SetListSkill(hero);

                    listMainHeroesDB[mainHero.charID] = mainHero;
                    PlayerManager.GetInstance().SaveMainHeroes(mainHero);
                }
            }
        }

        #region DATA TEST
        /// <summary>
        /// Gives one of every template item. The template lists are assigned directly, not copied,
        /// so GetListItemTest changes the template items themselves.
        /// </summary>
        void TestAllItem()
        {
            listItemWeapontModel = DataManager.GameDataManager.GetInstance().GetlisItemWeaponModel();
            GetListItemTest(listItemWeapontModel);
            listItemArmorModel = DataManager.GameDataManager.GetInstance().GetlisItemArmorModel();
            GetListItemTest(listItemArmorModel);
            listItemArtifactModel = DataManager.GameDataManager.GetInstance().GetlisItemArtifactModel();
            GetListItemTest(listItemArtifactModel);
            listItemMaterialModel = DataManager.GameDataManager.GetInstance().GetlisItemMaterialModel();
            GetListItemTest(listItemMaterialModel);
        }
        /// <summary>
        /// Holds the last counter id issued by GetItemCounterID; each Add method overwrites it
        /// before use.
        /// </summary>
        int temdCounterItem;
        /// <summary>
        /// Each record is stored in listAllItemsDB before the next GetItemCounterID call, so ids
        /// rise by one per item: with keys up to 5, the first item gets 6 and the next gets 7.
        /// Materials start with 20 units and everything else with 1.
        /// </summary>
        void GetListItemTest(ListItemModel _listItem)
        {
            for (int i = 0; i < _listItem.listItemModel.Count; i++)
            {
                temdCounterItem = GetItemCounterID();
                ItemModel itemModel = _listItem.listItemModel[i];
                ItemsDBModel items = new ItemsDBModel();
                items.counterID = temdCounterItem;
                items.id = itemModel.itemID;
                items.level = 1;
                items.numb = 1;
                if (itemModel.itemType == ItemType.Material)
                {
                    items.numb = 20;
                }
                items.equip = 0;
                itemModel.numb = items.numb;
                itemModel.counterID = temdCounterItem;
                listAllItemsDB[items.counterID] = items;                
                DataManager.PlayerManager.GetInstance().SaveItems(items);
                // The record links to the template object itself, not to a clone.
                items._itemModel = itemModel;
            }
        }

        #endregion

        /// <summary>
        /// Only the level is copied into the saved record and persisted. Throws
        /// KeyNotFoundException when the hero's charID has no record.
        /// </summary>
        public void UpdateMainHero(CharacterModel _hero)
        {
            MainHeroesDBModel mainHero = listMainHeroesDB[_hero.charID];

            mainHero.level = _hero.level;
            PlayerManager.GetInstance().SaveMainHeroes(mainHero);
        }

        /// <summary>
        /// Creates a clone of a template item at level 1, count 1, unequipped, with a new
        /// counterID. The record is stored, saved and linked to the clone, and the clone is added
        /// to the class, all-items and type lists, which GetPlayerSaveData must already have
        /// created.
        /// </summary>
        public void AddNewItems(ItemModel _copyItems)
        {

            temdCounterItem = GetItemCounterID();
            ItemModel newItem = new ItemModel();
            newItem = ObjectCopier.Clone(_copyItems);
            ItemsDBModel items = new ItemsDBModel();
            items.counterID = temdCounterItem;
            items.id = newItem.itemID;
            items.level = 1;
            items.numb = 1;
            items.equip = 0;
            newItem.numb = 1;
            newItem.counterID = temdCounterItem;
            newItem.level = 1;
            listAllItemsDB[items.counterID] = items;
            items._itemModel = newItem;
            PlayerManager.GetInstance().SaveItems(items);
            CheckItemType(newItem);
            listItemAllModel.listItemModel.Add(newItem);
            // Item types other than these four are added to no type list.
            switch (newItem.itemType)
            {

                case ItemType.Weapon:
                    listItemWeapontModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Armor:
                    listItemArmorModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Artifact:
                    listItemArtifactModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Material:
                    listItemMaterialModel.listItemModel.Add(newItem);
                    break;
            }
        }

        /// <summary>
        /// Same steps as AddNewItems, except the level comes from levelItem.
        /// </summary>
        public void AddNewItemsWithLevel(ItemModel _copyItems, int levelItem)
        {

            temdCounterItem = GetItemCounterID();
            ItemModel newItem = new ItemModel();
            newItem = ObjectCopier.Clone(_copyItems);
            ItemsDBModel items = new ItemsDBModel();
            items.counterID = temdCounterItem;
            items.id = newItem.itemID;
            items.level = levelItem;
            items.numb = 1;
            items.equip = 0;
            newItem.numb = 1;
            newItem.counterID = temdCounterItem;
            newItem.level = levelItem;
            listAllItemsDB[items.counterID] = items;
            items._itemModel = newItem;
            PlayerManager.GetInstance().SaveItems(items);
            listItemAllModel.listItemModel.Add(newItem);
            CheckItemType(newItem);
            switch (newItem.itemType)
            {

                case ItemType.Weapon:
                    listItemWeapontModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Armor:
                    listItemArmorModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Artifact:
                    listItemArtifactModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Material:
                    listItemMaterialModel.listItemModel.Add(newItem);
                    break;
            }
        }

        /// <summary>
        /// Returns the largest counterID plus one, or 1 for an empty dictionary. With keys 1, 2 and
        /// 7 it returns 8, so gaps are not reused.
        /// </summary>
        public int GetItemCounterID()
        {
            if (listAllItemsDB.Keys.Count == 0)
            {
                return 1;
            }
            else
            {
                return listAllItemsDB.ToList().OrderByDescending(x => x.Key).ToList().First().Key + 1;
            }
        }

        /// <summary>
        /// Same steps as the other AddNewItems, with a chosen count and level (level defaults to
        /// 1). Returns the saved record, whose _itemModel reaches the new item.
        /// </summary>
        public ItemsDBModel AddNewItems(ItemModel _copyItems, int itemCount, int itemLevel = 1)
        {
            temdCounterItem = GetItemCounterID();
            ItemModel newItem = new ItemModel();
            newItem = ObjectCopier.Clone(_copyItems);
            ItemsDBModel items = new ItemsDBModel();
            items.counterID = temdCounterItem;
            items.id = newItem.itemID;
            items.level = itemLevel;
            items.numb = itemCount;
            items.equip = 0;
            newItem.numb = itemCount;
            newItem.counterID = temdCounterItem;
            newItem.level = itemLevel;
            listAllItemsDB[items.counterID] = items;
            items._itemModel = newItem;
            PlayerManager.GetInstance().SaveItems(items);
            listItemAllModel.listItemModel.Add(newItem);
            CheckItemType(newItem);
            switch (newItem.itemType)
            {

                case ItemType.Weapon:
                    listItemWeapontModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Armor:
                    listItemArmorModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Artifact:
                    listItemArtifactModel.listItemModel.Add(newItem);
                    break;
                case ItemType.Material:
                    listItemMaterialModel.listItemModel.Add(newItem);
                    break;
            }

            return items;
        }

        /// <summary>
        /// Collects unequipped records of this item id with a count above 0, ordered from lowest
        /// level; returns an empty list when none match.
        /// </summary>
        public List<ItemsDBModel> GetItemCraftWithID(int itemID)
        {
            List<ItemsDBModel> listItem = new List<ItemsDBModel>();
            foreach (int key in listAllItemsDB.Keys)
            {
                if (listAllItemsDB[key].id == itemID && listAllItemsDB[key].equip == 0 && listAllItemsDB[key].numb > 0)
                {
                    listItem.Add(listAllItemsDB[key]);
                }
            }
            listItem = listItem.OrderBy(o => o.level).ToList();

            return listItem;
        }


        /// <summary>
        /// Picks one record with this item id. A single match is returned even if it is equipped,
        /// and zero matches give null.
        /// </summary>
        public ItemsDBModel GetItemModelWithID(int itemID)
        {
            List<ItemsDBModel> listItem = new List<ItemsDBModel>();
            foreach (int key in listAllItemsDB.Keys)
            {
                if (listAllItemsDB[key].id == itemID)
                {
                    listItem.Add(listAllItemsDB[key]);
                }
            }
            if (listItem.Count == 1)
            {
                return listItem[0];
            }
            if (listItem.Count > 1)
            {
                // With several matches, the pick starts at the lowest level and moves to a later
                // unequipped record whenever the current pick is equipped or the later record's
                // level is not higher. Levels 1 (equipped), 3 and 5 (both unequipped) give the
                // level-3 record; if all are equipped, the lowest-level one is returned.
                listItem = listItem.OrderBy(o => o.level).ToList();
                ItemsDBModel idItems = listItem[0];
                for (int i = 1; i < listItem.Count; i++)
                {
                    ItemsDBModel itemDB = listItem[i];
                    if (itemDB.equip == 0 && (idItems.equip != 0 || itemDB.level <= idItems.level))
                    {
                        idItems = itemDB;
                    }
                }
                return idItems;
            }
            return null;
        }



        /// <summary>
        /// Linear search by craftID, returning null when none matches; listCraftModel must have
        /// been set by GetPlayerSaveData.
        /// </summary>
        public CraftDBModel GetCraftDBModel(int craftID)
        {
            for (int i = 0; i < listCraftModel.Count; i++)
            {
                if (listCraftModel[i].craftID == craftID)
                {
                    return listCraftModel[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The order matters: the store is reset, GetDataStartGame writes the charID 1 hero record,
        /// and GetPlayerSaveData then rebuilds all lists from the store, including that hero.
        /// </summary>
        public void ResetData()
        {
            PlayerManager.GetInstance().ResetData();          
            GetDataStartGame();         
            GetPlayerSaveData();
        }
    }
}
