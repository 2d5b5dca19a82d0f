/*
 * Routes a reward description to one of five detail panels and fills that panel.
 * ShowGameItemDetail looks the reward up by itemID in the manager for its type, turns on the
 * matching panel and hides the other four. The other public methods go straight to the item,
 * recipe or loot box panel with a model that is already loaded. A black market reward is unwrapped
 * by recursing on the BonusItems it contains.
 */
using UnityEngine;

using solrezo.model;
using solrezo.Items;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.BaseController;

namespace solrezo.BaseController
{
    public class DetailGameItemController : MonoBehaviour
    {
        [SerializeField] GameObject itemDetailObj, heroDetailObj, alliesDetailObj,lootBoxDetail, recipeDetail;

        public void ShowGameItemDetail(BonusItems _item)
        {
            // Types without a case, such as IAPPack, leave every panel as it was.
            switch (_item.bonusItemTypes)
            {
                case BonusItems.BonusItemType.ItemWeapon:
                case BonusItems.BonusItemType.ItemArmor:
                case BonusItems.BonusItemType.ItemArtifact:
                case BonusItems.BonusItemType.Material:
                    ItemModel item = GameDataManager.GetInstance().GetItemWithId(_item.itemID);
                    GameItemsType itemType = item.gameItemType;

                    itemDetailObj.SetActive(true);
                    heroDetailObj.SetActive(false);
                    alliesDetailObj.SetActive(false);
                    lootBoxDetail.SetActive(false);
                    recipeDetail.SetActive(false);
                    // With levelBonus above 1 the panel shows a copy raised to that level, and the
                    // model returned by GetItemWithId is not written to; at 0 or 1 the fetched
                    // model is shown as is.
                    if (_item.levelBonus > 1)
                    {
                        ItemModel newItem = new ItemModel();
                        newItem.CopyFromOther(item);
                        newItem.level = _item.levelBonus;

                        itemDetailObj.GetComponent<ItemDetailUIController>().SetItemDetail(newItem);
                    }
                    else
                    {
                        itemDetailObj.GetComponent<ItemDetailUIController>().SetItemDetail(item);
                    }
                    break;
                case BonusItems.BonusItemType.MainHero:
                    CharacterModel hero = GameDataManager.GetInstance().GetMainHeroWithId(_item.itemID);
                    GameItemsType heroType = hero.gameItemType;

                    itemDetailObj.SetActive(false);
                    heroDetailObj.SetActive(true);
                    alliesDetailObj.SetActive(false);
                    lootBoxDetail.SetActive(false);
                    recipeDetail.SetActive(false);

                    heroDetailObj.GetComponent<HeroUIController>().SetHeroData(hero);
                    break;
                case BonusItems.BonusItemType.AllyHero:
                    CharacterModel alliesHero = GameDataManager.GetInstance().GetAlliesHeroWithID(_item.itemID);
                    GameItemsType alliesHeroType = alliesHero.gameItemType;

                    itemDetailObj.SetActive(false);
                    heroDetailObj.SetActive(false);
                    alliesDetailObj.SetActive(true);
                    lootBoxDetail.SetActive(false);
                    recipeDetail.SetActive(false);

                    alliesDetailObj.GetComponent<HeroSupportDetailUI>().SetHeroData(alliesHero);
                    break;
                case BonusItems.BonusItemType.LootBox:
                    TreaSureModel lootBox = LootBoxManager.GetInstance().GetTreaSureModelWithID(_item.itemID);

                    itemDetailObj.SetActive(false);
                    heroDetailObj.SetActive(false);
                    alliesDetailObj.SetActive(false);
                    lootBoxDetail.SetActive(true);
                    recipeDetail.SetActive(false);

                    lootBoxDetail.GetComponent<PopupLootBoxInfo>().SetLootBoxData(lootBox);
                    break;
                case BonusItems.BonusItemType.Recipe:
                    CraftModel _recipe = CraftManager.GetInstance().GetCraftModelByID(_item.itemID);
                    GameItemsType recipeType = _recipe.gameItemType;

                    itemDetailObj.SetActive(false);
                    heroDetailObj.SetActive(false);
                    alliesDetailObj.SetActive(false);
                    lootBoxDetail.SetActive(false);
                    recipeDetail.SetActive(true);

                    recipeDetail.GetComponent<solrezo.UI.RecipeDetailUI>().SetRecipeDetail(_recipe);
                    break;
                // Resolves the black market offer and recurses on its inner reward; if that reward
                // is itself a black market item, the lookup repeats.
                case BonusItems.BonusItemType.BlackMarketItem:
                    BlackMarketItemModel blackMarketItem = BlackMarketManager.GetInstance().GetBlackMarketItemWithID(_item.itemID);
                    ShowGameItemDetail(blackMarketItem.items);
                    break;
            }
        }

        /// <summary>
        /// Shows an already loaded ItemModel, without the levelBonus handling that
        /// ShowGameItemDetail applies.
        /// </summary>
        public void ShowItemDetail(ItemModel curItems)
        {
            GameItemsType itemType = curItems.gameItemType;

            itemDetailObj.SetActive(true);
            heroDetailObj.SetActive(false);
            alliesDetailObj.SetActive(false);
            lootBoxDetail.SetActive(false);
            recipeDetail.SetActive(false);

            itemDetailObj.GetComponent<ItemDetailUIController>().SetItemDetail(curItems);
        }

        /// <summary>
        /// Shows only the recipe panel, filled with the given recipe.
        /// </summary>
        public void ShowCraftDetail(CraftModel curRecipe)
        {
            GameItemsType recipeType = curRecipe.gameItemType;

            itemDetailObj.SetActive(false);
            heroDetailObj.SetActive(false);
            alliesDetailObj.SetActive(false);
            lootBoxDetail.SetActive(false);
            recipeDetail.SetActive(true);

            recipeDetail.GetComponent<solrezo.UI.RecipeDetailUI>().SetRecipeDetail(curRecipe);
        }

        /// <summary>
        /// Shows the loot box panel and hands it the box and numbOpen; the opening itself is done
        /// by PopupLootBoxInfo.OpenLootBox.
        /// </summary>
        public void OpenLootBox(TreaSureModel _lootBox, int numbOpen)
        {
            itemDetailObj.SetActive(false);
            heroDetailObj.SetActive(false);
            alliesDetailObj.SetActive(false);
            lootBoxDetail.SetActive(true);
            recipeDetail.SetActive(false);

            lootBoxDetail.GetComponent<PopupLootBoxInfo>().OpenLootBox(_lootBox, numbOpen);
        }
    }
}
