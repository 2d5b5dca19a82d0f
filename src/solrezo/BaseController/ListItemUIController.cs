/*
 * Shows one item list as a grid of item cells. On enable it picks a stored item list by heroType,
 * shows a cell for each item that is unequipped with a positive count, and hides the rest. Cells
 * are kept in a dictionary keyed by counterID and reused across reloads. AddNewItem and RemoveItem
 * let other code change single cells without a full reload. isActive mirrors whether the component
 * is enabled and gates both reloads and single-cell changes.
 */
using System.Collections.Generic;
using UnityEngine;
using solrezo.ui;
using solrezo.Items;
using solrezo.DataManager;

namespace solrezo.BaseController
{
    public class ListItemUIController : MonoBehaviour
    {
        [SerializeField] public GameObject listItemUI;
        [SerializeField] private GameObject itemPrefabs;
        [SerializeField] private ItemType itemType;

        [SerializeField] private CharacterType heroType;

        List<ItemModel> listItemModel = new List<ItemModel>();
        /// <summary>
        /// Maps each item counterID to its cell. An entry can outlive its object, and LoadListItem
        /// drops an entry whose object has been destroyed.
        /// </summary>
        Dictionary<int, GameObject> listItemsCell = new Dictionary<int, GameObject>();

        bool isActive = false;
        /// <summary>
        /// isActive is set after loading, so it is still false during the first LoadListItem, which
        /// does not read it.
        /// </summary>
        private void OnEnable()
        {
            LoadListItem();
            isActive = true;
        }

        private void OnDisable()
        {
            isActive = false;
        }

        public void ReloadListItem()
        {
            if (isActive)
            {
                LoadListItem();
            }
        }

        void LoadListItem()
        {
            // Starts from a fresh empty list, so a heroType outside the five cases leaves nothing
            // to show.
            listItemModel = null;
            listItemModel = new List<ItemModel>();
            switch (heroType)
            {
                case CharacterType.Archer:
                    listItemModel = GameDataManager.GetInstance().playerData.listItemArcherModel.listItemModel;
                    break;
                case CharacterType.Knight:
                    listItemModel = GameDataManager.GetInstance().playerData.listItemKnightModel.listItemModel;
                    break;
                case CharacterType.Magic:
                    listItemModel = GameDataManager.GetInstance().playerData.listItemMageModel.listItemModel;
                    break;
                case CharacterType.All:
                    listItemModel = GameDataManager.GetInstance().playerData.listItemAllModel.listItemModel;
                    break;
                case CharacterType.Material:
                    listItemModel = GameDataManager.GetInstance().playerData.listItemMaterialModel.listItemModel;
                    break;
            }

            for (int i = 0; i < listItemModel.Count; i++)
            {
                // An item is shown only when equip is 0 and numb is above 0. An unequipped item
                // whose numb has dropped to 0 has its existing cell hidden.
                if (listItemModel[i].equip == 0 && listItemModel[i].numb > 0)
                {
                    GameObject item;
                    if (listItemsCell.ContainsKey(listItemModel[i].counterID))
                    {
                        item = listItemsCell[listItemModel[i].counterID];
                    }
                    else
                    {
                        item = Instantiate(itemPrefabs);
                        // SetParent keeps world placement by default, so local z and scale are
                        // reset afterwards to lay the cell out in the parent's space.
                        item.transform.SetParent(listItemUI.transform);
                        item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 1);
                        item.transform.localScale = new Vector3(1f, 1f, 1f);
                        listItemsCell[listItemModel[i].counterID] = item;
                    }

                    item.GetComponent<ItemUI>().SetItemData(listItemModel[i]);
                    // Rotation is reset on reused cells as well as new ones.
                    item.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    item.SetActive(true);
                }
                else
                {
                    if (listItemsCell.ContainsKey(listItemModel[i].counterID))
                    {
                        GameObject item = listItemsCell[listItemModel[i].counterID];
                        if (item != null)
                        {
                            item.SetActive(false);
                        }
                        else
                        {
                            // Unity reports a destroyed GameObject as null, so the stale key is
                            // removed and a new cell is built the next time the item qualifies.
                            listItemsCell.Remove(listItemModel[i].counterID);
                        }
                    }
                }
            }
        }

        public List<ItemModel> GetListItem()
        {
            return listItemModel;
        }

        public Dictionary<int, GameObject> GetListItemCell()
        {
            return listItemsCell;
        }

        /// <summary>
        /// Builds a new cell without checking for an existing one and maps counterID to it,
        /// replacing any earlier mapping. Skipped for a null item, a disabled list or a count of 0.
        /// </summary>
        public void AddNewItem(ItemModel _item)
        {
            if (_item != null && isActive && _item.numb > 0)
            {
                GameObject _itemObj;
                _itemObj = Instantiate(itemPrefabs);
                _itemObj.transform.SetParent(listItemUI.transform);
                _itemObj.transform.localPosition = new Vector3(_itemObj.transform.localPosition.x, _itemObj.transform.localPosition.y, 1);
                _itemObj.transform.localScale = new Vector3(1f, 1f, 1f);
                _itemObj.GetComponent<ItemUI>().SetItemData(_item);
                listItemsCell[_item.counterID] = _itemObj;
            }
        }

        /// <summary>
        /// Destroys and forgets the cell for the item's counterID. A disabled list is left alone,
        /// since OnEnable reloads from data anyway.
        /// </summary>
        public void RemoveItem(ItemModel _item)
        {
            if (_item != null && isActive)
            {
                if (listItemsCell.ContainsKey(_item.counterID))
                {
                    Destroy(listItemsCell[_item.counterID]);

                    listItemsCell.Remove(_item.counterID);
                }
            }
        }
    }
}
