/*
 * One castle row for an SQLite table, keyed by id, with a level, a heroes string, an equip value
 * and four hero slot columns.
 */
using solrezo.Character;
using solrezo.Items;
using SQLite4Unity3d;

public class CastleDBModel
{
	[PrimaryKey, Unique]
	public int id { get; set; }

	public int level { get; set; }

	public string heroes { get; set; }

	public int equip { get; set; }

	public int leftHero1 { get; set; }

	public int leftHero2 { get; set; }

	public int rightHero1 { get; set; }

	public int rightHero2 { get; set; }
}
