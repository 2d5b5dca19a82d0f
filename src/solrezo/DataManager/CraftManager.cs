/*
 * Loads four recipe lists (weapons, armor, artifacts, materials) from JSON text assets on the
 * first GetInstance call. It then copies ownership and counts from saved player data onto matching
 * recipes and sorts each list. Callers then read whole lists, or look up one recipe by ID, where
 * the ID range picks the list to search.
 */
using System.Collections.Generic;
using FullSerializer;
using solrezo.Items;
using UnityEngine;

namespace solrezo.DataManager
{
	public class CraftManager
	{
		private static CraftManager instance;
		ListCraftRecipeModel listCraftWeaponModel;
		ListCraftRecipeModel listCraftArmorModel;
		ListCraftRecipeModel listCraftArtifactModel;
		ListCraftRecipeModel listCraftMaterialModel;

		public List<CraftModel> GetListCraftWeapon()
		{
			return listCraftWeaponModel.listCraftModel;
		}

		public List<CraftModel> GetListCraftArmor()
		{
			return listCraftArmorModel.listCraftModel;
		}

		public List<CraftModel> GetListCraftArtifact()
		{
			return listCraftArtifactModel.listCraftModel;
		}

		public List<CraftModel> GetListCraftMaterial()
		{
			return listCraftMaterialModel.listCraftModel;
		}

		/// <summary>
		/// The first call loads, marks and sorts in that order, and later calls return the cached
		/// instance unchanged. Player ownership is therefore read only once per instance, not on
		/// every call.
		/// </summary>
		public static CraftManager GetInstance()
		{
			if (instance == null)
			{
				instance = new CraftManager();
				GameTextAssets gameTextAssets = GameTextAssets.GetInstance();
				fsSerializer sz = new fsSerializer();

				instance.listCraftWeaponModel =
					FileUtils.LoadJsonFileWithtextAsset<ListCraftRecipeModel>(sz,
						gameTextAssets.GetGame_craft_weapon_recipe());

				instance.listCraftArmorModel =
					FileUtils.LoadJsonFileWithtextAsset<ListCraftRecipeModel>(sz,
						gameTextAssets.GetGame_craft_armor_recipe());

				instance.listCraftArtifactModel =
					FileUtils.LoadJsonFileWithtextAsset<ListCraftRecipeModel>(sz,
						gameTextAssets.GetGame_craft_artifact_recipe());

				instance.listCraftMaterialModel =
					FileUtils.LoadJsonFileWithtextAsset<ListCraftRecipeModel>(sz,
						gameTextAssets.GetGame_craft_material_recipe());

				instance.CheckCraftPlayer(instance.listCraftWeaponModel.listCraftModel);
				instance.CheckCraftPlayer(instance.listCraftArmorModel.listCraftModel);
				instance.CheckCraftPlayer(instance.listCraftArtifactModel.listCraftModel);
				instance.CheckCraftPlayer(instance.listCraftMaterialModel.listCraftModel);

				instance.listCraftWeaponModel.SortListCraftModel();
				instance.listCraftArmorModel.SortListCraftModel();
				instance.listCraftArtifactModel.SortListCraftModel();
				instance.listCraftMaterialModel.SortListCraftModel();
			}

			return instance;
		}

		/// <summary>
		/// For each saved player entry, the loop finds the first recipe with the same ID and copies
		/// its ownership flag and craft count onto it. The break stops at the first match, so with
		/// duplicate recipe IDs only the earliest one is marked. Recipes with no saved entry keep
		/// whatever values the JSON gave them.
		/// </summary>
		void CheckCraftPlayer(List<CraftModel> _listCraftCheck)
		{
			List<CraftDBModel> listCraftPlayer = GameDataManager.GetInstance().playerData.listCraftModel;

			for (int i = 0; i < listCraftPlayer.Count; i++)
			{
				CraftDBModel craftDbModel = listCraftPlayer[i];
				for (int j = 0; j < _listCraftCheck.Count; j++)
				{
					if (craftDbModel.craftID == _listCraftCheck[j].craftId)
					{
						_listCraftCheck[j].isHave = true;
						_listCraftCheck[j].numbCraft = craftDbModel.craftNumb;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Linear search by ID that returns null when no recipe in the list matches.
		/// </summary>
		CraftModel GetCraftWithID(ListCraftRecipeModel _listCraftModel, int craftID)
		{
			for (int i = 0; i < _listCraftModel.listCraftModel.Count; i++)
			{
				if (_listCraftModel.listCraftModel[i].craftId == craftID)
				{
					return _listCraftModel.listCraftModel[i];
				}
			}

			return null;
		}

		/// <summary>
		/// The ID range picks the list: up to 200 is weapons, 201–400 armor, 401–600 artifacts and
		/// 601–1000 materials. For example, 350 searches armor, 0 or a negative ID searches
		/// weapons, and 1001 returns null without searching.
		/// </summary>
		public CraftModel GetCraftModelByID(int craftID)
		{
			if (craftID <= 200)
			{
				return GetCraftWithID(listCraftWeaponModel, craftID);
			}

			if (craftID > 200 && craftID <= 400)
			{
				return GetCraftWithID(listCraftArmorModel, craftID);
			}

			if (craftID > 400 && craftID <= 600)
			{
				return GetCraftWithID(listCraftArtifactModel, craftID);
			}

			if (craftID > 600 && craftID <= 1000)
			{
				return GetCraftWithID(listCraftMaterialModel, craftID);
			}

			return null;
		}

		/// <summary>
		/// Clears only the cached static reference, so the next GetInstance rebuilds everything and
		/// re-reads player data. Objects already holding the old instance still see the old lists.
		/// </summary>
		public void ResetData()
		{
			instance = null;
		}
	}
}
