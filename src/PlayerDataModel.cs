/*
 * Holds the player's saved profile row, the currency operations on it and the offline coin amount.
 * Increases and decreases change diamond or money by the absolute value, floor the balance at 0,
 * then add that amount to a running total kept in PlayerPrefs; decreases also report the spend to
 * the player manager's quest tracking. None of these methods saves the row itself. GetCoinOffline
 * derives a coin amount from the current zone and stage and the mode flags of a stage 10 record.
 */
using solrezo.Items;
using solrezo.Character;
using SQLite4Unity3d;
using UnityEngine;
using solrezo;
using solrezo.DataManager;
using Solrezo.DK.UI;
using solrezo.model;

public class PlayerDataModel
{
	[PrimaryKey, Unique]
	public int id { get; set; }

	public int money { get; set; }

	public int diamond { get; set; }

	public int stamina { get; set; }

	public int level { get; set; }

	public int vipLevel { get; set; }

	public int mainHero { get; set; }

	public string name { get; set; }

	public int stageID { get; set; }

	public int raidTicket { get; set; }

	public int zoneID { get; set; }

	public string lastTimePlay { get; set; }

	public int loginDay { get; set; }

	public string Quest { get; set; }

	public string DailyQuest { get; set; }

	public int Tutorial { get; set; }

	public int coinLootBox { get; set; }

	public int gemLootBox { get; set; }

	public string timeCoinLootBoxOpen { get; set; }

	public string timeGemLootBoxOpen { get; set; }

	public int starBonus { get; set; }

	public int fixBug { get; set; }

	public int gift7day { get; set; }

    public int removeAds { get; set; }

	/// <summary>
	/// The sign of value is dropped, so IncreaseDiamond(-30, ...) still adds 30; destination is not
	/// read here.
	/// </summary>
	public void IncreaseDiamond(int value, CurrencyDestination destination)
	{
		diamond += Mathf.Abs (value);

		// This floor only matters if the balance was already below zero or the sum wrapped past
		// int.MaxValue.
		if (this.diamond < 0) {
			this.diamond = 0;
		}

		// The lifetime total lives in PlayerPrefs under its own key, apart from the database row,
		// and Save writes it to disk straight away.
		int totalDiamondGather = PlayerPrefs.GetInt ("totalDiamond", 0);
		totalDiamondGather += Mathf.Abs (value);

		PlayerPrefs.SetInt ("totalDiamond", totalDiamondGather);
		PlayerPrefs.Save ();
	}

	public void DecreaseDiamond(int value, CurrencyDestination destination)
	{
		// A spend larger than the balance is not refused: 50 diamonds minus 80 gives -30, which
		// the next check raises to 0.
		diamond -= Mathf.Abs (value);

		if (this.diamond < 0) {
			this.diamond = 0;
		}

		// Passes value as given, not its absolute value, unlike the shop quest call below.
		PlayerManager.GetInstance().SaveCurrentUsingQuest (QuestModel.UsingQuestTarget.Gem, destination, value);

		// Only Shop, BlackMarket and Lootbox spends count toward the shop quest; every destination
		// counts toward the using quest above.
		if (destination == CurrencyDestination.Shop || destination == CurrencyDestination.BlackMarket || destination == CurrencyDestination.Lootbox)
		{
			PlayerManager.GetInstance().SaveCurrentShopQuest (QuestModel.ShopQuestTarget.Gem, QuestModel.ShopQuestAction.Buy, Mathf.Abs (value));
		}

		// Adds the full requested amount even when the balance was floored, so spending 80 from a
		// 50-diamond balance adds 80 here.
		int totalDiamonUsed = PlayerPrefs.GetInt ("diamondUsed", 0);
		totalDiamonUsed += Mathf.Abs (value);

		PlayerPrefs.SetInt ("diamondUsed", totalDiamonUsed);
		PlayerPrefs.Save();
	}

	public void IncreaseMoney(int value, CurrencyDestination destination)
	{
		// Same steps as IncreaseDiamond for coins: the absolute value is added and the total goes
		// under the totalCoins key.
		money += Mathf.Abs (value);

		if (this.money < 0) {
			this.money = 0;
		}

		int totalCoinsGather = PlayerPrefs.GetInt ("totalCoins", 0);
		totalCoinsGather += Mathf.Abs (value);

		PlayerPrefs.SetInt ("totalCoins", totalCoinsGather);
		PlayerPrefs.Save ();
	}

