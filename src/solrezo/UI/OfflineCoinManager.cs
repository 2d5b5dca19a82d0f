/*
 * Works out and shows how many coins the player earned while away. Start reads the minutes stored
 * under "OflineMinutes" and caps them at 360. It then picks a per-minute rate from the player's
 * zone, whether their stage is 10 or higher, and the mode flags of one looked-up stage record. It
 * halves that rate and shows rate × minutes in the label. If no rate applies, it hides its own
 * GameObject. ClaimCoinOffline later passes the halved rate and the capped minutes to the popup
 * controller, so Start must have run before it is called.
 */
using Solrezo.DK.UI;
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using solrezo.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.ui
{
	public class OfflineCoinManager : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text lblCoins;

		/// <summary>
		/// Per-minute rate. It is 0 until a switch case sets it, it is halved at the end of Start,
		/// and that halved value is what gets shown and passed on to the claim popup.
		/// </summary>
		private int bonusCoins;

		/// <summary>
		/// Offline minutes read from PlayerPrefs, capped at 360 when the reward path is taken.
		/// </summary>
		private int offLineminutes;

		private void Start()
		{
			// A missing key reads as 0, which sends Start to the reset branch below.
			offLineminutes = PlayerPrefs.GetInt("OflineMinutes", 0);
			PlayerDataModel dataModel = GameDataManager.GetInstance().playerData._playerdata;
			// Offline time only pays out once the tutorial counter reaches 9. Before that, the
			// stored minutes are cleared in the else branch rather than kept for later.
			if (offLineminutes > 0 && dataModel.Tutorial >= 9)
			{
				// Caps the payout at six hours, so 500 stored minutes count as 360.
				if (offLineminutes > 360)
				{
					offLineminutes = 360;
					
				}
				// Each zone has two rate ladders that step by 25: hard mode gives the top rate,
				// normal mode 25 less, and anything else 50 less. The stage-below-10 ladder of
				// zone z matches the stage-10-or-higher ladder of zone z-1. Worked example: zone
				// 10 at stage 12 with hardMode 1 gives 800, while zone 10 at stage 5 with hardMode
				// 1 gives 725, the same as zone 9 at stage 12. A zone outside 1–10 matches no case
				// and leaves the rate at 0.
				switch (dataModel.zoneID)
				{
					case 10:
						{
						    // Stage 10 or higher takes the zone's upper ladder.
						    if (dataModel.stageID >= 10)
                            {

								// Zones 7 through 10 all read the record from GetGameStage(7, 10)
								// on this branch and GetGameStage(6, 10) on the other branch.
								// Zones 1 through 6 read (zone, 10) and (zone - 1, 10).
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(7, 10);

								// A null stage record falls back to the lowest rung of the ladder,
								// the same as a record with neither mode flag set.
								if (curStage != null)
								{
									// hardMode is checked before normalMode, so a record with both
									// flags set gets the hard rate.
									if (curStage.hardMode == 1)
									{
										bonusCoins = 800;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 775;
									}
									else
									{
										bonusCoins = 750;
									}
								}
								else
								{
									bonusCoins = 750;
								}
							}
                            else
                            {
								// Lower ladder for zone 10, starting at 725, which is 75 below the
								// upper ladder's 800.
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(6, 10);
								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 725;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 700;
									}
									else
									{
										bonusCoins = 675;
									}
								}
								else
								{
									bonusCoins = 675;
								}

							}
							break;
						}
					case 9:
						{
							if (dataModel.stageID >= 10)
							{

								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(7, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 725;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 700;
									}
									else
									{
										bonusCoins = 675;
									}
								}
								else
								{
									bonusCoins = 675;
								}
							}
							else
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(6, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 650;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 625;
									}
									else
									{
										bonusCoins = 600;
									}
								}
								else
								{
									bonusCoins = 600;
								}
							}
							break;
						}
					case 8:
						{
							if (dataModel.stageID >= 10)
							{

								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(7, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 650;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 625;
									}
									else
									{
										bonusCoins = 600;
									}
								}
								else
								{
									bonusCoins = 600;
								}
							}
							else
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(6, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 575;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 550;
									}
									else
									{
										bonusCoins = 525;
									}
								}
								else
								{
									bonusCoins = 525;
								}
							}
							break;
						}
					case 7:
						{
							if (dataModel.stageID >= 10)
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(7, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 575;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 550;
									}
									else
									{
										bonusCoins = 525;
									}
								}
								else
								{
									bonusCoins = 525;
								}
							}
							else
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(6, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 500;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 475;
									}
									else
									{
										bonusCoins = 450;
									}
								}
								else
								{
									bonusCoins = 450;
								}
							}
							break;
						}
					// From zone 6 down, the looked-up record follows the zone: (6, 10) here and
					// (5, 10) below.
					case 6:
						{
							if (dataModel.stageID >= 10)
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(6, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 500;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 475;
									}
									else
									{
										bonusCoins = 450;
									}
								}
								else
								{
									bonusCoins = 450;
								}
							}
							else
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(5, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 425;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 400;
									}
									else
									{
										bonusCoins = 375;
									}
								}
								else
								{
									bonusCoins = 375;
								}
							}
							break;
						}
					case 5:
						{
							if (dataModel.stageID >= 10)
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(5, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 425;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 400;
									}
									else
									{
										bonusCoins = 375;
									}
								}
								else
								{
									bonusCoins = 375;
								}
							}
							else
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(4, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 350;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 325;
									}
									else
									{
										bonusCoins = 300;
									}
								}
								else
								{
									bonusCoins = 300;
								}
							}
							break;
						}
					case 4:
						{

							if (dataModel.stageID >= 10)
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(4, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 350;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 325;
									}
									else
									{
										bonusCoins = 300;
									}
								}
								else
								{
									bonusCoins = 300;
								}
							}
							else
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(3, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 275;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 250;
									}
									else
									{
										bonusCoins = 225;
									}
								}
								else
								{
									bonusCoins = 225;
								}
							}

							break;
						}
					case 3:
						{

							if (dataModel.stageID >= 10)
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(3, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 275;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 250;
									}
									else
									{
										bonusCoins = 225;
									}
								}
								else
								{
									bonusCoins = 225;
								}
							}
							else
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(2, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 200;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 175;
									}
									else
									{
										bonusCoins = 150;
									}
								}
								else
								{
									bonusCoins = 150;
								}
							}

							break;
						}
					case 2:
						{
							if (dataModel.stageID >= 10)
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(2, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 200;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 175;
									}
									else
									{
										bonusCoins = 150;
									}
								}
								else
								{
									bonusCoins = 150;
								}
							}
							else
							{
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(1, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 125;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 100;
									}
									else
									{
										bonusCoins = 75;
									}
								}
								else
								{
									bonusCoins = 75;
								}
							}

							break;
						}
					case 1:
						{
							if (dataModel.stageID >= 10)
							{
								// Zone 1 has the smallest ladder: 125, 100 or 75.
								GameStageDBModel curStage = GameStageManager.GetInstance().GetGameStage(1, 10);

								if (curStage != null)
								{
									if (curStage.hardMode == 1)
									{
										bonusCoins = 125;
									}
									else if (curStage.normalMode == 1)
									{
										bonusCoins = 100;
									}
									else
									{
										bonusCoins = 75;
									}
								}
								else
								{
									bonusCoins = 75;
								}
							}
							else
							{
								// Zone 1 below stage 10 has no lower zone to borrow from, so the
								// rate is 0 and the object is hidden below.
								bonusCoins = 0;
							}
							break;
						}
				}
			}
			else
			{
				// Clears the stored minutes so they are not offered on a later launch, then hides
				// the offer.
				PlayerPrefs.SetInt("OflineMinutes", 0);
				gameObject.SetActive(false);
				PlayerPrefs.Save();
			}
			// Catches every path that left the rate at 0. Deactivating does not stop this method,
			// so the lines below still run.
			if (bonusCoins == 0)
			{
				gameObject.SetActive(false);
			}
			// Integer division truncates odd rates: 775 becomes 387, 75 becomes 37.
			bonusCoins /= 2;
			// Worked example: a rate of 800 halves to 400, and 400 × 360 minutes shows 144000
			// after formatting.
			lblCoins.text = MPHelper.FormatGameMoney(bonusCoins * offLineminutes);
		}

		/// <summary>
		/// Passes the per-minute rate and the minutes separately, not their product.
		/// </summary>
		public void ClaimCoinOffline()
		{
			GamePopupController.GetInstance().ShowPoppupOfflieConInfo(bonusCoins, offLineminutes);
		}
	}
}
