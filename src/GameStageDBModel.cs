/*
 * One SQLite row per stage with a database-assigned id; PlayerDataModel.GetCoinOffline checks its
 * hardMode and normalMode for the value 1.
 */
using SQLite4Unity3d;

public class GameStageDBModel
{
	[PrimaryKey, AutoIncrement, Unique]
	public int id { get; set; }

	public int stageID { get; set; }

	public int zoneID { get; set; }

	public int numbStar { get; set; }

	public int dailyPlay { get; set; }

	public int easyMode { get; set; }

	public int normalMode { get; set; }

	public int hardMode { get; set; }
}
