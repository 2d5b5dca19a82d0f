/*
 * Draws one equipment slot. The slot holds its item in itemEquip and shows that item's sprite,
 * level and rarity art, or falls back to the index-0 rarity art with a hidden sprite when it is
 * empty. EquipItem swaps the item in the slot and also writes the equip flags of the old and new
 * items into the player's item records through PlayerManager.SaveItems. EquipItem2 sets the slot
 * and the in-memory flag without saving. ReloadItemData refreshes the level text, and SelectItem
 * sends the slot's item to whichever hero screen is live.
 */
using solrezo.DataManager;
using solrezo.Items;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class ItemEquipController : MonoBehaviour
    {
        [SerializeField]
        private Image _imgBg;
        [SerializeField]
        private Image imgBoder;
        [SerializeField]
        private Image imgItem;
        [SerializeField]
        private Text lblLevel;
        [SerializeField]
        private ItemType itemType;
        /// <summary>
        /// Null means the slot is empty. The methods below test this field to choose between the
        /// item visuals and the empty look.
        /// </summary>
        private ItemModel itemEquip;

        public ItemModel GetItemEquip() {
            return itemEquip;
        }
        /// <summary>
        /// Acts only when the slot is already empty: it restores the empty visuals and never clears
        /// itemEquip itself.
        /// </summary>
        public void ResetItem()
        {
            if (itemEquip == null)
            {
                imgItem.enabled = false;
                lblLevel.text = "";
                if (_imgBg != null)
                {
                    _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[0];
                }
                if (imgBoder != null)
                {
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[0];
                    imgBoder.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Fills the slot and marks the item equipped in memory only. It neither persists anything
        /// nor clears the flag of the item it replaces.
        /// </summary>
        public void EquipItem2(ItemModel _items) {

            itemEquip = _items;
            if (_items != null) {
                imgItem.sprite = GamePrefabsManager.GetInstance().GetItemSprite(_items);
                imgItem.enabled = true;
                itemEquip.equip = 1;
                lblLevel.text = "lv " + itemEquip.level;
                if (_imgBg != null)
                {
                    _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)_items.gameItemType];
                }
                if (imgBoder != null)
                {
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)_items.gameItemType];
                    imgBoder.color = Color.white;
                }
            }
            else
            {
                imgItem.enabled = false;
                lblLevel.text = "";
                if (_imgBg != null)
                {
                    _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[0];
                }
                if (imgBoder != null)
                {
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[0];
                    imgBoder.color = Color.white;
                }

            }
        }

        /// <summary>
        /// Only the level label is refreshed for a filled slot; the sprite and rarity art are left
        /// as they were.
        /// </summary>
        public void ReloadItemData()
        {
            if (itemEquip != null)
            {
                lblLevel.text = "lv " + itemEquip.level;
            }
            else
            {
                imgItem.enabled = false;
                lblLevel.text = "";
                if (_imgBg != null)
                {
                    _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[0];
                }
                if (imgBoder != null)
                {
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[0];
                    imgBoder.color = Color.white;
                }
            }
        }

        /// <summary>
        /// The previous item is marked unequipped and saved before the new one is assigned, so
        /// swapping A for B stores A with equip 0 and then B with equip 1. counterID indexes the
        /// item record in listAllItemsDB. Passing null empties the slot after releasing the old
        /// item.
        /// </summary>
        public void EquipItem(ItemModel _items)
        {
            if (itemEquip != null)
            {
                itemEquip.equip = 0;
                //save data

                ItemsDBModel itemDBCur = GameDataManager.GetInstance().playerData.listAllItemsDB[itemEquip.counterID];
                itemDBCur.equip = 0;
                PlayerManager.GetInstance().SaveItems(itemDBCur);
            }
            itemEquip = _items;
            if (_items != null)
            {
                imgItem.sprite = GamePrefabsManager.GetInstance().GetItemSprite(_items);
                imgItem.enabled = true;
                itemEquip.equip = 1;
                // Both the in-memory model and its stored record are set to equip 1 before saving,
                // keeping the two in step.
                ItemsDBModel itemDB = GameDataManager.GetInstance().playerData.listAllItemsDB[_items.counterID];
                itemDB.equip = 1;
                PlayerManager.GetInstance().SaveItems(itemDB);
                lblLevel.text = "lv " + itemEquip.level;
                if (_imgBg != null)
                {
                    _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)_items.gameItemType];
                }
                if (imgBoder != null)
                {
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)_items.gameItemType];
                    imgBoder.color = Color.white;
                }
            }
            else
            {
                lblLevel.text = "";
                imgItem.enabled = false;
                if (_imgBg != null)
                {
                    _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[0];
                }
                if (imgBoder != null)
                {
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[0];
                    imgBoder.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Does nothing for an empty slot. ListHeroesController takes priority over
        /// AlliesDetailControl.
        /// </summary>
        public void SelectItem()
        {
            if (itemEquip != null)
            {
                if (ListHeroesController.Instance != null)
                {
                    ListHeroesController.Instance.SelectItem(itemEquip);
                }
                else if (AlliesDetailControl.Instance != null)
                {
                    AlliesDetailControl.Instance.SelectItem(itemEquip);
                }
            }
        }

    }
}
