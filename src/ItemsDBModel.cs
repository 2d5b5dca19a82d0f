/*
 * One SQLite row keyed by counterID, holding id, level, numb and equip, plus a public ItemModel
 * field.
 */
using solrezo.Items;
using SQLite4Unity3d;

public class ItemsDBModel
{
	public ItemModel _itemModel;

	[PrimaryKey, Unique]
	public int counterID { get; set; }

	public int id { get; set; }

	public int level { get; set; }

	public int numb { get; set; }

	public int equip { get; set; }
}
