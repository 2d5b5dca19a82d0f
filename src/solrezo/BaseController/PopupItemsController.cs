/*
 * Switches between three item-detail panels and opens the upgrade popup. Each show method first
 * sets a fixed mix of panels active or inactive, then fills the visible ones through their
 * ItemDetailUIController. The comparison view uses both the select panel and the equip panel.
 */
using solrezo.Items;
using UnityEngine;
namespace solrezo.BaseController
{
	public class PopupItemsController : SingletonClass<PopupItemsController>
	{
		[SerializeField]
		private GameObject itemDetail;

		[SerializeField]
		private GameObject itemDetailEquip;

		[SerializeField]
		private GameObject itemDetailSelect;

		[SerializeField]
		private ItemUpgradeController itemUpgradeController;

		public void showItemDetail(ItemModel _item)
		{
			itemDetail.SetActive(value: true);
			itemDetailSelect.SetActive(value: false);
			itemDetailEquip.SetActive(value: false);
			itemDetail.GetComponent<ItemDetailUIController>().SetItemDetail(_item);
		}

		public void showItemEquipDetail(ItemModel _item)
		{
			itemDetail.SetActive(value: false);
			itemDetailSelect.SetActive(value: false);
			itemDetailEquip.SetActive(value: true);
			itemDetailEquip.GetComponent<ItemDetailUIController>().SetItemDetail(_item);
		}

		public void showItemDetailWithCurEquip(ItemModel curItem, ItemModel equipItem)
		{
			itemDetail.SetActive(value: false);
			itemDetailSelect.SetActive(value: true);
			itemDetailEquip.SetActive(value: true);
			// The select panel gets both the chosen and the equipped item, while the equip panel
			// shows only the equipped one.
			itemDetailSelect.GetComponent<ItemDetailUIController>().SetItemDetail(curItem, equipItem);
			itemDetailEquip.GetComponent<ItemDetailUIController>().SetItemDetail(equipItem);
		}

		public void UpgradeItem(ItemModel itemUpgrade, ItemDetailUIController itemDetail)
		{
			// The upgrade object is activated before its popup is shown and given the item and the
			// calling detail panel.
			itemUpgradeController.gameObject.SetActive(value: true);
			itemUpgradeController.GetComponent<PopupController>().ShowPopup();
			itemUpgradeController.SetItemDetail(itemUpgrade, itemDetail);
		}
	}
}
