/*
 * Grants rewards and sells items by changing the player data held in
 * GameDataManager.GetInstance().playerData. Most changes are written through PlayerManager, and
 * GameNotifiManager flags are raised so screens can refresh. Treasure, black market, quest and
 * direct claims all end in a switch on the bonus type. Equipment and materials follow one pattern:
 * catalog lookup, owned-record lookup, then a new record, a larger material stack or one more
 * equipment copy. Heroes, recipes, loot boxes and currencies each have their own steps. Quest
 * rewards go through a private overload whose amount comes from the caller and which shows no
 * popups.
 */
using Facebook.Unity;
using Firebase.Analytics;
using solrezo.Character;
using solrezo.Items;
using solrezo.model;
using Solrezo.DK.UI;
using solrezo.BaseController;
using UnityEngine;

namespace solrezo.DataManager
{
public class GameItemManager
{
    private static GameItemManager _instance;
	DataService ds; 
    /// <summary>
    /// Created on first use, taking its DataService from PlayerManager at that moment.
    /// </summary>
    public static GameItemManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GameItemManager();
			_instance.ds = PlayerManager.GetInstance().ds;
        }
        return _instance;
    }
	/// <summary>
	/// Does nothing when the catalog has no item with materialId. For an item the player does not
	/// own yet, a record is created with numbMaterial and level 1.
	/// </summary>
	public void ClaimItem(BonusMaterial _bonusMaterial)
	{
		if (GameDataManager.GetInstance().GetItemWithId(_bonusMaterial.materialId) != null)
		{
			ItemsDBModel itemDBModel = GameDataManager.GetInstance().playerData.GetItemModelWithID(_bonusMaterial.materialId);
            solrezo.Items.ItemModel itemModel = GameDataManager.GetInstance().GetItemWithId(_bonusMaterial.materialId);
			if (itemDBModel == null) {
				itemDBModel = GameDataManager.GetInstance ().playerData.AddNewItems (itemModel, _bonusMaterial.numbMaterial, 1);
			} else

				if (itemModel.itemType == ItemType.Material)
				{
					// An owned material stacks: the saved count grows by numbMaterial and is
					// copied to the record's _itemModel, so both show the same total.
					itemDBModel.numb += _bonusMaterial.numbMaterial;
					PlayerManager.GetInstance ().SaveItems (itemDBModel);
					itemDBModel._itemModel.numb = itemDBModel.numb;
				}
				else
				{
					// An owned non-material item gets one more copy through the single-argument
					// AddNewItems, whatever numbMaterial is.
					GameDataManager.GetInstance().playerData.AddNewItems(itemModel);
				}
		}
	}

	/// <summary>
	/// Grants a treasure reward whose quantity is the treasure's numb, not the bonus item's own
	/// count.
	/// </summary>
	public void ClaimTreasureItem(TreasureItemModel _treasureItem)
    {
        BonusItems items = _treasureItem.items;
		PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
		// ID -1 adds numb to raidTicket, saves the player data and grants nothing else.
		if (items.itemID == -1) {
			_playerdata.raidTicket += _treasureItem.numb;
			PlayerManager.GetInstance().SavePlayerData ();
			return; 
		}
        switch (items.bonusItemTypes)
        {

            case BonusItems.BonusItemType.ItemWeapon:
            case BonusItems.BonusItemType.ItemArmor:
            case BonusItems.BonusItemType.ItemArtifact:
            case BonusItems.BonusItemType.Material:
			GameDataManager.GetInstance ().GetItemWithId (items.itemID);
			ItemsDBModel itemDBModel = GameDataManager.GetInstance ().playerData.GetItemModelWithID (items.itemID);

			solrezo.Items.ItemModel itemModel = GameDataManager.GetInstance().GetItemWithId(items.itemID);
				// Same new/stack/copy pattern as ClaimItem with numb as the amount; the item
				// change flag is raised after each of the three branches.
				if (itemDBModel == null) {
					
					itemDBModel =GameDataManager.GetInstance().playerData.AddNewItems (itemModel, _treasureItem.numb, 1);

				}
				else 
					if (itemModel.itemType == ItemType.Material)
					{
						itemDBModel.numb += _treasureItem.numb;
					PlayerManager.GetInstance().SaveItems(itemDBModel);
					itemDBModel._itemModel.numb=itemDBModel.numb;
					}
					else
					{
					GameDataManager.GetInstance().playerData.AddNewItems(itemModel);
					}
				GameNotifiManager.GetInstance().changeItem = true;
                break;
            case BonusItems.BonusItemType.MainHero:
                 UnlockMainHero(items.itemID);
				break;
				case BonusItems.BonusItemType.AllyHero:
				// The ally record starts at level 1 with skill level text "1" and no items. The
				// index from GetNewHeroIndex keys it in listAllyHeroesDB before it is added to the
				// player's allies and saved.
				AllyHeroesDBModel allyHeroesDBModel = new AllyHeroesDBModel ();
				allyHeroesDBModel.charID = items.itemID;
				allyHeroesDBModel.level = 1;
				allyHeroesDBModel.items = "";
				allyHeroesDBModel.skillLevel = "1";
				allyHeroesDBModel.indexHero = GameDataManager.GetInstance ().playerData.listSupportCharacter.GetNewHeroIndex ();
				GameDataManager.GetInstance ().playerData.listAllyHeroesDB [(allyHeroesDBModel.indexHero)] = allyHeroesDBModel;
				GameDataManager.GetInstance().playerData.AddNewAllies(allyHeroesDBModel);
				PlayerManager.GetInstance().SaveAllyHeroes(allyHeroesDBModel);
				GameNotifiManager.GetInstance().changeAllies = true;

				if (QuestPanel.Instance != null)
				{
					QuestPanel.Instance.UpdateNewClaimable(QuestType.Gather);
				}

				break;
            case BonusItems.BonusItemType.Recipe:
				CraftModel craftModel = CraftManager.GetInstance().GetCraftModelByID(items.itemID);
				// An unknown recipe ID is logged and ends the claim with nothing changed.
				if (craftModel == null)
				{
					Debug.LogError("===> null: " + items.itemID);
					return;
				}
				CraftDBModel craftBMmodel = GameDataManager.GetInstance().playerData.GetCraftDBModel(craftModel.craftId);
				
				// Both the catalog craft model and the saved record grow by numb; a new record
				// starts directly at numb, an existing one adds it.
				craftModel.numbCraft += _treasureItem.numb;
				if (craftBMmodel == null)
				{
					craftBMmodel = new CraftDBModel();
					craftBMmodel.craftID = craftModel.craftId;
					craftBMmodel.id = craftModel.craftId;
					craftBMmodel.craftNumb = _treasureItem.numb;
					GameDataManager.GetInstance().playerData.listCraftModel.Add(craftBMmodel);
				}
				else {
					craftBMmodel.craftNumb += _treasureItem.numb;
				}
				GameNotifiManager.GetInstance().changeItemRecipe = true;
				PlayerManager.GetInstance().SaveCraft(craftBMmodel);

				break;
        }


    }

	/// <summary>
	/// ID -1 adds the bonus item's numbItems as raid tickets; any other ID is granted through
	/// ClaimBonusItem with popups on.
	/// </summary>
	public void ClaimBlackMarketItem(BlackMarketItemModel _itemBlackMarket)
	{
		BonusItems items = _itemBlackMarket.items;
		PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
		if (items.itemID == -1) {
			_playerdata.raidTicket += _itemBlackMarket.items.numbItems;
			PlayerManager.GetInstance().SavePlayerData ();
			return;
		} 
		ClaimBonusItem (items);
	}

    /// <summary>
    /// Grants one bonus item using its own numbItems and levelBonus; show controls only the reward
    /// popups and the item detail. Types the switch does not match are ignored.
    /// </summary>
    public void ClaimBonusItem(BonusItems _item,bool show = true)
    {
        switch (_item.bonusItemTypes)
        {

			case BonusItems.BonusItemType.ItemWeapon:
            case BonusItems.BonusItemType.ItemArmor:
            case BonusItems.BonusItemType.ItemArtifact:
            case BonusItems.BonusItemType.Material:
			solrezo.Items.ItemModel itemModeldd = GameDataManager.GetInstance().GetItemWithId(_item.itemID);
			ItemsDBModel itemDBModel = GameDataManager.GetInstance().playerData.GetItemModelWithID(_item.itemID);
				solrezo.Items.ItemModel itemModel = GameDataManager.GetInstance().GetItemWithId(_item.itemID);
				// A levelBonus above 1 becomes the starting level; 1, 0 or lower start at level 1.
				// Example: levelBonus 3 passes 3 to AddNewItems, levelBonus 0 passes 1.
				if (itemDBModel == null) {
					if (_item.levelBonus > 1)
                    {
						itemDBModel = GameDataManager.GetInstance ().playerData.AddNewItems (itemModel, _item.numbItems, _item.levelBonus);
                    }
                    else
                    {
						itemDBModel = GameDataManager.GetInstance ().playerData.AddNewItems (itemModel, _item.numbItems, 1);
                    }
				} else {
					if (itemModel.itemType == ItemType.Material)
					{
						itemDBModel.numb += _item.numbItems;
						PlayerManager.GetInstance().SaveItems(itemDBModel);
						itemDBModel._itemModel.numb = itemDBModel.numb;
					}
					else
					{
						// An owned equipment item gains a copy, at levelBonus when that is above
						// 1.
						if (_item.levelBonus > 1) {
							GameDataManager.GetInstance ().playerData.AddNewItemsWithLevel(itemModel,_item.levelBonus);
						} else {
							GameDataManager.GetInstance ().playerData.AddNewItems (itemModel);
						}
					}
				}
				// The popup shows the catalog item; it is skipped when no popup controller exists
				// or show is false.
				if (GamePopupController.GetInstance() != null && show)
				{
					GamePopupController.GetInstance().ShowPopupCraftReward(itemModeldd, true);
				}
				break;
            case BonusItems.BonusItemType.MainHero:
                UnlockMainHero(_item.itemID);
				break;
				case BonusItems.BonusItemType.AllyHero:
				AllyHeroesDBModel allyHeroesDBModel = new AllyHeroesDBModel ();
				allyHeroesDBModel.charID = _item.itemID;
				allyHeroesDBModel.level = 1;
				allyHeroesDBModel.items = "";
				allyHeroesDBModel.skillLevel = "1"; 
				allyHeroesDBModel.indexHero = GameDataManager.GetInstance ().playerData.listSupportCharacter.GetNewHeroIndex ();
				GameDataManager.GetInstance ().playerData.listAllyHeroesDB [(allyHeroesDBModel.indexHero)] = allyHeroesDBModel;
				GameDataManager.GetInstance().playerData.AddNewAllies(allyHeroesDBModel);
				PlayerManager.GetInstance().SaveAllyHeroes(allyHeroesDBModel);
				GameNotifiManager.GetInstance().changeAllies = true;

				if (ListAlliesUI.Instance != null)
				{
					ListAlliesUI.Instance.ReloadListAllies();
				}

				// The popup shows the catalog ally, not the new save record.
				CharacterModel allyModel = GameDataManager.GetInstance().GetAlliesHeroWithID(_item.itemID);
				if (GamePopupController.GetInstance() != null && show)
				{

					GamePopupController.GetInstance().ShowPopupAlliesReward(allyModel,true);
				}
				break;
            case BonusItems.BonusItemType.Recipe:
				solrezo.Items.CraftModel craftModel = CraftManager.GetInstance().GetCraftModelByID(_item.itemID);
				CraftDBModel craftBMmodel = GameDataManager.GetInstance().playerData.GetCraftDBModel(craftModel.craftId);
				
				// A missing record is created at 0 so the increments below leave it at exactly
				// numbItems; the catalog count and the record count then rise together.
				if (craftBMmodel == null)
				{
					craftBMmodel = new CraftDBModel();
					craftBMmodel.craftID = craftModel.craftId;
					craftBMmodel.id = craftModel.craftId;
					craftBMmodel.craftNumb = 0;
					GameDataManager.GetInstance().playerData.listCraftModel.Add(craftBMmodel);
				}
				 
				craftModel.numbCraft += _item.numbItems;
				craftBMmodel.craftNumb += _item.numbItems;
				 
				PlayerManager.GetInstance().SaveCraft(craftBMmodel);
				GameNotifiManager.GetInstance().changeItemRecipe = true;
				if (show)
				{

					MainController.GetInstance().ShowPopupItemDetail(_item);
				}

				break;
            case BonusItems.BonusItemType.LootBox:
                // Opens numbItems boxes of the catalog treasure with that ID through
                // MainController.
                TreaSureModel treaSureModel = LootBoxManager.GetInstance().GetTreaSureModelWithID(_item.itemID);
                MainController.GetInstance().OpenLootBox(treaSureModel, _item.numbItems);

                break;
            // Coins and Gem are both added as in-game currency and saved, then the player panel
            // refreshes if it is open.
            case BonusItems.BonusItemType.Coins:
                GameDataManager.GetInstance().playerData._playerdata.IncreaseMoney(_item.numbItems, CurrencyDestination.Ingame);
				PlayerManager.GetInstance().SavePlayerData();
                if (PlayerController.Instance != null)
                    PlayerController.Instance.UpdatePlayerData();
                break;
            case BonusItems.BonusItemType.Gem:
                GameDataManager.GetInstance().playerData._playerdata.IncreaseDiamond(_item.numbItems,CurrencyDestination.Ingame);
				PlayerManager.GetInstance().SavePlayerData();
                if (PlayerController.Instance != null)
                    PlayerController.Instance.UpdatePlayerData();
                break;

        }


    }



    /// <summary>
    /// Same grants as the public overload, except amount replaces numbItems, no popup or item
    /// detail is shown, and an ally claim reloads the ally list without setting the changeAllies
    /// flag.
    /// </summary>
    private void ClaimBonusItem(BonusItems item, int amount)
    {
        switch (item.bonusItemTypes)
        {

            case BonusItems.BonusItemType.ItemWeapon:
            case BonusItems.BonusItemType.ItemArmor:
            case BonusItems.BonusItemType.ItemArtifact:
            case BonusItems.BonusItemType.Material:

			ItemsDBModel itemDBModel = GameDataManager.GetInstance().playerData.GetItemModelWithID(item.itemID);
				solrezo.Items.ItemModel itemModel = GameDataManager.GetInstance().GetItemWithId(item.itemID);
				if (itemDBModel == null) {
					if (item.levelBonus > 1)
					{
						GameDataManager.GetInstance().playerData.AddNewItems (itemModel, amount, item.levelBonus);
					} else {
					GameDataManager.GetInstance ().playerData.AddNewItems (itemModel, amount, 1);
				}
				} else {
					if (itemModel.itemType == ItemType.Material)
					{
						itemDBModel.numb += amount;
						PlayerManager.GetInstance().SaveItems(itemDBModel);
						itemDBModel._itemModel.numb = itemDBModel.numb;
					}
					else
					{
						if (item.levelBonus > 1) {
							GameDataManager.GetInstance ().playerData.AddNewItemsWithLevel(itemModel,item.levelBonus);
						} else {
							GameDataManager.GetInstance ().playerData.AddNewItems (itemModel);
						}
					}
				}

				break;
            case BonusItems.BonusItemType.MainHero:
                UnlockMainHero(item.itemID);
				break;
				case BonusItems.BonusItemType.AllyHero:
				AllyHeroesDBModel allyHeroesDBModel = new AllyHeroesDBModel ();
				allyHeroesDBModel.charID = item.itemID;
				allyHeroesDBModel.level = 1;
				allyHeroesDBModel.items = "";
				allyHeroesDBModel.skillLevel = "1"; 
				allyHeroesDBModel.indexHero = GameDataManager.GetInstance ().playerData.listSupportCharacter.GetNewHeroIndex ();
				GameDataManager.GetInstance ().playerData.listAllyHeroesDB [(allyHeroesDBModel.indexHero)] = allyHeroesDBModel;

				GameDataManager.GetInstance().playerData.AddNewAllies(allyHeroesDBModel);
				PlayerManager.GetInstance().SaveAllyHeroes(allyHeroesDBModel);

				if (ListAlliesUI.Instance != null)
				{
					ListAlliesUI.Instance.ReloadListAllies();
				}
				break;
            case BonusItems.BonusItemType.Recipe:
				solrezo.Items.CraftModel craftModel = CraftManager.GetInstance().GetCraftModelByID(item.itemID);
				CraftDBModel craftBMmodel = GameDataManager.GetInstance().playerData.GetCraftDBModel(craftModel.craftId);
				
				if (craftBMmodel == null)
				{
					craftBMmodel = new CraftDBModel();
					craftBMmodel.craftID = craftModel.craftId;
					craftBMmodel.id = craftModel.craftId;
					craftBMmodel.craftNumb = 0;
					GameDataManager.GetInstance().playerData.listCraftModel.Add(craftBMmodel);
				}
				
				craftModel.numbCraft += amount;
				craftBMmodel.craftNumb += amount;
				
				PlayerManager.GetInstance().SaveCraft(craftBMmodel);
				GameNotifiManager.GetInstance().changeItemRecipe = true;
				break;
            case BonusItems.BonusItemType.LootBox:
                TreaSureModel treaSureModel = LootBoxManager.GetInstance().GetTreaSureModelWithID(item.itemID);
                MainController.GetInstance().OpenLootBox(treaSureModel, amount);
                break;
            case BonusItems.BonusItemType.Coins:

                GameDataManager.GetInstance().playerData._playerdata.IncreaseMoney(amount, CurrencyDestination.Ingame);
				PlayerManager.GetInstance().SavePlayerData();
                if (PlayerController.Instance != null)
                    PlayerController.Instance.UpdatePlayerData();

                break;
            case BonusItems.BonusItemType.Gem:
                GameDataManager.GetInstance().playerData._playerdata.IncreaseDiamond(amount, CurrencyDestination.Ingame);
				PlayerManager.GetInstance().SavePlayerData();
                if (PlayerController.Instance != null)
                    PlayerController.Instance.UpdatePlayerData();

                break;

        }


    }

    /// <summary>
    /// Grants every reward at its own numb, then records quest.Id under parentQuestId in the daily
    /// or the regular claimed list. An empty reward list still records the claim. The callback runs
    /// after recording and before the sound.
    /// </summary>
    public void ClaimQuestReward(bool isDaily, QuestTypeModel quest, int parentQuestId, System.Action action = null)
    {
        for (int i = 0; i < quest.RewardItems.Count; i++)
        {
            ClaimBonusItem(quest.RewardItems[i].items, quest.RewardItems[i].numb);
        }
        if (isDaily)
        {
            PlayerManager.GetInstance().AddDailyQuestClaimList(parentQuestId, quest.Id);
        }
        else
        {
            PlayerManager.GetInstance().AddQuestClaimList(parentQuestId, quest.Id);
        }

        if (action != null)
        {
            action();
        }

        SoundManager.GetInstance().PlaySound(SoundManager.CollectReward, 1f);
    }

    /// <summary>
    /// Does nothing if a saved record for this hero already exists.
    /// </summary>
    public void UnlockMainHero(int mainHeroID)
    {
        MainHeroesDBModel ds = PlayerManager.GetInstance().GetMainHeroWithID(mainHeroID);
		CharacterModel heroModel = GameDataManager.GetInstance().GetMainHeroWithId(mainHeroID);
        if (ds != null)
        {
			
			return;
        }

		// New save record: level, evolution and all three skill levels start at 1, each item slot
		// holds 0, and skills are then set from the catalog hero.
		ds = new MainHeroesDBModel();
		ds.charID = mainHeroID;
		ds.level = 1;
		ds.evolutionLevel = 1;
		ds.skill1Level = 1;
		ds.skill2Level = 1;
		ds.skill3Level = 1;
		ds.itemArmor = 0;
		ds.itemWeapon = 0;
		ds.itemArtifact = 0;
		ds.SetListSkill(heroModel);
		// The player's hero is a separate CharacterModel filled from the catalog hero; its level
		// and evolution come from the catalog, not from the record's starting 1.
		CharacterModel _newMainHeroModel = new CharacterModel();
		_newMainHeroModel.CopyDataFromOtherChar(heroModel);
        _newMainHeroModel.level = heroModel.level;
        _newMainHeroModel.evolutionLevel = heroModel.evolutionLevel;
		ds.GetListSkill(_newMainHeroModel);
		// The hero is registered in three places before saving: listMainHeroesDB keyed by charID,
		// PlayerManager.listMainHeroes, and the player's main character list.
		GameDataManager.GetInstance().playerData.listMainHeroesDB[ds.charID] = ds;
		PlayerManager.GetInstance().listMainHeroes.Add(ds);
        GameDataManager.GetInstance().playerData.listMainCharacter.AddNewCharacterModel(_newMainHeroModel);
		PlayerManager.GetInstance().SaveMainHeroes(ds);
		GameNotifiManager.GetInstance().changeHero = true;

		if (QuestPanel.Instance != null)
		{
			QuestPanel.Instance.UpdateNewClaimable(QuestType.Gather);
		}
    }



    /// <summary>
    /// Looks up the owned record by the item's counterID. A null record ends the call; a record at
    /// 0 also ends it after setting the shown count to 0. Otherwise the record and the shown model
    /// both drop by amount, so 5 minus 2 leaves 3 in each. The record is then saved and the item
    /// list reloads.
    /// </summary>
    public void SellItem(solrezo.Items.ItemModel _itemSell, int amount)
    {

		ItemsDBModel itemDBModel = GameDataManager.GetInstance().playerData.listAllItemsDB [_itemSell.counterID];

			if (itemDBModel == null) {

				return;
			} 
		if (itemDBModel.numb == 0) {
			_itemSell.numb = 0;
			return;
		}
		itemDBModel.numb -= amount;
		_itemSell.numb -= amount;
		PlayerManager.GetInstance ().SaveItems (itemDBModel);
		GameNotifiManager.GetInstance().changeItem = true;
		if (ListItemTabController.instance != null) {
			ListItemTabController.instance.ReloadItemList ();
		}
		
		if (ListItemTabController.instance != null)
		{
			ListItemTabController.instance.ReloadItemList();
		}
    }
}
}
