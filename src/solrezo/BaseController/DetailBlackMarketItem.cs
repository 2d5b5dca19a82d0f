/*
 * Shows a black market offer in a popup and lets the player buy it. ShowGameItemDetail stores the
 * offer and the market tile that opened it. It switches the price display between gems and coins
 * and turns on the one detail panel that fits the offered reward. BuyItem reads those stored
 * fields, so it must run after ShowGameItemDetail. Both methods give a 20% discount above VIP
 * level 1, and currency is deducted only inside the confirm popup's callback, which also grants
 * the item, saves and closes the popups.
 */
using UnityEngine;
using UnityEngine.UI;

using PSC.DayNightCycle;
using solrezo.model;
using Firebase.Analytics;

using solrezo.Items;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.BaseController;

namespace solrezo.BaseController
{
    public class DetailBlackMarketItem : MonoBehaviour
    {
        /// <summary>
        /// Five detail panels; each reward type that has a panel switches exactly one of them on
        /// and the other four off.
        /// </summary>
        [SerializeField] GameObject itemDetailObj, heroDetailObj, alliesDetailObj,lootBoxDetail, recipeDetail;
        /// <summary>
        /// Arrays so that several copies of the same price or sale badge in the layout are updated
        /// together.
        /// </summary>
        [SerializeField] GameObject[] gemObj, coinObj, saleObj;
        [SerializeField] Text[] lblGems, lblCoins, lblSale;

        /// <summary>
        /// Set by ShowGameItemDetail and read later by BuyItem and its confirm callback.
        /// </summary>
        ItemBlackMarketUI itemSelect;
        BlackMarketItemModel curItem;

        public void ShowGameItemDetail(BlackMarketItemModel _blackMarketItem, ItemBlackMarketUI _itemSelect)
        {
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            // VIP discount fraction: 0.2 for vipLevel 2 and above, 0 for level 0 or 1.
            float bonusVip = 0;
            if(_myplayer.vipLevel > 1)
            {
                bonusVip = 0.2f;
            }
            curItem = _blackMarketItem;
            itemSelect = _itemSelect;
            BonusItems _item = _blackMarketItem.items;
            // An offer is priced in gems unless coinsOnly is set; the two branches mirror each
            // other, showing one currency's objects and hiding the other's.
            if(!curItem.coinsOnly)
            {
                for(int i = 0; i < gemObj.Length; i++)
                {
                    gemObj[i].SetActive(true);
                }

                for(int i = 0; i < coinObj.Length; i++)
                {
                    coinObj[i].SetActive(false);
                }

                for(int i = 0; i < saleObj.Length; i++)
                {
                    // The sale badge is visible only when sale is above zero.
                    saleObj[i].SetActive(_item.sale > 0);
                }

                for(int i = 0; i < lblGems.Length; i++)
                {
                    // Shown price is base minus the flat sale amount minus the VIP fraction of the
                    // base, e.g. gem 100, gemSale 10 and VIP level 2 give 100 - 10 - 20 = 70.
                    lblGems[i].text = MPHelper.FormatGameMoney(curItem.gem - curItem.gemSale - curItem.gem*bonusVip);
                }

                for(int i = 0; i < lblSale.Length; i++)
                {
                    // Labels read like "-30%" for sale 30; they are written even when the badge is
                    // hidden.
                    lblSale[i].text = "-" + _item.sale + "%";
                }
            }
            else
            {
                for(int i = 0; i < gemObj.Length; i++)
                {
                    gemObj[i].SetActive(false);
                }

                for(int i = 0; i < coinObj.Length; i++)
                {
                    coinObj[i].SetActive(true);
                }

                for(int i = 0; i < saleObj.Length; i++)
                {
                    saleObj[i].SetActive(_item.sale > 0);
                }

                for(int i = 0; i < lblCoins.Length; i++)
                {
                    lblCoins[i].text = MPHelper.FormatGameMoney(curItem.coins - curItem.coinSale - curItem.coins*bonusVip);
                }

                for(int i = 0; i < lblSale.Length; i++)
                {
                    lblSale[i].text = "-" + _item.sale + "%";
                }
            }
            // Picks the detail panel from the reward type, looking the reward up by itemID in the
            // manager for that type. IAPPack, BlackMarketItem and any unlisted type change no
            // panel, so whatever was active before stays on.
            switch (_item.bonusItemTypes)
            {
                // Weapons, armor, artifacts and materials all share the generic item panel.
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

                    itemDetailObj.GetComponent<ItemDetailUIController>().SetItemDetail(item);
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
                case BonusItems.BonusItemType.IAPPack:
                    break;
                case BonusItems.BonusItemType.BlackMarketItem:
                    break;
            }
        }

