/*
 * Shows the recipe chosen in the crafting screen and carries out a craft. SetRecipeData fills the
 * labels, icon, material list and price, or resets them all when given null. CraftItemAction
 * checks coins, remaining recipe uses and each material, in that order, before it changes
 * anything. Only then does it spend materials and coins, add the item to the bag, save, refresh
 * the open lists and, after a delay, show the reward popup.
 */
using DG.Tweening;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.UI;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.UI;

namespace solrezo.BaseController
{
    public class DetailCraftUI : SingletonClass<DetailCraftUI>
    {
        [SerializeField] private Image imgItem;
        [SerializeField] private Image imgItemDetailCraft;
        [SerializeField] private Text lblName;
        [SerializeField] private Text lblType;
        [SerializeField] private ListMaterialCraftUI materialCraftUI;
        [SerializeField] private Text lblPrice;
        [SerializeField] private GameObject btnCraft;
        [SerializeField] private GameObject btnFillMaterial;
        
        private CraftModel curRecipe;
        private ItemModel itemCreate;
        [SerializeField] private ItemDetailUIController popupDetailItem;
        
        [SerializeField] private ItemDetailUIController itemCraftDetail;
        [SerializeField] private GameObject itemCraftObj;

        [SerializeField] private PopupCraftReward _craftRewardPopup;

        [SerializeField] private CraftTabController _craftTab;

        /// <summary>
        /// The sprite the icon had at start, put back when SetRecipeData gets null.
        /// </summary>
        private Sprite defaultSpriteItem;
        private void Start()
        {
            defaultSpriteItem = imgItem.sprite;
        }

        /// <summary>
        /// The recipe name is shown first and replaced by the crafted item's name when that item is
        /// found. The item detail popup is filled only in that case too.
        /// </summary>
        public void SetRecipeData(CraftModel _recipe)
        {
            if (_recipe != null)
            {
                curRecipe = _recipe;
                lblName.text = _recipe.name;

                itemCreate = GameDataManager.GetInstance().GetItemWithId(_recipe.itemID);
                btnCraft.SetActive(true);
                if (itemCreate != null)
                {
                    lblName.text = itemCreate.name;
                    imgItem.sprite = GamePrefabsManager.GetInstance().GetItemSprite(itemCreate);
                    imgItem.GetComponentInParent<GameItemTypeUI>().SetItemType(itemCreate.gameItemType);
                    if (imgItemDetailCraft != null)
                    {
                        imgItemDetailCraft.sprite = GamePrefabsManager.GetInstance().GetItemSprite(itemCreate);
                    }

                    lblType.text = itemCreate.itemType.ToString();
                    ShowItemDetail(itemCreate);
                }
                materialCraftUI.SetRecipeData(curRecipe, itemCreate);
                lblPrice.text = MPHelper.FormatGameMoney(curRecipe.coinCraft);
            }
            else
            {
                itemCreate = null;
                curRecipe = null;
                btnCraft.SetActive(false);
                btnFillMaterial.SetActive(false);

                lblName.text = "";
                imgItem.sprite = defaultSpriteItem;
                lblType.text = "";
                materialCraftUI.ResetMaterial();
                imgItem.GetComponentInParent<GameItemTypeUI>().SetItemType(GameItemsType.Common);
            }
        }

