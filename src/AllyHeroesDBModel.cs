/*
 * Stores one ally hero's row for an SQLite table, keyed by indexHero, including the counterID held
 * in each of three equipment slots, which unequipping sets to 0. Each equip or unequip call
 * changes at most one slot, then hands the whole row to the player manager to save.
 */
using solrezo.Items;
using SQLite4Unity3d;

public class AllyHeroesDBModel
{
	[PrimaryKey]
	public int indexHero { get; set; }

	public int charID { get; set; }

	public int level { get; set; }

	public int evolutionLevel { get; set; }

	public string items { get; set; }

	public string skillLevel { get; set; }

	public int itemWeapon { get; set; }

	public int itemArmor { get; set; }

	public int itemArtifact { get; set; }

	public int skill1Level { get; set; }

	public int skill2Level { get; set; }

	public int skill3Level { get; set; }

	/// <summary>
	/// A null newItem clears curItem's slot; otherwise newItem's counterID goes into the slot for
	/// its own type and curItem is not read. The row is saved even when nothing changed.
	/// </summary>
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
		solrezo.DataManager.PlayerManager.GetInstance().SaveAllyHeroes(this);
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
		solrezo.DataManager.PlayerManager.GetInstance().SaveAllyHeroes(this);
	}
}
