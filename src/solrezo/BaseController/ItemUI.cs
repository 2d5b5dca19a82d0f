/*
 * Fills one inventory slot with an item's picture, count or name and level, and rarity art, then
 * forwards a tap on the slot to whichever screen is open. SetItemData must run before SelectItem,
 * because SelectItem hands on the item that SetItemData stored.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using solrezo.Items;
using solrezo.DataManager;
using DG.Tweening;
using solrezo.model;
using solrezo.Character;
namespace solrezo.BaseController
{
    public class ItemUI : MonoBehaviour
    {
        [SerializeField] private Text lblNumb;
        [SerializeField] private Image imgItem;
        [SerializeField] private Text lblLevel;
        [SerializeField] private Image imgBoder;
        [SerializeField] private Image _imgBg;
        ItemModel curItems;
        /// <summary>
        /// A null item is stored but leaves the slot showing what it showed before. Materials show
        /// a count such as "X5" with no level. Every other type shows its name and a level such as
        /// "lv 3".
        /// </summary>
        public void SetItemData(ItemModel _items)
        {
            curItems = _items;
            if (curItems != null)
            {
                imgItem.sprite = GamePrefabsManager.GetInstance().GetItemSprite(_items);
                if (curItems.itemType == ItemType.Material)
                {
                    lblNumb.text = "X" + _items.numb;
                    lblLevel.text = "";
                }
                else
                {
                    lblNumb.text = _items.name;
                    lblLevel.text = "lv " + curItems.level;
                }
                // Both rarity sprites come from lists indexed by the item's gameItemType cast to
                // int. Either image may be left unassigned, so it is checked first.
                if (_imgBg != null)
                    _imgBg.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)_items.gameItemType];
                if (imgBoder != null)
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)_items.gameItemType];
            }
        }
        /// <summary>
        /// With a home screen present, the Heroes tab goes to the hero list and any other tab goes
        /// to the popup controller. Without a home screen, the tap goes to the allies detail view
        /// if one exists.
        /// </summary>
        public void SelectItem()
        {
            if (HomeController.Instance != null)
            {
                if (HomeController.Instance.curHomeTab == HomeController.HomeTab.Heroes)
                {
                    if (ListHeroesController.Instance != null)
                    {
                        ListHeroesController.Instance.SelectItem(curItems);
                    }
                }
                else
                {
                    if (GamePopupController.GetInstance() != null)
                    {
                        GamePopupController.GetInstance().SelectItem(curItems, null);
                    }
                }
            }
            else if (AlliesDetailControl.Instance != null)
            {
                AlliesDetailControl.Instance.SelectItem(curItems);
            }
        }
    }
}
