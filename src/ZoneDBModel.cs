/*
 * One SQLite zone row keyed by id, with stage, zone, stage count and treasure-claim columns.
 */
using SQLite4Unity3d;

public class ZoneDBModel
{
	[PrimaryKey, Unique]
	public int id { get; set; }

	public int stageID { get; set; }

	public int zoneID { get; set; }

	public int numbStage { get; set; }

	public int treasureClaim { get; set; }
}
