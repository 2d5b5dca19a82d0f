/*
 * A Unity component that draws one treasure reward entry: its sprite, name, count and rarity
 * frame. SetLootBoxData caches the item and rebuilds the sprite and frame only when a different
 * item is passed, while the name and count labels are refreshed on every call. SelectItemInfo
 * opens the shared detail popup for the cached item.
 */
using solrezo.DataManager;
using solrezo.model;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class ItemBonusUI : MonoBehaviour
    {
        [SerializeField]
        private Text lblName;
        [SerializeField]
        private Image imgItem;
        [SerializeField]
        private Text lblNumb;
        [SerializeField]
        private Image imgCenter;
        [SerializeField]
        private Image imgBoder;
        /// <summary>
        /// The entry last drawn. Comparing it with the incoming item lets repeat calls with the
        /// same item skip the sprite and rarity lookups.
        /// </summary>
        private TreasureItemModel _itemBonus;

        /// <summary>
        /// Rarity is looked up from the item itself. An ID of -1 gets Epic, the listed bonus types
        /// use their own data's gameItemType, and anything else stays Common.
        /// </summary>
        public void SetLootBoxData(TreasureItemModel _item, int rare)
        {
            if (_itemBonus != _item)
            {
                _itemBonus = _item;
                imgItem.sprite = GamePrefabsManager.GetInstance().GetBonusItemSprite(_item.items);
                var itembouns = _item.items;
                if (itembouns.itemID == -1)
                {
                    if (imgCenter != null)
                    {
                        imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)GameItemsType.Epic];
                        imgCenter.color = Color.white;
                    }
                    if (imgBoder != null)
                    {
                        imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)GameItemsType.Epic];
                        imgBoder.color = Color.white;
                    }
                }
                else
                {
                    var _type = GameItemsType.Common;
                    switch (itembouns.bonusItemTypes)
                    {
                        case BonusItems.BonusItemType.ItemWeapon:

                        case BonusItems.BonusItemType.ItemArmor:

                        case BonusItems.BonusItemType.ItemArtifact:

                        case BonusItems.BonusItemType.Material:
                            _type = GameDataManager.GetInstance().GetItemWithId(itembouns.itemID).gameItemType;
                            break;

                        case BonusItems.BonusItemType.MainHero:
                            _type = GameDataManager.GetInstance().GetMainHeroWithId(itembouns.itemID).gameItemType;
                            break;

                        case BonusItems.BonusItemType.AllyHero:
                            _type = GameDataManager.GetInstance().GetAlliesHeroWithID(itembouns.itemID).gameItemType;
                            break;
                        
                        case BonusItems.BonusItemType.Recipe:
                            var _crafModel = CraftManager.GetInstance().GetCraftModelByID(itembouns.itemID);
                            if (_crafModel == null)
                            {
                                 // A missing craft model falls back to Common silently, without
                                 // writing a log.
                                 _type = GameItemsType.Common;
                            }
                            else
                            {
                                 _type = _crafModel.gameItemType;
                            }

                            break;
                    }
                    if (imgCenter != null)
                    {
                        imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)_type];
                        imgCenter.color = Color.white;
                    }
                    if (imgBoder != null)
                    {
                        imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)_type];
                        imgBoder.color = Color.white;
                    }
                }
            }
            // These labels are set even when the item is unchanged. The count comes from the
            // entry's own numb, not from the bonus item.
            lblName.text = _itemBonus.items.itemName;
            if (lblNumb != null)
            {
                lblNumb.text = "X" + _itemBonus.numb;
            }
        }

        public void SelectItemInfo()
        {
            // Only positive IDs open the detail popup, so entries with -1 or 0 do nothing when
            // selected.
            if (_itemBonus.items.itemID > 0)
                MainController.GetInstance().ShowPopupItemDetail(_itemBonus.items);
        }
    }
}
