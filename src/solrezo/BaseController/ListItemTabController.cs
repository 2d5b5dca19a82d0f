/*
 * Routes item-tab changes to whichever item list is on screen. GetCurrentTab picks the first
 * active list, and the three equip methods use it to put the previously worn item back into view
 * and take the newly worn one out.
 */
using UnityEngine;
using solrezo.Items;
using solrezo.DataManager;
using solrezo.ui;

namespace solrezo.BaseController
{
    public class ListItemTabController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, not Awake, so it stays unset until this component's first Start has
        /// run.
        /// </summary>
        public static ListItemTabController instance;

        [SerializeField] private ListItemUIController listItemWeapon;
        [SerializeField] private ListItemUIController listItemArmor;
        [SerializeField] private ListItemUIController listItemArtifact;
        [SerializeField] private ListItemUIController listItemMetarial;
        [SerializeField] private ListItemUIController listItemAll;
        [SerializeField] private ListItemUIController listItemMaterial;
        // Start is called before the first frame update
        void Start()
        {
            instance = this;
        }

        /// <summary>
        /// Checks lists in a fixed order (weapon, armor, artifact, all, then listItemMetarial) and
        /// returns the first whose object is active, or null when none is.
        /// </summary>
        public ListItemUIController GetCurrentTab()
        {
            if (listItemWeapon.gameObject.activeSelf)
            {
                return listItemWeapon;
            }
            else if (listItemArmor.gameObject.activeSelf)
            {
                return listItemArmor;
            }
            else if (listItemArtifact.gameObject.activeSelf)
            {
                return listItemArtifact;
            }
            else if (listItemAll.gameObject.activeSelf)
            {
                return listItemAll;
            }
            else if (listItemMetarial.gameObject.activeSelf)
            {
                return listItemMetarial;
            }
            else
                return null;
        }

        /// <summary>
        /// Adds curItem before removing equipItem. On unequip equipItem is null and RemoveItem
        /// skips it; when equipping into an empty slot curItem is null and AddNewItem skips it. The
        /// armor and artifact versions below behave the same.
        /// </summary>
        public void EquipItemWeapon(ItemModel equipItem, ItemModel curItem)
        {
            ListItemUIController _itemList = GetCurrentTab();
            if(_itemList != null)
            {
                _itemList.AddNewItem(curItem);
                _itemList.RemoveItem(equipItem);
            }
        }

        public void EquipItemArmor(ItemModel equipItem, ItemModel curItem)
        {
            ListItemUIController _itemList = GetCurrentTab();
            if (_itemList != null)
            {
                _itemList.AddNewItem(curItem);
                _itemList.RemoveItem(equipItem);
            }
        }

        public void EquipItemArtifact(ItemModel equipItem, ItemModel curItem)
        {
            ListItemUIController _itemList = GetCurrentTab();
            if (_itemList != null)
            {
                _itemList.AddNewItem(curItem);
                _itemList.RemoveItem(equipItem);
            }
        }

        /// <summary>
        /// Each list reloads only if it is currently enabled; inactive lists rebuild from data when
        /// they are next enabled.
        /// </summary>
        public void ReloadItemList()
        {
            listItemWeapon.ReloadListItem();
            listItemArmor.ReloadListItem();
            listItemArtifact.ReloadListItem();
            listItemMetarial.ReloadListItem();
            listItemAll.ReloadListItem();
            listItemMaterial.ReloadListItem();
        }
    }
}