	public void DecreaseMoney(int value, CurrencyDestination destination)
	{
		// Same order as DecreaseDiamond, with Coin targets for both quests and totalCoinsUsed as
		// the PlayerPrefs key.
		money -= Mathf.Abs (value);

		if (this.money < 0) {
			this.money = 0;
		}

		PlayerManager.GetInstance().SaveCurrentUsingQuest (QuestModel.UsingQuestTarget.Coin, destination, value);

		if (destination == CurrencyDestination.Shop || destination == CurrencyDestination.BlackMarket || destination == CurrencyDestination.Lootbox)
		{
			PlayerManager.GetInstance ().SaveCurrentShopQuest (QuestModel.ShopQuestTarget.Coin, QuestModel.ShopQuestAction.Buy, Mathf.Abs (value));
		}

		int totalCoinsUsed = PlayerPrefs.GetInt ("totalCoinsUsed", 0);
		totalCoinsUsed += Mathf.Abs (value);

		PlayerPrefs.SetInt ("totalCoinsUsed", totalCoinsUsed);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Picks one of three amounts per zone from a stage 10 record's flags: hardMode == 1 wins over
	/// normalMode == 1, and a missing record or neither flag gives the lowest. Zone z reads its own
	/// stage 10 once stageID is 10 or more; below that it reads zone z-1's stage 10 and uses that
	/// zone's amounts, except zone 1, which stays at 75. Zone z's lowest amount is 75 times z,
	/// normal adds 25 and hard adds 50.
	/// </summary>
	public int GetCoinOffline()
	{
		// Default kept for zone ids with no case, such as 0 or 11.
		int money = 75;
		switch (this.zoneID) {
		case 1:
			// Below stage 10 in zone 1 there is no earlier zone to read, so the amount stays at
			// 75.
			if (this.stageID >= 10) {
				GameStageDBModel gameStage1 = GameStageManager.GetInstance ().GetGameStage (1, 10);
				if (gameStage1 != null) {
					if (gameStage1.hardMode == 1) {
						money = 125;
					} else if (gameStage1.normalMode == 1) {
						money = 100;
					} else {
						money = 75;
					}
				} else {
					money = 75;
				}
			} else {
				money = 75;
			}
			break;
		case 2:
			// Example: zone 2 at stage 4 reads zone 1's stage 10 record; if its hardMode is 1 the
			// result is 125, the zone 1 hard amount.
			if (this.stageID >= 10) {
				GameStageDBModel gameStage2 = GameStageManager.GetInstance ().GetGameStage (2, 10);
				if (gameStage2 != null) {
					// hardMode is checked first, so a record with both flags at 1 gives 200, not
					// 175.
					if (gameStage2.hardMode == 1) {
						money = 200;
					} else if (gameStage2.normalMode == 1) {
						money = 175;
					} else {
						money = 150;
					}
				} else {
					money = 150;
				}
			} else {
				GameStageDBModel gameStage3 = GameStageManager.GetInstance().GetGameStage(1, 10);
				if (gameStage3 != null) {
					if (gameStage3.hardMode == 1) {
						money = 125;
					} else if (gameStage3.normalMode == 1) {
						money = 100;
					} else {
						money = 75;
					}
				} else {
					money = 75;
				}
			}
			break;
		case 3:
			if (this.stageID >= 10) {
				GameStageDBModel gameStage4 = GameStageManager.GetInstance ().GetGameStage (3, 10);
				if (gameStage4 != null) {
					if (gameStage4.hardMode == 1) {
						money = 275;
					} else if (gameStage4.normalMode == 1) {
						money = 250;
					} else {
						money = 225;
					}
				} else {
					money = 225;
				}
			} else {
				GameStageDBModel gameStage5 = GameStageManager.GetInstance().GetGameStage(2, 10);
				if (gameStage5 != null) {
					if (gameStage5.hardMode == 1) {
						money = 200;
					} else if (gameStage5.normalMode == 1) {
						money = 175;
					} else {
						money = 150;
					}
				} else {
					money = 150;
				}
			}
			break;
		case 4:
			if (this.stageID >= 10) {
				GameStageDBModel gameStage6 = GameStageManager.GetInstance ().GetGameStage (4, 10);
				if (gameStage6 != null) {
					if (gameStage6.hardMode == 1) {
						money = 350;
					} else if (gameStage6.normalMode == 1) {
						money = 325;
					} else {
						money = 300;
					}
				} else {
					money = 300;
				}
			} else {
				GameStageDBModel gameStage7 = GameStageManager.GetInstance().GetGameStage(3, 10);
				if (gameStage7 != null) {
					if (gameStage7.hardMode == 1) {
						money = 275;
					} else if (gameStage7.normalMode == 1) {
						money = 250;
					} else {
						money = 225;
					}
				} else {
					money = 225;
				}
			}
			break;
		case 5:
			if (this.stageID >= 10) {
				GameStageDBModel gameStage8 = GameStageManager.GetInstance ().GetGameStage (5, 10);
				if (gameStage8 != null) {
					if (gameStage8.hardMode == 1) {
						money = 425;
					} else if (gameStage8.normalMode == 1) {
						money = 400;
					} else {
						money = 375;
					}
				} else {
					money = 375;
				}
			} else {
				GameStageDBModel gameStage9 = GameStageManager.GetInstance().GetGameStage(4, 10);
				if (gameStage9 != null) {
					if (gameStage9.hardMode == 1) {
						money = 350;
					} else if (gameStage9.normalMode == 1) {
						money = 325;
					} else {
						money = 300;
					}
				} else {
					money = 300;
				}
			}
			break;
		case 6:
			if (this.stageID >= 10) {
				GameStageDBModel gameStage10 = GameStageManager.GetInstance ().GetGameStage (6, 10);
				if (gameStage10 != null) {
					if (gameStage10.hardMode == 1) {
						money = 500;
					} else if (gameStage10.normalMode == 1) {
						money = 475;
					} else {
						money = 450;
					}
				} else {
					money = 450;
				}
			} else {
				GameStageDBModel gameStage11 = GameStageManager.GetInstance().GetGameStage(5, 10);
				if (gameStage11 != null) {
					if (gameStage11.hardMode == 1) {
						money = 425;
					} else if (gameStage11.normalMode == 1) {
						money = 400;
					} else {
						money = 375;
					}
				} else {
					money = 375;
				}
			}
			break;
		case 7:
			if (this.stageID >= 10) {
				GameStageDBModel gameStage12 = GameStageManager.GetInstance ().GetGameStage (7, 10);
				if (gameStage12 != null) {
					if (gameStage12.hardMode == 1) {
						money = 575;
					} else if (gameStage12.normalMode == 1) {
						money = 550;
					} else {
						money = 525;
					}
				} else {
					money = 525;
				}
			} else {
				GameStageDBModel gameStage13 = GameStageManager.GetInstance().GetGameStage(6, 10);
				if (gameStage13 != null) {
					if (gameStage13.hardMode == 1) {
						money = 500;
					} else if (gameStage13.normalMode == 1) {
						money = 475;
					} else {
						money = 450;
					}
				} else {
					money = 450;
				}
			}
			break;
		// From zone 8 on, the amounts keep rising by 75 per zone.
		case 8:
			if (this.stageID >= 10) {
				GameStageDBModel gameStage14 = GameStageManager.GetInstance ().GetGameStage (8, 10);
				if (gameStage14 != null) {
					if (gameStage14.hardMode == 1) {
						money = 650;
					} else if (gameStage14.normalMode == 1) {
						money = 625;
					} else {
						money = 600;
					}
				} else {
					money = 600;
				}
			} else {
				GameStageDBModel gameStage15 = GameStageManager.GetInstance().GetGameStage(7, 10);
				if (gameStage15 != null) {
					if (gameStage15.hardMode == 1) {
						money = 575;
					} else if (gameStage15.normalMode == 1) {
						money = 550;
					} else {
						money = 525;
					}
				} else {
					money = 525;
				}
			}
			break;
		case 9:
			if (this.stageID >= 10) {
				GameStageDBModel gameStage16 = GameStageManager.GetInstance ().GetGameStage (9, 10);
				if (gameStage16 != null) {
					if (gameStage16.hardMode == 1) {
						money = 725;
					} else if (gameStage16.normalMode == 1) {
						money = 700;
					} else {
						money = 675;
					}
				} else {
					money = 675;
				}
			} else {
				GameStageDBModel gameStage17 = GameStageManager.GetInstance().GetGameStage(8, 10);
				if (gameStage17 != null) {
					if (gameStage17.hardMode == 1) {
						money = 650;
					} else if (gameStage17.normalMode == 1) {
						money = 625;
					} else {
						money = 600;
					}
				} else {
					money = 600;
				}
			}
			break;
		case 10:
			// Zone 10 is the last case; at stage 10 or above with hardMode 1 the top amount, 800,
			// is returned.
			if (this.stageID >= 10) {
				GameStageDBModel gameStage18 = GameStageManager.GetInstance ().GetGameStage (10, 10);
				if (gameStage18 != null) {
					if (gameStage18.hardMode == 1) {
						money = 800;
					} else if (gameStage18.normalMode == 1) {
						money = 775;
					} else {
						money = 750;
					}
				} else {
					money = 750;
				}
			} else {
				// Below stage 10, zone 10 reads zone 9's record and uses its amounts, 675 to 725.
				GameStageDBModel gameStage19 = GameStageManager.GetInstance().GetGameStage(9, 10);
				if (gameStage19 != null) {
					if (gameStage19.hardMode == 1) {
						money = 725;
					} else if (gameStage19.normalMode == 1) {
						money = 700;
					} else {
						money = 675;
					}
				} else {
					money = 675;
				}
			}
			break;
		}
		
		// Only returned; money on the row is left unchanged here.
		return money;
	}
}
