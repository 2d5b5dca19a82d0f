/*
 * Runs the loot box popup: it previews a box's possible rewards, charges for paid opens, then
 * plays the opening animation and grants and shows each rolled item. SetLootBoxData or
 * SetLootBoxFreeData sets curLootBox and the button layout first. OpenLootBox(int) checks funds
 * and records counts, OpenLootBoxAction deducts currency and saves, and the coroutine does the
 * reveal. Free and tutorial opens skip payment and are settled in ClosePopupReward through flags
 * set when the open began.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Firebase.Analytics;
using solrezo.DataManager;
using solrezo.model;
using solrezo.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace solrezo.BaseController
{
	public class PopupLootBoxInfo : MonoBehaviour
	{
		[SerializeField]
		private LootBoxItemUI lootBoxItemUI;

		[SerializeField]
		private ItemBonusUI[] listItemBonus;

		/// <summary>
		/// Box currently shown; set by both data setters and read by every open path.
		/// </summary>
		private TreaSureModel curLootBox;

		/// <summary>
		/// Number of items the reveal rolls; it also indexes listItemRevice, so it must not exceed
		/// that array's length.
		/// </summary>
		private int numbLootBoxOpen;

		[SerializeField]
		private GameObject openLootBoxObj;

		[SerializeField]
		private Image imgLootBoxOpen;

		[SerializeField]
		private GameObject listItemLootBoxRevice;

		[SerializeField]
		private ItemBonusUI[] listItemRevice;

		[SerializeField]
		private Button btnClose;

		[SerializeField]
		private Animator _lootBoxOpenAnim;

		/// <summary>
		/// The paid setup shows entries 0 and 1 and hides 2; the free setup does the opposite.
		/// </summary>
		[SerializeField]
		private GameObject[] btnOpen;

		[SerializeField]
		private TextMeshProUGUI lblFreeInfo;

		private LootBoxFreeUI _lootBoxFree;

		private DOTweenVisualManager _dotTweenVisual;

		/// <summary>
		/// Set when a free open starts; ClosePopupReward reads it to spend the daily free box, then
		/// clears it.
		/// </summary>
		private bool isOpenFreelootbox;

		/// <summary>
		/// Stops the tutorial open from starting twice and switches rolls to GetItemLootBoxTutorial
		/// until ClosePopupReward clears it.
		/// </summary>
		private bool lootBoxTutorial;

		/// <summary>
		/// Shows the box and starts the reveal at once with numbOpen items; this path neither
		/// checks nor deducts currency.
		/// </summary>
		public void OpenLootBox(TreaSureModel _lootBox, int numbOpen)
		{
			SetLootBoxData(_lootBox);
			numbLootBoxOpen = numbOpen;
			StartCoroutine(OpenLootBox(0f));
			if (_dotTweenVisual == null)
			{
				_dotTweenVisual = imgLootBoxOpen.gameObject.GetComponent<DOTweenVisualManager>();
			}
		}

		/// <summary>
		/// Resets the popup for a paid box: it hides the open view, earlier rewards and the close
		/// button, then fills the reward preview.
		/// </summary>
		public void SetLootBoxData(TreaSureModel _lootBox)
		{
			isOpenFreelootbox = false;
			openLootBoxObj.SetActive(value: false);
			btnOpen[0].SetActive(value: true);
			btnOpen[1].SetActive(value: true);
			btnOpen[2].SetActive(value: false);
			if (btnClose != null)
			{
				btnClose.gameObject.SetActive(value: false);
			}
			for (int i = 0; i < listItemRevice.Length; i++)
			{
				listItemRevice[i].gameObject.SetActive(value: false);
			}
			curLootBox = _lootBox;
			lootBoxItemUI.SetLootBoxData(_lootBox);
			// num is one running slot index across the four tier lists, so previews fill
			// listItemBonus as Normal, Medium, Hard, then SuperHard, and entries past the array
			// end are dropped. For example, with 6 slots, 4 normal and 3 medium items, all 4
			// normal and 2 medium are shown, and num ends at 7.
			int num = 0;
			imgLootBoxOpen.sprite = GamePrefabsManager.GetInstance().GetlistImgLootBoxes()[(int)_lootBox.treasureType];
			imgLootBoxOpen.transform.position = lootBoxItemUI.transform.position;
			for (int j = 0; j < curLootBox.listItemsNormal.Count; j++)
			{
				if (num < listItemBonus.Length)
				{
					listItemBonus[num].gameObject.SetActive(value: true);
					listItemBonus[num].SetLootBoxData(curLootBox.listItemsNormal[j], 2);
				}
				num++;
			}
			for (int k = 0; k < curLootBox.listItemsMedium.Count; k++)
			{
				if (num < listItemBonus.Length)
				{
					listItemBonus[num].gameObject.SetActive(value: true);
					listItemBonus[num].SetLootBoxData(curLootBox.listItemsMedium[k], 3);
				}
				num++;
			}
			for (int l = 0; l < curLootBox.listItemsHard.Count; l++)
			{
				if (num < listItemBonus.Length)
				{
					listItemBonus[num].gameObject.SetActive(value: true);
					listItemBonus[num].SetLootBoxData(curLootBox.listItemsHard[l], 4);
				}
				num++;
			}
			for (int m = 0; m < curLootBox.listItemsSuperHard.Count; m++)
			{
				if (num < listItemBonus.Length)
				{
					listItemBonus[num].gameObject.SetActive(value: true);
					listItemBonus[num].SetLootBoxData(curLootBox.listItemsSuperHard[m], 5);
				}
				num++;
			}
			// Hides slots left over from an earlier box; it does nothing once num has reached or
			// passed the length.
			for (int n = num; n < listItemBonus.Length; n++)
			{
				listItemBonus[n].gameObject.SetActive(value: false);
			}
		}

		/// <summary>
		/// Same preview setup as SetLootBoxData, but only the free button shows, and the
		/// LootBoxFreeUI is kept so ClosePopupReward can spend its daily charge.
		/// </summary>
		public void SetLootBoxFreeData(TreaSureModel _lootBox, LootBoxFreeUI lootBoxFree)
		{
			_lootBoxFree = lootBoxFree;
			if (lblFreeInfo != null)
			{
				if (lootBoxFree.lootBoxType == LootBoxFreeUI.LootBoxFreeType.Coins)
				{
					lblFreeInfo.text = "Have 5 free coins lootbox everyday";
				}
				else
				{
					lblFreeInfo.text = "Have 1 free gem lootbox everyday";
				}
			}
			openLootBoxObj.SetActive(value: false);
			btnOpen[0].SetActive(value: false);
			btnOpen[1].SetActive(value: false);
			btnOpen[2].SetActive(value: true);
			if (btnClose != null)
			{
				btnClose.gameObject.SetActive(value: false);
			}
			for (int i = 0; i < listItemRevice.Length; i++)
			{
				listItemRevice[i].gameObject.SetActive(value: false);
			}
			curLootBox = _lootBox;
			lootBoxItemUI.SetLootBoxData(_lootBox);
			int num = 0;
			imgLootBoxOpen.sprite = GamePrefabsManager.GetInstance().GetlistImgLootBoxes()[(int)_lootBox.treasureType];
			imgLootBoxOpen.transform.position = lootBoxItemUI.transform.position;
			for (int j = 0; j < curLootBox.listItemsNormal.Count; j++)
			{
				if (num < listItemBonus.Length)
				{
					listItemBonus[num].gameObject.SetActive(value: true);
					listItemBonus[num].SetLootBoxData(curLootBox.listItemsNormal[j], 2);
				}
				num++;
			}
			for (int k = 0; k < curLootBox.listItemsMedium.Count; k++)
			{
				if (num < listItemBonus.Length)
				{
					listItemBonus[num].gameObject.SetActive(value: true);
					listItemBonus[num].SetLootBoxData(curLootBox.listItemsMedium[k], 3);
				}
				num++;
			}
			for (int l = 0; l < curLootBox.listItemsHard.Count; l++)
			{
				if (num < listItemBonus.Length)
				{
					listItemBonus[num].gameObject.SetActive(value: true);
					listItemBonus[num].SetLootBoxData(curLootBox.listItemsHard[l], 4);
				}
				num++;
			}
			for (int m = 0; m < curLootBox.listItemsSuperHard.Count; m++)
			{
				if (num < listItemBonus.Length)
				{
					listItemBonus[num].gameObject.SetActive(value: true);
					listItemBonus[num].SetLootBoxData(curLootBox.listItemsSuperHard[m], 5);
				}
				num++;
			}
			for (int n = num; n < listItemBonus.Length; n++)
			{
				listItemBonus[n].gameObject.SetActive(value: false);
			}
		}

		/// <summary>
		/// Paid open entry point. Any count other than 1 uses the x10 prices. A positive gem price
		/// takes priority, and the coin price applies only when the gem price is 0 or less. For
		/// example, x1Gem 0, x1Coin 500 and money 300 show the no-coins alert and stop before
		/// anything is recorded.
		/// </summary>
		public void OpenLootBox(int numb)
		{
			numbLootBoxOpen = numb;
			PlayerDataModel playerdata = GameDataManager.GetInstance().playerData._playerdata;
			if (numb == 1)
			{
				if (curLootBox.x1Gem > 0)
				{
					if (playerdata.diamond < curLootBox.x1Gem)
					{
						MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
						return;
					}
				}
				else if (playerdata.money < curLootBox.x1Coin)
				{
					MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to buy");
					return;
				}
			}
			else if (curLootBox.x10Gem > 0)
			{
				if (playerdata.diamond < curLootBox.x10Gem)
				{
					MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
					return;
				}
			}
			else if (playerdata.money < curLootBox.x10Coin)
			{
				MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to buy");
				return;
			}
			// Lifetime open count per box in PlayerPrefs, raised by the number opened; the
			// analytics event name carries the new total, so box id 3 opened twice after 10 logs
			// open_lootBox_3_12.
			int num = PlayerPrefs.GetInt("open_lootBox_" + curLootBox.id, 0);
			num += numbLootBoxOpen;
			PlayerPrefs.SetInt("open_lootBox_" + curLootBox.id, num);
			PlayerPrefs.Save();
			FirebaseAnalytics.LogEvent("open_lootBox_" + curLootBox.id + "_" + num);
			OpenLootBoxAction();
		}

		/// <summary>
		/// Deducts the price OpenLootBox(int) just checked, using the same gem-first rule, then
		/// saves and refreshes the player display before the reveal starts.
		/// </summary>
		private void OpenLootBoxAction()
		{
			MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
			PlayerDataModel playerdata = GameDataManager.GetInstance().playerData._playerdata;
			if (numbLootBoxOpen == 1)
			{
				if (curLootBox.x1Gem > 0)
				{
					playerdata.DecreaseDiamond(curLootBox.x1Gem, Solrezo.DK.UI.CurrencyDestination.Lootbox);
				}
				else
				{
					playerdata.DecreaseMoney(curLootBox.x1Coin, Solrezo.DK.UI.CurrencyDestination.Lootbox);
				}
			}
			else if (curLootBox.x10Gem > 0)
			{
				playerdata.DecreaseDiamond(curLootBox.x10Gem, Solrezo.DK.UI.CurrencyDestination.Lootbox);
			}
			else
			{
				playerdata.DecreaseMoney(curLootBox.x10Coin, Solrezo.DK.UI.CurrencyDestination.Lootbox);
			}
			PlayerManager.GetInstance().SaveCurrentChestQuest((int)lootBoxItemUI.GetTreasureInfo().treasureType, numbLootBoxOpen);
			PlayerManager.GetInstance().SavePlayerData();
			if (PlayerController.Instance != null)
			{
				PlayerController.Instance.UpdatePlayerData();
			}
			StartCoroutine(OpenLootBox(0f));
		}

		/// <summary>
		/// Reveal sequence: it pauses the box's tween, waits delay plus 0.7 s, plays the opening
		/// animation and waits 2 s. Then, every 0.3 s, it rolls, shows and claims one item per
		/// open, and shows the close button 1 s later. Ten opens take about 6.7 s.
		/// </summary>
		private IEnumerator OpenLootBox(float delay)
		{
			if (_dotTweenVisual == null)
			{
				_dotTweenVisual = imgLootBoxOpen.gameObject.GetComponent<DOTweenVisualManager>();
			}
			if (_dotTweenVisual != null)
			{
				_dotTweenVisual.DOPause();
				_dotTweenVisual.enabled = false;
			}
			yield return new WaitForSeconds(delay);
			btnClose.gameObject.SetActive(value: false);
			for (int i = 0; i < listItemRevice.Length; i++)
			{
				listItemRevice[i].gameObject.SetActive(value: false);
			}
			yield return new WaitForSeconds(0.7f);
			_ = GameDataManager.GetInstance().playerData._playerdata;
			openLootBoxObj.SetActive(value: true);
			imgLootBoxOpen.transform.localScale = new Vector3(1f, 1f, 1f);
			imgLootBoxOpen.transform.position = lootBoxItemUI.transform.position;
			_lootBoxOpenAnim.Play("OpenLootBoxAnim");
			yield return new WaitForSeconds(2f);
			for (int j = 0; j < numbLootBoxOpen; j++)
			{
				TreasureItemModel treasureItemModel ;
				if (lootBoxTutorial)
				{
					treasureItemModel = curLootBox.GetItemLootBoxTutorial();
				}
				else
				{
					treasureItemModel = curLootBox.GetItemLootBox();
				}
				listItemRevice[j].SetLootBoxData(treasureItemModel, 3);
				listItemRevice[j].gameObject.SetActive(value: true);
				SoundManager.GetInstance().PlaySound(SoundManager.OpenBox);
				// Each item is granted when it appears, so a reveal cut short leaves only the
				// items shown so far claimed.
				GameItemManager.GetInstance().ClaimTreasureItem(treasureItemModel);
				Canvas.ForceUpdateCanvases();
				yield return new WaitForSeconds(0.3f);
			}
			if (ListItemRecipeUI.Instance != null)
			{
				ListItemRecipeUI.Instance.ReloadItem();
			}
			yield return new WaitForSeconds(1f);
			btnClose.gameObject.SetActive(value: true);
		}

		/// <summary>
		/// Opens one box with tutorial rolls at no cost, using whichever curLootBox was last set.
		/// </summary>
		public void OpenLootboxTutorial()
		{
			if (!lootBoxTutorial)
			{
				numbLootBoxOpen = 1;
				lootBoxTutorial = true;
				StartCoroutine(OpenLootBox(0f));
			}
		}

		/// <summary>
		/// One-item reveal with no charge; quest progress is recorded now, but the daily free count
		/// is only reduced when the reward view closes.
		/// </summary>
		public void OpenFreeLootBox()
		{
			isOpenFreelootbox = true;
			numbLootBoxOpen = 1;
			StartCoroutine(OpenLootBox(0f));
			PlayerManager.GetInstance().SaveCurrentChestQuest((int)lootBoxItemUI.GetTreasureInfo().treasureType, numbLootBoxOpen);
		}

		/// <summary>
		/// Settles free and tutorial opens when the reward view closes. A free open lowers the coin
		/// or gem free-box counter, stores the local time as a string, saves, and reloads the
		/// free-box UI. A tutorial open closes the popup and shows the castle popup. Both flags end
		/// up false.
		/// </summary>
		public void ClosePopupReward()
		{
			if (isOpenFreelootbox)
			{
				PlayerDataModel playerdata = GameDataManager.GetInstance().playerData._playerdata;
				GamePopupController.GetInstance().ClosePopup();
				if (_lootBoxFree.lootBoxType == LootBoxFreeUI.LootBoxFreeType.Coins)
				{
					playerdata.coinLootBox--;
					playerdata.timeCoinLootBoxOpen = DateTime.Now.ToString();
				}
				else
				{
					playerdata.gemLootBox--;
					playerdata.timeGemLootBoxOpen = DateTime.Now.ToString();
				}
				PlayerManager.GetInstance().SavePlayerData();
				_lootBoxFree.ReloadData();
			}
			isOpenFreelootbox = false;
			if (lootBoxTutorial)
			{
				GamePopupController.GetInstance().ClosePopup();
				GamePopupController.GetInstance().ShowPopupCastle();
			}
			lootBoxTutorial = false;
		}
	}
}
