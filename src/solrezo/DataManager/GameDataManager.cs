/*
 * Holds the read-only game catalog and the player's save behind one static instance. A build reads
 * the configuration first. GetGameData then fills every catalog list from text assets and fixes
 * flags and enemy stats. Next a PlayerModel is loaded with that configuration, so the
 * configuration must already exist. Last, the craft and loot box managers are created. Lookups by
 * ID scan catalog lists one by one and return the first match or null. ResetData resets the
 * dependent managers and clears the instance, so the next access rebuilds everything from the
 * assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using solrezo.BaseController;
using solrezo.Character;
using FullSerializer;
using UnityEngine;
using Solrezo.DK.UI;
using solrezo.Items;
using solrezo.model;

namespace solrezo.DataManager 
{
	/// <summary>
	/// Static game data loaded once from bundled JSON, plus the player's save. One shared instance
	/// is built either by the coroutine or by GetInstance, whichever finishes first.
	/// </summary>
	public class GameDataManager
	{
		/// <summary>
		/// Shared instance; null before the first build and again after ResetData.
		/// </summary>
		private static GameDataManager instance;
		public LevelSaveModel curLevelSelect;
		public string SplashScene = "Splash";
		public string HomeScene = "HomeScene";
		public string TutorialScene = "TutorialScene";
		public GameConfiguration gameConfig { get; set; }

		public LevelModel levelSelect;
		/// <summary>
		/// Starts as an empty list and is replaced by the level list read in GetGameData.
		/// </summary>
		public ListLevelSave _listLevelSave = new ListLevelSave(); 
		ListCharacter listMainCharacter { get; set; }
		ListCharacter listSupportCharacter { get; set; }

		public ListCharacter GetListMainCharacter()
		{
			return listMainCharacter;
		}

		public ListCharacter GetlistSupportCharacter()
		{
			return listSupportCharacter;
		}

		public PlayerModel playerData;
		ListItemModel lisItemWeaponModel { get; set; }
		ListItemModel lisItemArmorModel { get; set; }
		ListItemModel lisItemArtifactModel { get; set; }
		ListItemModel lisItemMaterialModel { get; set; }

		public ListItemModel GetlisItemWeaponModel()
		{
			return lisItemWeaponModel;
		}
		public ListItemModel GetlisItemArmorModel()
		{
			return lisItemArmorModel;
		}
		public ListItemModel GetlisItemArtifactModel()
		{
			return lisItemArtifactModel;
		}
		public ListItemModel GetlisItemMaterialModel()
		{
			return lisItemMaterialModel;
		}

		ListQuestModel _listCompleteQuestModel { get; set; }
		ListQuestModel _listDailyQuestModel { get; set; }
		public ListQuestModel GetListQuestModel()
		{
			return _listCompleteQuestModel;
		}

		public ListQuestModel GetListDailyQuestModel()
		{
			return _listDailyQuestModel;
		}

		ListEnemy listEnemy { get; set; }

		public ListEnemy GetlistEnemy()
		{
			return listEnemy;
		}
		/// <summary>
		/// Does the same load as GetInstance spread over several frames. There is one end-of-frame
		/// wait after the configuration, then 0.15 s pauses between the catalog load, the player
		/// load and each manager creation. The work goes into a local object, so anyone reading
		/// instance during these waits never gets this half-filled object.
		/// </summary>
		public static IEnumerator GameDataManagerGetDataStart()
		{
			if (instance == null)
			{
				fsSerializer _serializer = new fsSerializer();
				GameDataManager data = new GameDataManager {
					gameConfig = FileUtils.LoadJsonFileWithtextAsset<GameConfiguration>(_serializer,GameTextAssets.GetInstance().GetGameConfig())
				};
				yield return new WaitForEndOfFrame ();

				data.GetGameData();
				yield return new WaitForSeconds(0.15f);
				// GetInstance may have built the instance during the waits; if so, the locally
				// loaded data is dropped and the existing instance is kept.
				if (instance == null)
				{
					instance = data;
					instance.playerData = new PlayerModel();

					instance.playerData.GetPlayerData(instance.gameConfig);
				}
				yield return new WaitForSeconds(0.15f);
				// These manager creations run whether or not the local data was adopted, and
				// always after instance is non-null.
				CraftManager.GetInstance();
				yield return new WaitForSeconds(0.15f);
				LootBoxManager.GetInstance();
				yield return new WaitForSeconds(0.15f);
			}
			// The final yield hands true to the caller; when instance was already set on entry,
			// this is the only step taken.
			yield return true;
		}
		public static GameDataManager GetInstance()
		{
			if (instance == null)
			{
				fsSerializer _serializer = new fsSerializer();
				// instance is assigned before the catalog and player data load, so a GetInstance
				// call made during that loading returns this same object instead of starting
				// another build.
				instance = new GameDataManager {	
					gameConfig = FileUtils.LoadJsonFileWithtextAsset<GameConfiguration>(_serializer,GameTextAssets.GetInstance().GetGameConfig())
				};
				instance.GetGameData();
				instance.playerData = new PlayerModel();
				instance.playerData.GetPlayerData(instance.gameConfig);
				CraftManager.GetInstance();
				LootBoxManager.GetInstance();
			}
			return instance;
		}



		/// <summary>
		/// Reads all catalog lists with one serializer; the loops and log lines below dereference
		/// every loaded list.
		/// </summary>
		void GetGameData()
		{
			fsSerializer _serializer = new fsSerializer();
			GameTextAssets _gameTextAssets = GameTextAssets.GetInstance();
			listMainCharacter = FileUtils.LoadJsonFileWithtextAsset<ListCharacter>(_serializer,_gameTextAssets.GetGameCharacters());
			listSupportCharacter = FileUtils.LoadJsonFileWithtextAsset<ListCharacter>(_serializer,_gameTextAssets.GetGameAllies());
			lisItemWeaponModel = FileUtils.LoadJsonFileWithtextAsset<ListItemModel>(_serializer, _gameTextAssets.GetGameItemsWeapon());
			lisItemArmorModel = FileUtils.LoadJsonFileWithtextAsset<ListItemModel>(_serializer,_gameTextAssets.GetGameItemsArmor());
			lisItemArtifactModel = FileUtils.LoadJsonFileWithtextAsset<ListItemModel>(_serializer,_gameTextAssets.GetGameItemsArtifact());
			lisItemMaterialModel = FileUtils.LoadJsonFileWithtextAsset<ListItemModel>(_serializer,_gameTextAssets.GetGameItemsMaterial());
			listEnemy = FileUtils.LoadJsonFileWithtextAsset<ListEnemy>(_serializer, _gameTextAssets.GetgameEnemies());
			_listLevelSave = FileUtils.LoadJsonFileWithtextAsset<ListLevelSave>(_serializer, _gameTextAssets.GetListAllLevel());
			_listCompleteQuestModel =FileUtils.LoadJsonFileWithtextAsset<ListQuestModel>(_serializer,_gameTextAssets.GetListCompleteQuest());
			_listDailyQuestModel =FileUtils.LoadJsonFileWithtextAsset<ListQuestModel>(_serializer,_gameTextAssets.GetListDailyQuest());

			// Flags from the JSON are overridden: every main character is marked non-support, and
			// below every ally is marked support and unequipped.
			for (int i = 0; i < listMainCharacter.listCharacters.Count; i++) 
			{
				listMainCharacter.listCharacters[i].isSupport = false;
			}

			for (int i = 0; i < listSupportCharacter.listCharacters.Count; i++) 
			{

				listSupportCharacter.listCharacters[i].isSupport = true;
				listSupportCharacter.listCharacters[i].equip = false;
			}

			// Each enemy gets trueBlood and trueDamage set from its loaded blood and damage, once
			// per catalog load.
			for (int i = 0; i < listEnemy.listEnemy.Count; i++) 
			{
				listEnemy.listEnemy[i].trueBlood = listEnemy.listEnemy[i].blood;
				listEnemy.listEnemy[i].trueDamage = listEnemy.listEnemy[i].damage;
			}

			MPHelper.DebugLog ("main heros: " + listMainCharacter.listCharacters.Count);
			MPHelper.DebugLog ("allies heros: " + listSupportCharacter.listCharacters.Count);
			MPHelper.DebugLog ("items weapon: " + lisItemWeaponModel.listItemModel.Count);
			MPHelper.DebugLog ("items armor: " + lisItemArmorModel.listItemModel.Count);
			MPHelper.DebugLog ("items artifact: " + lisItemArtifactModel.listItemModel.Count);
			MPHelper.DebugLog ("items material: " + lisItemMaterialModel.listItemModel.Count);
			MPHelper.DebugLog ("enemy count: " + listEnemy.listEnemy.Count);



		}

		/// <summary>
		/// Linear scan that returns the first enemy whose charID matches, or null. The returned
		/// object is the catalog entry itself, so changes made to it stay until the next load.
		/// </summary>
		public EnemyModel GetEnemyWithID(int enemyID)
		{
			for (int i = 0; i < listEnemy.listEnemy.Count; i++) 
			{
				if (listEnemy.listEnemy[i].charID == enemyID) 
				{
					return listEnemy.listEnemy[i];
				}
			}
			return null;
		}


		/// <summary>
		/// Searches the player's own main character list when it holds at least one hero, otherwise
		/// the catalog list. Both branches match charID against the saved mainHero ID and return
		/// null when nothing matches.
		/// </summary>
		public CharacterModel GetMainHero()
		{
			if (playerData != null && playerData.listMainCharacter.listCharacters.Count > 0)
			{
				for (int i = 0; i < playerData.listMainCharacter.listCharacters.Count; i++) 
				{
					if (playerData.listMainCharacter.listCharacters[i].charID == playerData._playerdata.mainHero) 
					{
						return playerData.listMainCharacter.listCharacters[i];
					}
				}
				return null;
			}
			else
			{
				for (int i = 0; i < listMainCharacter.listCharacters.Count; i++) 
				{
					if (listMainCharacter.listCharacters[i].charID == playerData._playerdata.mainHero) 
					{
						return listMainCharacter.listCharacters[i];
					}
				}
				return null;

			}
		}

		/// <summary>
		/// Searches only the catalog, whatever the player owns.
		/// </summary>
		public CharacterModel GetMainHeroWithId(int idHero)
		{
			for (int i = 0; i < listMainCharacter.listCharacters.Count; i++) 
			{
				if (listMainCharacter.listCharacters[i].charID == idHero) 
				{
					return listMainCharacter.listCharacters[i];
				}
			}
			return null;
		}

		public CharacterModel GetAlliesHeroWithID(int idAllies)
		{
			for (int i = 0; i < listSupportCharacter.listCharacters.Count; i++) 
			{
				if (listSupportCharacter.listCharacters[i].charID == idAllies) 
				{
					return listSupportCharacter.listCharacters[i];
				}
			}
			return null;
		}


		/// <summary>
		/// Searches weapon, armor, artifact and then material lists, so if two lists share an ID
		/// the earlier list wins; returns null when none match.
		/// </summary>
		public ItemModel GetItemWithId(int itemID)
		{

			for (int i = 0; i < lisItemWeaponModel.listItemModel.Count; i++) 
			{
				if (lisItemWeaponModel.listItemModel[i].itemID == itemID) 
				{
					return lisItemWeaponModel.listItemModel[i];
				}
			}

			for (int i = 0; i < lisItemArmorModel.listItemModel.Count; i++) 
			{
				if (lisItemArmorModel.listItemModel[i].itemID == itemID) 
				{
					return lisItemArmorModel.listItemModel[i];
				}
			}

			for (int i = 0; i < lisItemArtifactModel.listItemModel.Count; i++) 
			{
				if (lisItemArtifactModel.listItemModel[i].itemID == itemID) 
				{
					return lisItemArtifactModel.listItemModel[i];
				}
			}

			for (int i = 0; i < lisItemMaterialModel.listItemModel.Count; i++) 
			{
				if (lisItemMaterialModel.listItemModel[i].itemID == itemID) 
				{
					return lisItemMaterialModel.listItemModel[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Compares references through object casts, so only that exact instance is removed, even
		/// if another entry has the same charID; it stops after the first removal.
		/// </summary>
		public void RemoveAlliesHero(CharacterModel _heroSelect)
		{
			for (int i = 0; i < playerData.listSupportCharacter.listCharacters.Count; i++) 
			{
				if ((object)playerData.listSupportCharacter.listCharacters[i] == (object)_heroSelect) {
					playerData.listSupportCharacter.listCharacters.RemoveAt (i);
					return;
				}
			}
		}

		/// <summary>
		/// Dependent managers and player data are reset before instance is cleared; afterwards the
		/// next GetInstance rebuilds everything from the text assets.
		/// </summary>
		public void ResetData()
		{
			LootBoxManager.GetInstance().ResetData();
			BlackMarketManager.GetInstance().ResetData();
			ResetQuestData();
			playerData.ResetData();
			instance = null;
		}

		void ResetQuestData()
		{
		}
		/// <summary>
		/// Formats a duration: 59 gives "59", 125 gives "02:05", 3725 gives "01:02:05". From one
		/// day up, hours come from TotalHours because Hours wraps at 24, so 90061 gives "25:01:01".
		/// Negative input takes the first branch.
		/// </summary>
		public string ForMatTimeCounter(int seconds)
		{
			if (seconds < 60)
			{
				return seconds.ToString("00");
			}
			else if (seconds < 3600)
			{
				TimeSpan t = TimeSpan.FromSeconds(seconds);
				return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			}
			else if (seconds < 86400)
			{
				TimeSpan t = TimeSpan.FromSeconds(seconds);
				return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
			}
			else
			{
				TimeSpan t = TimeSpan.FromSeconds(seconds);
				return string.Format("{0:D2}:{1:D2}:{2:D2}",(int)t.TotalHours, t.Minutes, t.Seconds);
			}
		}

		/// <summary>
		/// Any rarity not listed keeps the initial 5, the same as Common.
		/// </summary>
		public int GetMaterialPrice(GameItemsType gameItemType)
		{
			int price = 5;
			switch (gameItemType)
			{
				case GameItemsType.Common:
					price = 5;
					break;
				case GameItemsType.Rare:
					price = 25;
					break;
				case GameItemsType.Epic:
					price = 125;
					break;
				case GameItemsType.Legendary:
					price = 650;
					break;
			}
			return price;
		}
	}
}
