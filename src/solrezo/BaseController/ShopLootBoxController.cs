/*
 * Fills the loot box shop on start. The first two boxes from LootBoxManager feed the free coin and
 * gem offers, which are visible only while internet is available, so the list needs at least two
 * boxes. Every box also fills the paid slots in order, surplus boxes are skipped, and unused slots
 * are hidden. For example, 5 boxes and 7 slots show slots 0–4 and hide 5 and 6.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.DataManager;
using solrezo.model;
using solrezo.UI;
using UnityEngine;
using UnityEngine.UI;
namespace solrezo.BaseController
{
	public class ShopLootBoxController : MonoBehaviour
	{
		[SerializeField]
		private LootBoxItemUI[] listLootboxItemUI;

		[SerializeField]
		private LootBoxFreeUI freeCoinLootBox;

		[SerializeField]
		private LootBoxFreeUI freeGemLootBox;

		private void Start()
		{
			ListTreaSureModelSave listLootBoxes = LootBoxManager.GetInstance().GetListLootBoxes();
			freeCoinLootBox.SetLootBoxData(listLootBoxes.listTreaSureModel[0]);
			freeGemLootBox.SetLootBoxData(listLootBoxes.listTreaSureModel[1]);
			freeCoinLootBox.gameObject.SetActive(MPHelper.checkInternetAvail());
			freeGemLootBox.gameObject.SetActive(MPHelper.checkInternetAvail());
			for (int i = 0; i < listLootBoxes.listTreaSureModel.Count; i++)
			{
				if (i < listLootboxItemUI.Length)
				{
					listLootboxItemUI[i].SetLootBoxData(listLootBoxes.listTreaSureModel[i]);
					listLootboxItemUI[i].gameObject.SetActive(value: true);
				}
			}
			for (int j = listLootBoxes.listTreaSureModel.Count; j < listLootboxItemUI.Length; j++)
			{
				listLootboxItemUI[j].gameObject.SetActive(value: false);
			}
		}

		private IEnumerator DisableUI()
		{
			yield return new WaitForSeconds(0.5f);
			listLootboxItemUI[0].transform.parent.GetComponent<ContentSizeFitter>().enabled = false;
			listLootboxItemUI[0].transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
		}
	}
}
