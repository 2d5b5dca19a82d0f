/*
 * An SQLite row pairing craftID with craftNumb under a unique id key.
 */
using solrezo.Items;
using SQLite4Unity3d;

public class CraftDBModel
{
	[PrimaryKey, Unique]
	public int id { get; set; }

	public int craftID { get; set; }

	public int craftNumb { get; set; }
}
