/*
 * One cell of the crafting screen, used either as the recipe display through SetRecipeData or as a
 * material slot through SetMaterialData. As a slot, it compares the player's owned amount of the
 * material with the amount required and colours the count. It also computes the gem price of the
 * shortfall, which ListMaterialCraftUI adds up through GetGemFill. CraftItem and FillAllMaterial
 * then change the stored inventory records for that material and save them through PlayerManager.
 */
using System.Collections.Generic;
using solrezo.DataManager;
using solrezo.Items;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class MaterialRecipeItemUI : MonoBehaviour
    {
        [SerializeField]
        private Text lblName;

        [SerializeField]
        private Text lblNumb;

        [SerializeField]
        private Image imgMaterial;

        [SerializeField]
        private GameObject popupDetailItem;

        private CraftItem curMaterial;

        private Sprite defaultMaterialImg;

        private CraftModel curRecipe;

        private int numbGemsFill;

        /// <summary>
        /// Caches the prefab's sprite so that clearing the cell with null can restore it.
        /// </summary>
        private void Start()
        {
            defaultMaterialImg = imgMaterial.sprite;
        }

        public void SetRecipeData(CraftModel _recipe)
        {
            if (_recipe == null)
            {
                curRecipe = _recipe;
                lblName.text = "";
                lblNumb.text = "";
                imgMaterial.sprite = defaultMaterialImg;
                return;
            }
            // When player data has a stored craft record, its count overrides numbCraft on the
            // passed recipe object itself. The label always shows the count against 1 and turns
            // green at 1 or more.
            CraftDBModel craftDBModel = GameDataManager.GetInstance().playerData.GetCraftDBModel(_recipe.craftId);
            if (craftDBModel != null)
            {
                _recipe.numbCraft = craftDBModel.craftNumb;
            }
            curRecipe = _recipe;
            lblName.text = curRecipe.name;
            lblNumb.text = curRecipe.numbCraft + "/1";
            ItemModel itemWithId = GameDataManager.GetInstance().GetItemWithId(curRecipe.itemID);
            imgMaterial.sprite = GamePrefabsManager.GetInstance().GetItemRecipeSprite(itemWithId);
            if (curRecipe.numbCraft >= 1)
            {
                lblNumb.color = Color.green;
            }
            else
            {
                lblNumb.color = Color.red;
            }
        }

        public int GetGemFill()
        {
            return numbGemsFill;
        }

        public void SetMaterialData(CraftItem _material)
        {
            // Cleared first so that a null material, or an owned amount that covers the need,
            // reports no cost to GetGemFill.
            numbGemsFill = 0;
            if (_material == null)
            {
                curMaterial = _material;
                lblName.text = "";
                lblNumb.text = "";
                imgMaterial.sprite = defaultMaterialImg;
                return;
            }
            curMaterial = _material;
            lblName.text = curMaterial.itemName;
            // Owned amount: a single record counts its numb as a stack, while several records
            // count one each, so three records give 3. With no records, num stays 0.
            List<ItemsDBModel> itemCraftWithID = GameDataManager.GetInstance().playerData.GetItemCraftWithID(_material.itemId);
            ItemsDBModel itemsDBModel = null;
            int num = 0;
            if (itemCraftWithID.Count == 1)
            {
                itemsDBModel = itemCraftWithID[0];
                num = itemsDBModel.numb;
            }
            else if (itemCraftWithID.Count > 1)
            {
                num = itemCraftWithID.Count;
                itemsDBModel = itemCraftWithID[0];
            }
            ItemModel itemWithId = GameDataManager.GetInstance().GetItemWithId(curMaterial.itemId);
            imgMaterial.sprite = GamePrefabsManager.GetInstance().GetItemSprite(itemWithId);
            // Only the first record's equip flag is checked. If that record is equipped, or there
            // is no record, the slot shows 0 owned and prices the full amount.
            if (itemsDBModel != null && itemsDBModel.equip == 0)
            {
                lblNumb.text = num + "/" + curMaterial.numbItem;
                if (num >= curMaterial.numbItem)
                {
                    lblNumb.color = Color.green;
                }
                else
                {
                    lblNumb.color = Color.red;
                }
                // Only Material-type items get a gem price. For example, needing 5 with 2 owned at
                // a price of 10 gives (5 - 2) × 10 = 30; owning 5 or more gives 0.
                if (num - curMaterial.numbItem < 0 && itemWithId.itemType == ItemType.Material)
                {
                    numbGemsFill = (curMaterial.numbItem - num) * GameDataManager.GetInstance().GetMaterialPrice(itemWithId.gameItemType);
                }
            }
            else
            {
                lblNumb.text = 0 + "/" + curMaterial.numbItem;
                lblNumb.color = Color.red;
                if (itemWithId.itemType == ItemType.Material)
                {
                    numbGemsFill = curMaterial.numbItem * GameDataManager.GetInstance().GetMaterialPrice(itemWithId.gameItemType);
                }
            }
        }

        /// <summary>
        /// Consumes this slot's requirement from inventory. A single stacked record is reduced by
        /// numbItem; with several records, the first numbItem records each lose one. Each changed
        /// record is saved, and its numb is copied to the linked item model.
        /// </summary>
        public void CraftItem()
        {
            List<ItemsDBModel> itemCraftWithID = GameDataManager.GetInstance().playerData.GetItemCraftWithID(curMaterial.itemId);
            if (itemCraftWithID.Count == 1)
            {
                ItemsDBModel itemsDBModel = itemCraftWithID[0];
                itemsDBModel.numb -= curMaterial.numbItem;
                PlayerManager.GetInstance().SaveItems(itemsDBModel);
                itemsDBModel._itemModel.numb = itemsDBModel.numb;
            }
            else if (itemCraftWithID.Count > 1)
            {
                for (int i = 0; i < curMaterial.numbItem; i++)
                {
                    ItemsDBModel itemsDBModel2 = itemCraftWithID[i];
                    itemsDBModel2.numb--;
                    PlayerManager.GetInstance().SaveItems(itemsDBModel2);
                    itemsDBModel2._itemModel.numb = itemsDBModel2.numb;
                }
            }
        }

        public void ShowItemDetail()
        {
            if (curMaterial == null)
            {
                return;
            }
            ItemModel itemWithId = GameDataManager.GetInstance().GetItemWithId(curMaterial.itemId);
            MainController.GetInstance().ShowItemDetail(itemWithId);
        }

        /// <summary>
        /// Tops up this material only when a shortfall was priced. With no record, a new one is
        /// added holding the required amount; otherwise the record's numb is set to the required
        /// amount and saved. The label then shows the material as covered, in green.
        /// </summary>
        public void FillAllMaterial()
        {
            if (curMaterial != null && numbGemsFill > 0)
            {
                ItemModel itemWithId = GameDataManager.GetInstance().GetItemWithId(curMaterial.itemId);
                if (itemWithId.itemType == ItemType.Material)
                {
                    ItemsDBModel itemModelWithID = GameDataManager.GetInstance().playerData.GetItemModelWithID(curMaterial.itemId);
                    if (itemModelWithID == null)
                    {
                        itemModelWithID = GameDataManager.GetInstance().playerData.AddNewItems(itemWithId, curMaterial.numbItem, 1);
                    }
                    else
                    {
                        itemModelWithID.numb = curMaterial.numbItem;
                        PlayerManager.GetInstance().SaveItems(itemModelWithID);
                        itemModelWithID._itemModel.numb = itemModelWithID.numb;
                    }
                    lblNumb.text = itemModelWithID.numb + "/" + curMaterial.numbItem;
                    lblNumb.color = Color.green;
                }
            }
        }
    }
}
