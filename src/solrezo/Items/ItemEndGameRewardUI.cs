/*
 * Shows one reward entry, either a recipe or a material. The Claim methods first credit the reward
 * to the player and then call the matching Show method, which only draws the slot. A Show call
 * that gets past its lookup records what it displayed in curitem or itemCraft and clears the
 * other, so ShowItemsDetail opens the popup for whatever was shown last. Optional widgets are
 * null-checked, but imgItem is written without a check.
 */
using solrezo.DataManager;
using solrezo.model;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace solrezo.Items
{
    public class ItemEndGameRewardUI : MonoBehaviour
    {
        [SerializeField] public Text lblName;
        [SerializeField] public Text lblNumb;
        [SerializeField] public TextMeshProUGUI lblNumbTMP;
        [SerializeField] public Image imgItem;
        [SerializeField] public Image imgCenter;
        [SerializeField] public Image imgBoder;
        [SerializeField] private GameObject _bottomInfo;

        
        /// <summary>
        /// Material last shown. ShowRecipeDetail clears it, and ShowItemBonusDetail sets it even
        /// when the id lookup returns null.
        /// </summary>
        private ItemModel curitem = null;
        private CraftModel itemCraft = null;

        public void ShowBottomInfo(bool show)
        {
            _bottomInfo?.SetActive(show);
        }

        public void ClaimRecipe(BonusRecipe _recipeBonus)
        {
            CraftModel currItem = CraftManager.GetInstance().GetCraftModelByID(_recipeBonus.recipeID);
            CraftDBModel itemdb = GameDataManager.GetInstance().playerData.GetCraftDBModel(currItem.craftId);
            // First grant of this recipe: create an entry with count 0, keyed by craftId in both
            // id and craftID, and add it to the player's list so the increment below lands in it.
            if (itemdb == null)
            {
                itemdb = new CraftDBModel();
                itemdb.craftID = currItem.craftId;
                itemdb.id = currItem.craftId;
                itemdb.craftNumb = 0;
                GameDataManager.GetInstance().playerData.listCraftModel.Add(itemdb);
            }

            // Example: a saved count of 2 plus numbRecipe 3 gives 5, which is also copied onto the
            // in-memory recipe before saving.
            itemdb.craftNumb += _recipeBonus.numbRecipe;
            currItem.numbCraft = itemdb.craftNumb;
                
            PlayerManager.GetInstance().SaveCraft(itemdb);   
            ShowRecipeDetail(_recipeBonus);
        }

        public void ShowRecipeDetail(BonusRecipe _recipeBonus)
        {
            // An unknown recipe id returns with the previous visuals and fields untouched.
            var item = CraftManager.GetInstance().GetCraftModelByID(_recipeBonus.recipeID);
            if (item == null)
            {
                return;
            }

            this.itemCraft = item;
            this.curitem = null;

            ItemModel curItem = GameDataManager.GetInstance().GetItemWithId(item.itemID);

            // The picture comes from the item the recipe produces, not from the recipe itself.
            imgItem.sprite = GamePrefabsManager.GetInstance().GetItemRecipeSprite(curItem);
            if (lblNumb != null)
            {
                lblNumb.text = "X" + _recipeBonus.numbRecipe.ToString();
            }

            if (lblNumbTMP != null)
            {
                lblNumbTMP.text = "X" + _recipeBonus.numbRecipe.ToString();
            }

            if (lblName != null)
            {
                lblName.text = item.name;
            }

            if (imgCenter != null)
            {
                // The enum value is used directly as a list index, so every GameItemsType value
                // needs an entry in this list.
                imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)item.gameItemType];
                imgCenter.color = Color.white;
            }

            if (imgBoder != null)
            {
                imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)item.gameItemType];
                imgBoder.color = Color.white;
            }
        }

        public void ShowItemsDetail()
        {
            if ( curitem != null)
            {
                MainController.GetInstance().ShowItemDetail(this.curitem);
                return;
            }

            if (itemCraft != null)
            {
                MainController.GetInstance().ShowPopupRecipe(this.itemCraft);
            }
        }

        public void ClaimItem(BonusMaterial _bonusMaterial)
        {
            GameItemManager.GetInstance().ClaimItem(_bonusMaterial);
            ShowItemBonusDetail(_bonusMaterial);
        }

        /// <summary>
        /// With an unknown id, curitem becomes null and itemCraft is already cleared, so the old
        /// visuals stay and ShowItemsDetail then does nothing.
        /// </summary>
        public void ShowItemBonusDetail(BonusMaterial _bonusMaterial)
        {
            ItemModel item = GameDataManager.GetInstance().GetItemWithId(_bonusMaterial.materialId);
            curitem = item;
            this.itemCraft = null;
            if (item != null)
            {
                imgItem.sprite = GamePrefabsManager.GetInstance().GetItemSprite(item);
                if (lblNumb != null)
                {
                    lblNumb.text = "X" + _bonusMaterial.numbMaterial.ToString();
                }

                if (lblNumbTMP != null)
                {
                    lblNumbTMP.text = "X" + _bonusMaterial.numbMaterial.ToString();
                }

                if (lblName != null)
                {
                    lblName.text = item.name;
                }
            }
        }
    }
}
