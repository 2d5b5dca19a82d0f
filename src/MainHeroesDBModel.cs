/*
 * Stores the main hero's saved row, keyed by charID, and keeps an in-memory map from skill id to
 * SkillModel. SetListSkill resets a hero's skills to level 1, GetListSkill loads the saved levels
 * into the hero's skills, and SaveListSkill copies the map's levels back into the three level
 * columns; only skill ids 1, 2 and 3 reach a column. Equipping and unequipping work as in the ally
 * row but save through SaveMainHeroes.
 */
using System.Collections.Generic;
using solrezo.Character;
using SQLite4Unity3d;
using solrezo.Items;

public class MainHeroesDBModel
{
	private Dictionary<int, SkillModel> listSkill = new Dictionary<int, SkillModel>();

	[PrimaryKey, Unique]
	public int charID { get; set; }

	public int level { get; set; }

	public int evolutionLevel { get; set; }

	public int itemWeapon { get; set; }

	public int itemArmor { get; set; }

	public int itemArtifact { get; set; }

	public int skill1Level { get; set; }

	public int skill2Level { get; set; }

	public int skill3Level { get; set; }

	public void SetListSkill(CharacterModel _hero)
	{
		if (this.listSkill == null)
		{
			this.listSkill = new Dictionary<int, SkillModel>();
		}
		else
		{
			this.listSkill.Clear();
		}
		for (int i = 0; i < _hero.skillList.Count; i++)
		{
			SkillModel skillModel = _hero.skillList[i];
			// Every skill starts at level 1, so each column whose id is present ends as 1; a
			// column whose id is absent keeps its old value.
			skillModel.level = 1;
			this.listSkill[skillModel.skillID] = skillModel;
			if (skillModel.skillID == 1)
			{
				this.skill1Level = skillModel.level;
			}
			else if (skillModel.skillID == 2)
			{
				this.skill2Level = skillModel.level;
			}
			else if (skillModel.skillID == 3)
			{
				this.skill3Level = skillModel.level;
			}
		}
	}

	public void SaveListSkill()
	{
		// Needs SetListSkill or GetListSkill to run first, since the map starts empty and this
		// loop only writes columns for ids the map holds.
		foreach (int key in this.listSkill.Keys)
		{
			SkillModel skillModel = this.listSkill[key];
			if (skillModel.skillID == 1)
			{
				this.skill1Level = skillModel.level;
			}
			else if (skillModel.skillID == 2)
			{
				this.skill2Level = skillModel.level;
			}
			else if (skillModel.skillID == 3)
			{
				this.skill3Level = skillModel.level;
			}
		}
	}

	public void GetListSkill(CharacterModel _hero)
	{
		if (this.listSkill == null)
		{
			this.listSkill = new Dictionary<int, SkillModel>();
		}
		else
		{
			this.listSkill.Clear();
		}
		for (int i = 0; i < _hero.skillList.Count; i++)
		{
			SkillModel skillModel = _hero.skillList[i];
			// Skills with ids other than 1, 2 or 3 are left out of the map here, whereas
			// SetListSkill adds every skill.
			if (skillModel.skillID == 1)
			{
				skillModel.level = this.skill1Level;
				this.listSkill[skillModel.skillID] = skillModel;
			}
			else if (skillModel.skillID == 2)
			{
				skillModel.level = this.skill2Level;
				this.listSkill[skillModel.skillID] = skillModel;
			}
			else if (skillModel.skillID == 3)
			{
				skillModel.level = this.skill3Level;
				this.listSkill[skillModel.skillID] = skillModel;
			}
		}
	}

	public void EquipItem(ItemModel newItem, ItemModel curItem)
	{
		if (newItem == null)
		{
			if (curItem != null)
			{
				switch (curItem.itemType)
				{
				case ItemType.Weapon:
					this.itemWeapon = 0;
					break;
				case ItemType.Armor:
					this.itemArmor = 0;
					break;
				case ItemType.Artifact:
					this.itemArtifact = 0;
					break;
				}
			}
		}
		else
		{
			switch (newItem.itemType)
			{
			case ItemType.Weapon:
				this.itemWeapon = newItem.counterID;
				break;
			case ItemType.Armor:
				this.itemArmor = newItem.counterID;
				break;
			case ItemType.Artifact:
				this.itemArtifact = newItem.counterID;
				break;
			}
		}
		solrezo.DataManager.PlayerManager.GetInstance().SaveMainHeroes(this);
	}

	public void UnEquipItem(ItemModel curItem)
	{
		if (curItem != null)
		{
			switch (curItem.itemType)
			{
			case ItemType.Weapon:
				this.itemWeapon = 0;
				break;
			case ItemType.Armor:
				this.itemArmor = 0;
				break;
			case ItemType.Artifact:
				this.itemArtifact = 0;
				break;
			}
		}
		solrezo.DataManager.PlayerManager.GetInstance().SaveMainHeroes(this);
	}
}