        /// <summary>
        /// Checks the balance once, then asks for confirmation; nothing is deducted or granted
        /// unless the player confirms.
        /// </summary>
        public void BuyItem()
        {
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            float bonusVip = 0;
            if(_myplayer.vipLevel > 1)
            {
                bonusVip = 0.2f;
            }
            if(!curItem.coinsOnly)
            {
                // The VIP part is truncated to an int before it is subtracted, e.g. gem 7 at VIP
                // level 2: 7 * 0.2 = 1.4 becomes 1, so the charge is 6.
                int gemBuy = curItem.gem - curItem.gemSale - (int)(curItem.gem*bonusVip);
                if (_myplayer.diamond < gemBuy)
                {
                    MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
                    return;
                }
                else
                {
                    string str = "Buy items with price " + gemBuy + " gem?";
                    // The callback closes over gemBuy and the player model read above.
                    MainController.GetInstance().ShowPopupConfirm("", str, "Buy", () => {
                        FirebaseAnalytics.LogEvent("blackMarket_gem");
                        // Deduct, grant, then save, so the saved player data holds both the spent
                        // gems and the new item.
                        _myplayer.DecreaseDiamond(gemBuy,Solrezo.DK.UI.CurrencyDestination.BlackMarket);
                        GameItemManager.GetInstance().ClaimBlackMarketItem(curItem);
                        MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                        PlayerManager.GetInstance().SavePlayerData();

                        // The in-game player controller may not exist in this scene, hence the
                        // null check before refreshing it.
                        if (PlayerController.Instance != null)
                        {
                            PlayerController.Instance.UpdatePlayerData();
                        }
        
                        SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);
                        gameObject.GetComponent<PopupController>().ClosePopup();
                        // Lets the market tile that opened this popup update itself after the
                        // purchase.
                        itemSelect.ResetItemAfterBuy();
                    }, null);
                    return;
                }
            }
            else
            {
                // Same pricing as the gem branch, using coins, coinSale and the player's money,
                // with the same int truncation of the VIP part.
                int coinBuy = curItem.coins - curItem.coinSale - (int)(curItem.coins*bonusVip);

                if (_myplayer.money < coinBuy)
                {
                    MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to buy");
                    return;
                }
                else
                {
                    string str = "Buy items with price " + coinBuy + " coins?";
                    // Same confirm sequence as the gem branch, deducting coins instead of
                    // diamonds.
                    MainController.GetInstance().ShowPopupConfirm("", str, "Buy", () => {
                        FirebaseAnalytics.LogEvent("blackMarket_coins");
                        _myplayer.DecreaseMoney(coinBuy,Solrezo.DK.UI.CurrencyDestination.BlackMarket);
                        GameItemManager.GetInstance().ClaimBlackMarketItem(curItem);
                        MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                        PlayerManager.GetInstance().SavePlayerData();

                        if (PlayerController.Instance != null)
                        {
                            PlayerController.Instance.UpdatePlayerData();
                        }
        
                        SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);
                        gameObject.GetComponent<PopupController>().ClosePopup();
                        itemSelect.ResetItemAfterBuy();
                    }, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true when the reward is a main hero that PlayerManager already finds by itemID,
        /// or an ally hero whose itemID is a key in listAllyHeroesDB; every other reward type
        /// returns false.
        /// </summary>
        bool CheckHeroOwner(BlackMarketItemModel _item)
        {
            BonusItems item = _item.items;
            if(item.bonusItemTypes == BonusItems.BonusItemType.MainHero)
            {
                if(PlayerManager.GetInstance().GetMainHeroWithID(item.itemID)!= null)
                {
                    return true;
                }
            }
            else if(item.bonusItemTypes == BonusItems.BonusItemType.AllyHero)
            {
                if(GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(item.itemID))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