        /// <summary>
        /// Needs a recipe set through SetRecipeData; when there is none, the craft button is
        /// hidden. A missing saved record is replaced with a new one so the use-count check still
        /// runs.
        /// </summary>
        public void CraftItemAction()
        {
            var playerData = GameDataManager.GetInstance().playerData._playerdata;
            var craftDBModel = GameDataManager.GetInstance().playerData.GetCraftDBModel(curRecipe.craftId);
            if (craftDBModel == null)
            {
                craftDBModel = new CraftDBModel();
            }
            if (playerData.money < curRecipe.coinCraft)
            {
                MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
                return;
            }

            if (craftDBModel.craftNumb <= 0)
            {
                MainController.GetInstance().ShowAlert("", "Need recipe craft");
                return;
            }

            for (int i = 0; i < curRecipe.listCraftItems.Count; i++)
            {
                CraftItem craftItemBase = curRecipe.listCraftItems[i];
                ItemsDBModel itemCraftCheckExist = null;
                var listItemCraft = GameDataManager.GetInstance().playerData.GetItemCraftWithID(craftItemBase.itemId);
                int numItemOwned = 0;
                // A single matching record counts its stack size. Several records count one each,
                // whatever their sizes. Example: one record with numb 5 counts as 5, and three
                // records count as 3.
                if (listItemCraft.Count == 1)
                {
                    itemCraftCheckExist = listItemCraft[0];
                    numItemOwned = itemCraftCheckExist.numb;
                }
                else if (listItemCraft.Count > 1)
                {
                    itemCraftCheckExist = listItemCraft[0];
                    numItemOwned = listItemCraft.Count;
                }

                if (itemCraftCheckExist == null)
                {
                    MainController.GetInstance().ShowAlert("", "Not enough " + craftItemBase.itemName + " to craft item");
                    return;
                }

                if (numItemOwned < craftItemBase.numbItem)
                {
                    // Reports the shortfall: a recipe needing 4 with 1 owned asks for 3 more.
                    MainController.GetInstance().ShowAlert("", "Need " + (craftItemBase.numbItem - numItemOwned) + " " +
                                                  craftItemBase.itemName + " to craft item");
                    return;
                }
            }

            materialCraftUI.CraftItem();
            playerData.DecreaseMoney(curRecipe.coinCraft, CurrencyDestination.UpgradingItem);
            // The runtime recipe count is lowered here and the saved record further down, so both
            // stay in step.
            curRecipe.numbCraft--;

            ItemModel _copyItems = GameDataManager.GetInstance().GetItemWithId(curRecipe.itemID);

            var itemInBag = GameDataManager.GetInstance().playerData.GetItemModelWithID(_copyItems.itemID);
            if (itemInBag == null)
            {
                GameDataManager.GetInstance().playerData.AddNewItems(_copyItems, 1, 1);
            }
            else
            {
                // Materials stack on the existing bag entry, and its item model is updated to
                // match. Any other item type is added as a new entry even when one is owned.
                if (_copyItems.itemType == ItemType.Material)
                {
                    itemInBag.numb += 1;
                    PlayerManager.GetInstance().SaveItems(itemInBag);
                    itemInBag._itemModel.numb = itemInBag.numb;
                }
                else
                {
                    GameDataManager.GetInstance().playerData.AddNewItems(_copyItems);
                }
            }

            if (PlayerController.Instance != null)
            {
                PlayerController.Instance.UpdatePlayerData();
            }

            if (ListItemTabController.instance != null)
            {
                ListItemTabController.instance.ReloadItemList();
            }
            PlayerManager.GetInstance().SavePlayerData();

            // The saved use count is lowered only after the player data has been saved.
            craftDBModel.craftNumb--;
            PlayerManager.GetInstance().SaveCraft(craftDBModel);

            _craftTab.ReloadListRecipe();
            if (itemCraftObj != null)
            {
                itemCraftObj.gameObject.SetActive(true);
                itemCraftObj.GetComponent<PopupController>().ShowPopup();
                // Shows the item last passed to ShowItemDetail, which is the crafted item when
                // SetRecipeData found it.
                itemCraftDetail.SetItemDetail(curtem, null);
            }
            
            if (ListItemRecipeUI.Instance != null)
            {
                ListItemRecipeUI.Instance.ReloadItem();
            }

            // The reward popup opens only when a 4-second DOTween move of this transform's z to 0
            // completes.
            transform.DOMoveZ(0f, 4f).OnComplete(() =>
            {
                _craftRewardPopup.UpdateData(_copyItems, true);
            });
        }
        
        private ItemModel curtem;

        /// <summary>
        /// Stores the item and fills the popup without making it visible; ShowDetailItem is what
        /// activates it.
        /// </summary>
        public void ShowItemDetail(ItemModel _item)
        {
            curtem = _item;
            popupDetailItem.SetItemDetail(curtem, null);
        }

        public void ShowDetailItem()
        {
            if (curtem != null)
            {
                popupDetailItem.gameObject.SetActive(true);
                popupDetailItem.SetItemDetail(curtem, null);
            }
        }
    }
}
