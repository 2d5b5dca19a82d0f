/*
 * Runs the black market screen: it keeps a rotating set of items drawn at random from the model's
 * item list, saves the chosen IDs and the opening time through BlackMarketManager, and counts down
 * to an automatic refresh. OnEnable uses the time elapsed since opening to choose between
 * restoring the saved list and drawing a new one, then starts the CounterTimerReset coroutine.
 * listItemsRemain is the pool of items not on display and listCurItem holds the displayed ones.
 * LoadListNewBlackMarket, UnlockNewSlot and ResetItemAfterBuy draw from the pool, keep both lists
 * and the saved '#'-joined ID string in step, and save. Paid resets raise the cost geometrically
 * until the timer clears the count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using solrezo;
using solrezo.DataManager;
using solrezo.model;
using UnityEngine;
using UnityEngine.UI;
using solrezo.BaseController;
using Random = UnityEngine.Random;

public class BlackMarket : MonoBehaviour
{
	[SerializeField]
	private Text lblResetTime;

	[SerializeField]
	private Text lblResetCost;

	[SerializeField]
	private GameObject listItemUI;

	[SerializeField]
	private float _timeCounterReset = -1f;

	[SerializeField]
	private List<ItemBlackMarketUI> listItemBlackMarketUI = new List<ItemBlackMarketUI>();

	private BlackMarketDBModel _blackmarketDBModel;

	private BlackMarketModel blackMarketModel;

	/// <summary>
	/// Items not currently offered; each draw removes its item from here, so one item cannot fill
	/// two slots in the same list.
	/// </summary>
	private List<BlackMarketItemModel> listItemsRemain = new List<BlackMarketItemModel>();

	private List<BlackMarketItemModel> listCurItem = new List<BlackMarketItemModel>();

	/// <summary>
	/// Set once the saved list has been restored, so re-enabling the component keeps the items
	/// already on screen instead of rebuilding them.
	/// </summary>
	private bool isLoadListItem;

	/// <summary>
	/// Holds the running countdown so it can be stopped before a new one is started.
	/// </summary>
	private IEnumerator _counterTimer;

	private void OnEnable()
	{
		_blackmarketDBModel = BlackMarketManager.GetInstance().blackmarketDBModel;
		blackMarketModel = BlackMarketManager.GetInstance().blackMarketModel;
		// With no stored opening time, a fresh period starts with zero paid resets.
		if (_blackmarketDBModel.openTime == null || _blackmarketDBModel.openTime.Length == 0)
		{
			_blackmarketDBModel.openTime = DateTime.Now.ToString();
			_timeCounterReset = blackMarketModel.resetTime;
			_blackmarketDBModel.numbReset = 0;
			BlackMarketManager.GetInstance().SaveBlackMarketDBModel(_blackmarketDBModel);
			LoadListNewBlackMarket();
			if (_counterTimer != null)
			{
				StopCoroutine(_counterTimer);
			}
			_counterTimer = CounterTimerReset();
			StartCoroutine(_counterTimer);
		}
		else
		{
			// Remaining time is the reset period minus the seconds elapsed since openTime; for
			// example, resetTime 3600 opened 1000 s ago leaves 2600.
			_timeCounterReset = blackMarketModel.resetTime - (float)(DateTime.Now - DateTime.Parse(_blackmarketDBModel.openTime)).TotalSeconds;
			if (_timeCounterReset <= 0f)
			{
				_timeCounterReset = blackMarketModel.resetTime;
				_blackmarketDBModel.openTime = DateTime.Now.ToString();
				_blackmarketDBModel.numbReset = 0;
				// LoadListNewBlackMarket saves the model, which also stores the openTime and reset
				// count set just above.
				LoadListNewBlackMarket();
			}
			else if (!isLoadListItem)
			{
				isLoadListItem = true;
				LoadListSaveBlackMarket();
			}
			if (_counterTimer != null)
			{
				StopCoroutine(_counterTimer);
			}
			_counterTimer = CounterTimerReset();
			StartCoroutine(_counterTimer);
		}
		// Reset cost grows geometrically with paid resets and is truncated to int: resetCost 20,
		// nextResetCost 1.5 and numbReset 3 give 20 × 3.375 = 67.5, shown as 67.
		int num = (int)(blackMarketModel.resetCost * Math.Pow(blackMarketModel.nextResetCost, _blackmarketDBModel.numbReset));
		lblResetCost.text = num.ToString();
	}

	/// <summary>
	/// Ticks once a second and updates the label after each wait, so the label keeps its previous
	/// text until the first second has passed.
	/// </summary>
	private IEnumerator CounterTimerReset()
	{
		while (_timeCounterReset > 0f)
		{
			yield return new WaitForSeconds(1f);
			_timeCounterReset -= 1f;
			lblResetTime.text = "Reset in " + GameDataManager.GetInstance().ForMatTimeCounter((int)_timeCounterReset);
			// On expiry the period restarts: paid resets are cleared, the model is saved, the list
			// is redrawn, the cost label is refreshed, and this countdown is replaced by one over
			// the full resetTime.
			if (_timeCounterReset <= 0f)
			{
				_blackmarketDBModel.openTime = DateTime.Now.ToString();
				_blackmarketDBModel.numbReset = 0;
				_timeCounterReset = blackMarketModel.resetTime;
				BlackMarketManager.GetInstance().SaveBlackMarketDBModel(_blackmarketDBModel);
				LoadListNewBlackMarket();
				int num = (int)(blackMarketModel.resetCost * Math.Pow(blackMarketModel.nextResetCost, _blackmarketDBModel.numbReset));
				lblResetCost.text = num.ToString();
				if (_counterTimer != null)
				{
					StopCoroutine(_counterTimer);
				}
				_counterTimer = CounterTimerReset();
				StartCoroutine(_counterTimer);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Returns true when the item grants a main hero the player already has, or an ally hero whose
	/// ID is a key in listAllyHeroesDB; any other item type returns false.
	/// </summary>
	private bool CheckHeroOwner(BlackMarketItemModel _item)
	{
		BonusItems items = _item.items;
		if (items.bonusItemTypes == BonusItems.BonusItemType.MainHero)
		{
			if (PlayerManager.GetInstance().GetMainHeroWithID(items.itemID) != null)
			{
				return true;
			}
		}
		else if (items.bonusItemTypes == BonusItems.BonusItemType.AllyHero && GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(items.itemID))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Draws defaultSlot + slotExpand items (for example 4 + 2 = 6), binds each to a UI slot in
	/// order and rebuilds listItemID from scratch.
	/// </summary>
	private void LoadListNewBlackMarket()
	{
		int num = blackMarketModel.defaultSlot + _blackmarketDBModel.slotExpand;
		listItemsRemain.Clear();
		// The pool is refilled from the full model list on each call, so items bought or shown
		// earlier become eligible again.
		listItemsRemain.AddRange(blackMarketModel.listItems);
		_blackmarketDBModel.listItemID = "";
		listCurItem.Clear();
		for (int i = 0; i < num; i++)
		{
			BlackMarketItemModel randomBlackMakretItem = GetRandomBlackMakretItem(listItemsRemain);
			if (randomBlackMakretItem.coins > 0)
			{
				// Random.Range with int arguments excludes the upper bound, so it returns 1 to 9
				// and only 3, 6 and 9 pass: a one-in-three chance that a coin-priced item is
				// marked coinsOnly.
				randomBlackMakretItem.coinsOnly = Random.Range(1, 10) % 3 == 0;
			}
			listItemsRemain.Remove(randomBlackMakretItem);
			listCurItem.Add(randomBlackMakretItem);
			// The saved format joins IDs with '#' and appends '_1' to coinsOnly items, for example
			// '12#7_1#30'; LoadListSaveBlackMarket parses this format back.
			if (_blackmarketDBModel.listItemID.Length == 0)
			{
				if (randomBlackMakretItem.coinsOnly)
				{
					_blackmarketDBModel.listItemID = randomBlackMakretItem.itemID + "_1";
				}
				else
				{
					_blackmarketDBModel.listItemID = randomBlackMakretItem.itemID.ToString();
				}
			}
			else if (randomBlackMakretItem.coinsOnly)
			{
				BlackMarketDBModel blackmarketDBModel = _blackmarketDBModel;
				blackmarketDBModel.listItemID = blackmarketDBModel.listItemID + "#" + randomBlackMakretItem.itemID + "_1";
			}
			else
			{
				BlackMarketDBModel blackmarketDBModel = _blackmarketDBModel;
				blackmarketDBModel.listItemID = blackmarketDBModel.listItemID + "#" + randomBlackMakretItem.itemID;
			}
			if (i < listItemBlackMarketUI.Count)
			{
				listItemBlackMarketUI[i].gameObject.SetActive(value: true);
				listItemBlackMarketUI[i].SetBlackMarketItem(randomBlackMakretItem);
				continue;
			}
			// When there are more items than slots, slot 0 is cloned as a template, so the
			// serialized list needs at least one entry.
			GameObject obj = UnityEngine.Object.Instantiate(listItemBlackMarketUI[0].gameObject);
			obj.transform.SetParent(listItemUI.transform);
			// SetParent keeps the world transform by default, which can change the local scale, so
			// the scale is reset to 1.
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			listItemBlackMarketUI.Add(obj.GetComponent<ItemBlackMarketUI>());
			listItemBlackMarketUI[i].gameObject.SetActive(value: true);
			listItemBlackMarketUI[i].SetBlackMarketItem(randomBlackMakretItem);
		}
		// While more expansions remain, the slot right after the items shows the add-slot entry
		// and every slot beyond it is hidden.
		if (blackMarketModel.slotExpand > _blackmarketDBModel.slotExpand)
		{
			listItemBlackMarketUI[num].gameObject.SetActive(value: true);
			listItemBlackMarketUI[num].SetAddSlot(blackMarketModel, _blackmarketDBModel);
			for (int j = num + 1; j < listItemBlackMarketUI.Count; j++)
			{
				listItemBlackMarketUI[j].gameObject.SetActive(value: false);
			}
		}
		else
		{
			for (int k = num; k < listItemBlackMarketUI.Count; k++)
			{
				listItemBlackMarketUI[k].gameObject.SetActive(value: false);
			}
		}
		BlackMarketManager.GetInstance().SaveBlackMarketDBModel(_blackmarketDBModel);
	}

	/// <summary>
	/// Rebuilds the displayed list from the saved listItemID string, looking each ID up in a
	/// freshly filled pool.
	/// </summary>
	private void LoadListSaveBlackMarket()
	{
		int num = blackMarketModel.defaultSlot + _blackmarketDBModel.slotExpand;
		listItemsRemain.Clear();
		listItemsRemain.AddRange(blackMarketModel.listItems);
		string[] array = _blackmarketDBModel.listItemID.Split('#');
		for (int i = 0; i < array.Length; i++)
		{
			int result = 0;
			bool coinsOnly = false;
			// An underscore marks a coinsOnly entry, and only the part before it is parsed;
			// int.Parse throws on an entry that is empty or not an integer.
			if (array[i].Contains("_"))
			{
				result = int.Parse(array[i].Split('_')[0]);
				coinsOnly = true;
			}
			else
			{
				result = int.Parse(array[i]);
			}
			BlackMarketItemModel blackItemWithID = GetBlackItemWithID(result);
			// The lookup searches only the pool, and each found item is removed from it, so an ID
			// no longer in the model or repeated in the string returns null. The whole list is
			// then redrawn, and LoadListNewBlackMarket clears the partly filled listCurItem.
			if (blackItemWithID == null)
			{
				_timeCounterReset = blackMarketModel.resetTime;
				_blackmarketDBModel.openTime = DateTime.Now.ToString();
				_blackmarketDBModel.numbReset = 0;
				LoadListNewBlackMarket();
				return;
			}
			blackItemWithID.coinsOnly = coinsOnly;
			listItemsRemain.Remove(blackItemWithID);
			listCurItem.Add(blackItemWithID);
			if (i < listItemBlackMarketUI.Count)
			{
				listItemBlackMarketUI[i].gameObject.SetActive(value: true);
				listItemBlackMarketUI[i].SetBlackMarketItem(blackItemWithID);
				continue;
			}
			GameObject obj = UnityEngine.Object.Instantiate(listItemBlackMarketUI[0].gameObject);
			obj.transform.SetParent(listItemUI.transform);
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			listItemBlackMarketUI.Add(obj.GetComponent<ItemBlackMarketUI>());
			listItemBlackMarketUI[i].gameObject.SetActive(value: true);
			listItemBlackMarketUI[i].SetBlackMarketItem(blackItemWithID);
		}
		// Slot visibility uses defaultSlot + slotExpand, not the number of parsed entries.
		if (blackMarketModel.slotExpand > _blackmarketDBModel.slotExpand)
		{
			listItemBlackMarketUI[num].gameObject.SetActive(value: true);
			listItemBlackMarketUI[num].SetAddSlot(blackMarketModel, _blackmarketDBModel);
			for (int j = num + 1; j < listItemBlackMarketUI.Count; j++)
			{
				listItemBlackMarketUI[j].gameObject.SetActive(value: false);
			}
		}
		else
		{
			for (int k = num; k < listItemBlackMarketUI.Count; k++)
			{
				listItemBlackMarketUI[k].gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Picks a uniform random index and re-rolls while the item has neither a coin nor a gem price,
	/// so free items are never returned; the list must hold at least one priced item.
	/// </summary>
	public BlackMarketItemModel GetRandomBlackMakretItem(List<BlackMarketItemModel> listItems)
	{
		int index = Random.Range(0, listItems.Count);
		BlackMarketItemModel blackMarketItemModel = listItems[index];
		while (blackMarketItemModel.coins == 0 && blackMarketItemModel.gem == 0)
		{
			index = Random.Range(0, listItems.Count);
			blackMarketItemModel = listItems[index];
		}
		return listItems[index];
	}

	/// <summary>
	/// Searches only listItemsRemain, so items already on display are not found; returns null when
	/// there is no match.
	/// </summary>
	public BlackMarketItemModel GetBlackItemWithID(int itemID)
	{
		for (int i = 0; i < listItemsRemain.Count; i++)
		{
			if (listItemsRemain[i].itemID == itemID)
			{
				return listItemsRemain[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Charges the current cost, then increments numbReset so the label shows the next, higher
	/// cost; with resetCost 20 and nextResetCost 2, the first reset costs 20 and the label then
	/// shows 40.
	/// </summary>
	public void ResetBlackMarketAction()
	{
		int num = (int)(blackMarketModel.resetCost * Math.Pow(blackMarketModel.nextResetCost, _blackmarketDBModel.numbReset));
		PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
		// If the player lacks the diamonds, an alert is shown and the list, count and balance stay
		// unchanged.
		if (_playerdata.diamond < num)
		{
			MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
			return;
		}
		_playerdata.DecreaseDiamond(num, Solrezo.DK.UI.CurrencyDestination.BlackMarket);
		PlayerManager.GetInstance().SavePlayerData();
		if (PlayerController.Instance != null)
		{
			PlayerController.Instance.UpdatePlayerData();
		}
		_blackmarketDBModel.numbReset++;
		num = (int)(blackMarketModel.resetCost * Math.Pow(blackMarketModel.nextResetCost, _blackmarketDBModel.numbReset));
		// The save inside LoadListNewBlackMarket also stores the incremented numbReset.
		LoadListNewBlackMarket();
		lblResetCost.text = num.ToString();
		SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem, 1f);
	}

	/// <summary>
	/// Fills the slot at index defaultSlot + slotExpand - 1 with a new draw, so slotExpand must
	/// already count the new slot when this runs; the other displayed items stay as they are.
	/// </summary>
	public void UnlockNewSlot()
	{
		BlackMarketItemModel randomBlackMakretItem = GetRandomBlackMakretItem(listItemsRemain);
		if (randomBlackMakretItem.coins > 0)
		{
			randomBlackMakretItem.coinsOnly = Random.Range(1, 10) % 3 == 0;
		}
		listItemsRemain.Remove(randomBlackMakretItem);
		listCurItem.Add(randomBlackMakretItem);
		int num = blackMarketModel.defaultSlot + _blackmarketDBModel.slotExpand;
		if (_blackmarketDBModel.listItemID.Length == 0)
		{
			_blackmarketDBModel.listItemID = randomBlackMakretItem.itemID.ToString();
		}
		else
		{
			BlackMarketDBModel blackmarketDBModel = _blackmarketDBModel;
			blackmarketDBModel.listItemID = blackmarketDBModel.listItemID + "#" + randomBlackMakretItem.itemID;
		}
		if (num - 1 < listItemBlackMarketUI.Count)
		{
			listItemBlackMarketUI[num - 1].gameObject.SetActive(value: true);
			listItemBlackMarketUI[num - 1].SetBlackMarketItem(randomBlackMakretItem);
		}
		else
		{
			GameObject obj = UnityEngine.Object.Instantiate(listItemBlackMarketUI[0].gameObject);
			obj.transform.SetParent(listItemUI.transform);
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			listItemBlackMarketUI.Add(obj.GetComponent<ItemBlackMarketUI>());
			listItemBlackMarketUI[num - 1].gameObject.SetActive(value: true);
			listItemBlackMarketUI[num - 1].SetBlackMarketItem(randomBlackMakretItem);
		}
		// Re-evaluated with the updated count: the add-slot entry moves to the next index, or is
		// hidden once the cap is reached.
		if (blackMarketModel.slotExpand > _blackmarketDBModel.slotExpand)
		{
			listItemBlackMarketUI[num].gameObject.SetActive(value: true);
			listItemBlackMarketUI[num].SetAddSlot(blackMarketModel, _blackmarketDBModel);
			for (int i = num + 1; i < listItemBlackMarketUI.Count; i++)
			{
				listItemBlackMarketUI[i].gameObject.SetActive(value: false);
			}
		}
		else
		{
			for (int j = num; j < listItemBlackMarketUI.Count; j++)
			{
				listItemBlackMarketUI[j].gameObject.SetActive(value: false);
			}
		}
		BlackMarketManager.GetInstance().SaveBlackMarketDBModel(_blackmarketDBModel);
	}

	/// <summary>
	/// Swaps a bought item for a new draw from the pool; the bought item is not returned to the
	/// pool, so it cannot reappear until the next full redraw.
	/// </summary>
	public BlackMarketItemModel ResetItemAfterBuy(BlackMarketItemModel oldItem)
	{
		BlackMarketItemModel randomBlackMakretItem = GetRandomBlackMakretItem(listItemsRemain);
		if (randomBlackMakretItem.coins > 0)
		{
			randomBlackMakretItem.coinsOnly = Random.Range(1, 10) % 3 == 0;
		}
		listItemsRemain.Remove(randomBlackMakretItem);
		listCurItem.Remove(oldItem);
		listCurItem.Add(randomBlackMakretItem);
		_blackmarketDBModel.listItemID = "";
		// Rebuilds the saved string in listCurItem order, in which the new item sits last.
		for (int i = 0; i < listCurItem.Count; i++)
		{
			randomBlackMakretItem = listCurItem[i];
			if (_blackmarketDBModel.listItemID.Length == 0)
			{
				if (randomBlackMakretItem.coinsOnly)
				{
					_blackmarketDBModel.listItemID = randomBlackMakretItem.itemID + "_1";
				}
				else
				{
					_blackmarketDBModel.listItemID = randomBlackMakretItem.itemID.ToString();
				}
			}
			else if (randomBlackMakretItem.coinsOnly)
			{
				BlackMarketDBModel blackmarketDBModel = _blackmarketDBModel;
				blackmarketDBModel.listItemID = blackmarketDBModel.listItemID + "#" + randomBlackMakretItem.itemID + "_1";
			}
			else
			{
				BlackMarketDBModel blackmarketDBModel = _blackmarketDBModel;
				blackmarketDBModel.listItemID = blackmarketDBModel.listItemID + "#" + randomBlackMakretItem.itemID;
			}
		}
		BlackMarketManager.GetInstance().SaveBlackMarketDBModel(_blackmarketDBModel);
		// After the loop this variable holds the last entry of listCurItem, which is the newly
		// drawn item.
		return randomBlackMakretItem;
	}
}
