/*
 * An SQLite row for one player quest, with a database-assigned id and the QuestType stored by
 * name; the empty constructor lets the library build rows when reading.
 */
using System;
using SQLite4Unity3d;
using solrezo.model;

public class PlayerQuestData
{
	[PrimaryKey, Unique, AutoIncrement]
	public int questID { get; set; }

	public string Type { get; set; }

	public int Value1 { get; set; }

	public int Value2 { get; set; }

	public int TargetID { get; set; }
	
	public string DailyDate { get; set; }

	public int DailyCurrentValue { get; set; }

	public PlayerQuestData () {}

	public PlayerQuestData (QuestType type, int value1, int value2, int target)
	{
		this.Type = type.ToString ();
		this.Value1 = value1;
		this.Value2 = value2;
		this.TargetID = target;
	}


	public PlayerQuestData (QuestType type, int value1, int value2, int target, string date)
	{
		this.Type = type.ToString ();
		this.Value1 = value1;
		this.Value2 = value2;
		this.TargetID = target;
		this.DailyDate = date;
	}

	/// <summary>
	/// Stores the new date and zeroes the running value that AddDaily then adds to, with no cap.
	/// </summary>
	public void ResetDaily (string date)
	{
		this.DailyDate = date;
		this.DailyCurrentValue = 0;
	}

	public void AddDaily (int value)
	{
		this.DailyCurrentValue += value;
	}
}
