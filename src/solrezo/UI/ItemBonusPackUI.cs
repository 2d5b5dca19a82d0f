/*
 * Draws one reward slot of a bonus pack: icon, name, amount or level, and a background and border
 * chosen by the reward's rarity. SetItemBonus stores the reward, which ShowItemInfo and ShowItemID
 * later pass to MainController's detail popups. The coin and gem setters only rewrite the amount
 * label.
 */
using solrezo.DataManager;
using solrezo.model;
using solrezo.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.ui
{
    public class ItemBonusPackUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text lblNumb;
        [SerializeField] private TMP_Text lblName;
        [SerializeField] private Image imgCenter;
        [SerializeField] private Image imgBoder;
        [SerializeField] private Image imgItem;
        private BonusItems bonusItems;
        public void SetBonusCoins(long _coins){
            this.lblNumb.text = "+"+MPHelper.FormatGameMoney(_coins);
        }
        public void SetBonusGem(long _gems){
            this.lblNumb.text = "+"+MPHelper.FormatGameMoney(_gems);
        }
        /// <summary>
        /// When the stored reward has a bonus level above 1, a copy of the catalogue item gets that
        /// level, so the shared catalogue entry keeps its own level. With no stored reward, the
        /// plain item is shown.
        /// </summary>
        public void ShowItemID(int itemID){
            ItemModel item = GameDataManager.GetInstance().GetItemWithId(itemID);
            if(bonusItems!=null && bonusItems.levelBonus>1){
                ItemModel item_bonus = new ItemModel();
                item_bonus.CopyFromOther(item);
                item_bonus.level = bonusItems.levelBonus;
                MainController.GetInstance().ShowItemDetail(item_bonus);
            }else{
                MainController.GetInstance().ShowItemDetail(item);
            }
        }
        public void ShowItemInfo(){
            MainController.GetInstance().ShowPopupItemDetail(bonusItems);
        }
        /// <summary>
        /// A level argument above 1 replaces the count label; for example, level 3 shows Level 3
        /// instead of X1.
        /// </summary>
        public void SetItemBonus(BonusItems _itemBonusItem,int level = 0){
            bonusItems = _itemBonusItem;
            imgItem.sprite = GamePrefabsManager.GetInstance().GetBonusItemSprite(_itemBonusItem);
            this.lblName.text = _itemBonusItem.itemName;
            this.lblNumb.text = "X"+_itemBonusItem.numbItems;
            if(level>1){
                this.lblNumb.text = "Level "+level;
            }
            // An itemID of -1 gets the Epic frame without any catalogue lookup.
            if(_itemBonusItem.itemID == -1){
                if(imgCenter != null){
                    imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)GameItemsType.Epic];
                    imgCenter.color = Color.white;
                }
                if(imgBoder != null){
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)GameItemsType.Epic];
                    imgBoder.color = Color.white;
                }
            }else{
                // Reward types not listed in the switch keep Common. The listed item and hero
                // types look up their rarity by itemID.
                GameItemsType gameItemsType = GameItemsType.Common;
                switch(_itemBonusItem.bonusItemTypes){
                    case BonusItems.BonusItemType.ItemWeapon:case BonusItems.BonusItemType.ItemArmor:case BonusItems.BonusItemType.ItemArtifact:case BonusItems.BonusItemType.Material:
                        gameItemsType = GameDataManager.GetInstance().GetItemWithId(_itemBonusItem.itemID).gameItemType;
                        break;
                    case BonusItems.BonusItemType.MainHero:
                        gameItemsType = GameDataManager.GetInstance().GetMainHeroWithId(_itemBonusItem.itemID).gameItemType;
                        break;
                    case BonusItems.BonusItemType.AllyHero:
                        gameItemsType = GameDataManager.GetInstance().GetAlliesHeroWithID(_itemBonusItem.itemID).gameItemType;
                        break;
                    case BonusItems.BonusItemType.Recipe:
                        // A recipe id with no craft model is logged and falls back to Common, so
                        // the slot still renders.
                        CraftModel cm = CraftManager.GetInstance().GetCraftModelByID(_itemBonusItem.itemID);
                        if(cm==null){
                            Debug.LogError("==> "+_itemBonusItem.itemID);
                            gameItemsType = GameItemsType.Common;
                        }else{
                            gameItemsType = cm.gameItemType;
                        }
                        
                        break;
                }
                if(imgCenter != null){
                    // The rarity enum value is the index into both sprite lists, so those lists
                    // must follow GameItemsType order.
                    imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)gameItemsType];
                    imgCenter.color = Color.white;
                }
                if(imgBoder != null){
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)gameItemsType];
                    imgBoder.color = Color.white;
                }
            }
        }
    }
}
