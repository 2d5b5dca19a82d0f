/*
 * A Unity component for one black market slot, which works in two modes: SetAddSlot shows the
 * price of unlocking the next slot, and SetBlackMarketItem shows an offered item with its price,
 * sale badge and rarity frame. UnlockSlot and BuyItem check the player's diamond or money against
 * the price, then open a confirm popup. Its callback takes the currency, saves player data,
 * refreshes the player controller and plays a sound. After a purchase, ResetItemAfterBuy asks the
 * BlackMarket singleton for a replacement item and redraws the slot with it. UnlockSlot needs
 * SetAddSlot to have run first, since only SetAddSlot stores the market models, and BuyItem relies
 * on curItem, which SetBlackMarketItem sets.
 */
using solrezo.DataManager;
using solrezo.model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

namespace solrezo.BaseController
{
    public class ItemBlackMarketUI : MonoBehaviour
    {
        public int slotID = 1;
        [SerializeField]
        private GameObject infoObj;
        [SerializeField]
        private TextMeshProUGUI lblName;
        [SerializeField]
        private Image imgItem;
        [SerializeField]
        private TextMeshProUGUI lblNumb;
        [SerializeField]
        private Text lblGems;
        [SerializeField]
        private Text lblCoins;
        [SerializeField]
        private Text lblSale;
        [SerializeField]
        private Image _imgBG;
        [SerializeField]
        private Image imgCenter;
        [SerializeField]
        private Image imgBoder;
        [SerializeField]
        private GameObject gemObj;
        [SerializeField]
        private GameObject coinObj;
        [SerializeField]
        private GameObject saleObj;
        [SerializeField]
        private GameObject exPandObj;
        [SerializeField]
        private Text lblGemsExpand;
        [SerializeField]
        private Text lblCoinsExpand;
        [SerializeField]
        private GameObject gemExpand;
        [SerializeField]
        private GameObject coinExpand;
        [SerializeField]
        private GameObject popupItemDetail;
        [SerializeField]
        private GameObject vipSale;
        /// <summary>
        /// The item this slot shows. SetBlackMarketItem sets it, and BuyItem, ShowItemInfo and
        /// ResetItemAfterBuy read it. It stays null in add-slot mode, so ShowItemInfo does nothing
        /// there.
        /// </summary>
        private BlackMarketItemModel curItem;
        /// <summary>
        /// Saved per-player market state. Its slotExpand counter indexes the slot price list and
        /// goes up by one on each unlock. Only SetAddSlot assigns this field.
        /// </summary>
        private BlackMarketDBModel blackmarketDBModel;
        /// <summary>
        /// Market configuration that holds listSlotPruchase, the price of each extra slot in the
        /// order the slots unlock.
        /// </summary>
        private BlackMarketModel blackMarketModel;

        /// <summary>
        /// Charges for the slot at index slotExpand. Gems are charged when that entry's gem price
        /// is above zero, and coins otherwise: an entry with gem 50 and coins 1000 costs 50 gems.
        /// The funds check runs before the popup, and the charge happens only in the confirm
        /// callback.
        /// </summary>
        public void UnlockSlot()
        {
            // The price is read before the popup opens. If slotExpand equals the list length, the
            // indexer throws.
            var slotexPand = blackMarketModel.listSlotPruchase[blackmarketDBModel.slotExpand];
            var myplayer = GameDataManager.GetInstance().playerData._playerdata;
            if (slotexPand.gem > 0)
            {
                if (myplayer.diamond < slotexPand.gem)
                {
                    MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to unlock");
                    return;
                }

                var _stringnoti = "Add new slot with " + slotexPand.gem + " gem?";
                // The callback captures myplayer and slotexPand, so it charges the price from the
                // entry that was read here.
                MainController.GetInstance().ShowPopupConfirm("", _stringnoti, "Open", () =>
                {
                    myplayer.DecreaseDiamond(slotexPand.gem, Solrezo.DK.UI.CurrencyDestination.BlackMarket);
                    PlayerManager.GetInstance().SavePlayerData();
                    if (SingletonClass<PlayerController>.Instance != null)
                        SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                    // The counter goes up only after the charge, so the next SetAddSlot call reads
                    // the following price. The BlackMarket singleton, if present, is then told to
                    // open the new slot.
                    blackmarketDBModel.slotExpand++;
                    if (SingletonClass<BlackMarket>.Instance != null) SingletonClass<BlackMarket>.Instance.UnlockNewSlot();
                    MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                    SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1);
                }, null);
            }
            else
            {
                // This coin branch follows the gem branch step for step, using money and
                // DecreaseMoney.
                if (myplayer.money < slotexPand.coins)
                {
                    MainController.GetInstance().ShowAlertNoCoins("", "not enough coin to unlock");
                    return;
                }

                var _stringnoti = "Add new slot with " + slotexPand.coins + " coins?";
                MainController.GetInstance().ShowPopupConfirm("", _stringnoti, "Open", () =>
                {
                    myplayer.DecreaseMoney(slotexPand.coins, Solrezo.DK.UI.CurrencyDestination.BlackMarket);
                    PlayerManager.GetInstance().SavePlayerData();
                    if (SingletonClass<PlayerController>.Instance != null)
                        SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                    blackmarketDBModel.slotExpand++;
                    if (SingletonClass<BlackMarket>.Instance != null) SingletonClass<BlackMarket>.Instance.UnlockNewSlot();
                    MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                    SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1);
                }, null);
            }
        }

        /// <summary>
        /// Returns true when the item is a main hero that PlayerManager finds for the player, or an
        /// ally hero whose ID is a key in listAllyHeroesDB. Every other bonus type returns false.
        /// </summary>
        private bool CheckHeroOwner(BlackMarketItemModel _item) 
        {
            var _itembouns = _item.items;

            if (_itembouns.bonusItemTypes == BonusItems.BonusItemType.MainHero) 
            {
                if (PlayerManager.GetInstance().GetMainHeroWithID(_itembouns.itemID) != null) 
                {
                    return true;
                }

                return false;
            }

            if (_itembouns.bonusItemTypes == BonusItems.BonusItemType.AllyHero) 
            {
                if (GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(_itembouns.itemID)) 
                {
                    return true;
                }

                return false;
            }            

            return false;
        }

        /// <summary>
        /// The final price is the base price, minus the item's flat sale amount, minus a 20% cut
        /// for players above VIP level 1. For example, gem 100, gemSale 10 and VIP 2 give 100 - 10
        /// - (int)(100 * 0.2) = 70. The cast truncates the cut, so a base of 99 loses 19, not 19.8.
        /// </summary>
        public void BuyItem()
        {
            
            var myplayer = GameDataManager.GetInstance().playerData._playerdata;
            var discount = 0f;
            if (myplayer.vipLevel > 1)
            {
                discount = 0.2f;
            }
            // coinsOnly picks the currency: any item that is not coin-only is priced in gems.
            if (!curItem.coinsOnly)
            {
                var gemBuy = curItem.gem - curItem.gemSale - (int)(curItem.gem * discount);
                if (myplayer.diamond < gemBuy)
                {
                    MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
                    return;
                }

                var _stringnoti = "Buy items with price " + gemBuy + " gem?";
                // Everything in this callback runs only when the user confirms. The funds check
                // above was made when the popup opened.
                MainController.GetInstance().ShowPopupConfirm("", _stringnoti, "Buy", () =>
                {
                    FirebaseAnalytics.LogEvent("blackMarket_gem");
                    
                    myplayer.DecreaseDiamond(gemBuy, Solrezo.DK.UI.CurrencyDestination.BlackMarket);
                    // The item is granted after the gems are taken and before the save, so the
                    // single SavePlayerData call comes after both changes.
                    GameItemManager.GetInstance().ClaimBlackMarketItem(curItem);
                    MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();

                    PlayerManager.GetInstance().SavePlayerData();
                    if (SingletonClass<PlayerController>.Instance != null)
                        SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                    SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1);

                    // Replaces the bought item with the one the BlackMarket singleton returns and
                    // redraws this slot.
                    ResetItemAfterBuy();
                }, null);
                
            }
            else
            {
                var coinBuy = curItem.coins - curItem.coinSale - (int)(curItem.coins * discount);
                if (myplayer.money < coinBuy)
                {
                    MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to buy");
                    return;
                }

                var _stringnoti = "Buy items with price " + coinBuy + " coins?";
                MainController.GetInstance().ShowPopupConfirm("", _stringnoti, "Buy", () =>
                {
                    FirebaseAnalytics.LogEvent("blackMarket_coins");
                    
                    myplayer.DecreaseMoney(coinBuy, Solrezo.DK.UI.CurrencyDestination.BlackMarket);
                    GameItemManager.GetInstance().ClaimBlackMarketItem(curItem);
                    MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();

                    PlayerManager.GetInstance().SavePlayerData();
                    if (SingletonClass<PlayerController>.Instance != null)
                        SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                    SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1);

                    ResetItemAfterBuy();
                }, null);
            }
        }

        /// <summary>
        /// Does nothing until an item has been set. If this slot has its own detail popup, that
        /// popup gets the item and this component. Otherwise the shared detail popup from
        /// MainController shows the bonus item.
        /// </summary>
        public void ShowItemInfo()
        {
            if (curItem != null)
            {
                if (popupItemDetail != null)
                {
                    popupItemDetail.GetComponent<PopupController>().ShowPopup();
                    popupItemDetail.GetComponent<DetailBlackMarketItem>().ShowGameItemDetail(curItem, this);
                }
                else
                {
                    MainController.GetInstance().ShowPopupItemDetail(curItem.items);
                }
            }
        }

        /// <summary>
        /// Switches the slot into unlock mode and stores the models that UnlockSlot reads. The
        /// label shows the gem price when it is above zero and the coin price otherwise, matching
        /// the currency UnlockSlot charges.
        /// </summary>
        public void SetAddSlot(BlackMarketModel _blackMarketModel,BlackMarketDBModel _blackmarketDBModel)
        {
            blackMarketModel = _blackMarketModel;
            blackmarketDBModel = _blackmarketDBModel;
            infoObj.SetActive(false);
            exPandObj.SetActive(true);
            var nextSlot = blackMarketModel.listSlotPruchase[blackmarketDBModel.slotExpand];
            if (nextSlot.gem > 0)
            {
                gemExpand.SetActive(true);
                coinExpand.SetActive(false);
                lblGemsExpand.text = MPHelper.FormatGameMoney(nextSlot.gem);
            }
            else
            {
                gemExpand.SetActive(false);
                coinExpand.SetActive(true);
                lblCoinsExpand.text = MPHelper.FormatGameMoney(nextSlot.coins);
            }
        }

        /// <summary>
        /// Switches the slot into item mode and draws the item. The price label uses base minus
        /// flat sale minus 20% for VIP levels above 1, the same terms BuyItem charges.
        /// </summary>
        public void SetBlackMarketItem(BlackMarketItemModel _item)
        {
            var myplayer = GameDataManager.GetInstance().playerData._playerdata;
            var discount = 0f;
            if (myplayer.vipLevel > 1)
            {
                discount = 0.2f;
            }
            if (vipSale != null)
            {
                // The VIP badge is shown exactly when the 20% discount applies.
                vipSale.SetActive(myplayer.vipLevel > 1);
            }
            infoObj.SetActive(true);
            exPandObj.SetActive(false);
            curItem = _item;
            if (lblNumb != null)
                lblNumb.text = "X" + _item.items.numbItems;
            imgItem.sprite = GamePrefabsManager.GetInstance().GetBonusItemSprite(_item.items);
            if(lblName!=null)
                lblName.text = _item.items.itemName;
            if (!_item.coinsOnly)
            {
                gemObj.SetActive(true);
                coinObj.SetActive(false);
                lblGems.text = MPHelper.FormatGameMoney(_item.gem - _item.gemSale - _item.gem * discount);
                // The badge shows the sale value as a percentage and appears only when sale is
                // positive. The price above subtracts the flat gemSale amount instead.
                saleObj.SetActive(_item.sale > 0);
                lblSale.text = "-" + _item.sale + "%";
            }
            else
            {
                gemObj.SetActive(false);
                coinObj.SetActive(true);
                lblCoins.text = MPHelper.FormatGameMoney(_item.coins - _item.coinSale - (_item.coins * discount));
                saleObj.SetActive(_item.sale > 0);
                lblSale.text = "-" + _item.sale + "%";
            }


            var itembouns = _item.items;

            // An itemID of -1 skips the lookup and always gets the Epic frame. _imgBG is left as
            // it was in this case.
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
                // Bonus types not listed below stay Common. The rarity value is cast to int, and
                // that number selects the sprite from each list.
                var _type = GameItemsType.Common;
                switch (itembouns.bonusItemTypes)
                {
                    case BonusItems.BonusItemType.ItemWeapon:

                    case BonusItems.BonusItemType.ItemArmor:

                    case BonusItems.BonusItemType.ItemArtifact:

                    case BonusItems.BonusItemType.Material:
                        // Weapons, armor, artifacts and materials all use the same item lookup by
                        // ID.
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
                        // A recipe with no craft model is logged and shown as Common instead of
                        // stopping the redraw.
                        if (_crafModel == null)
                        {
                            Debug.LogError("==> " + itembouns.itemID);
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
                if (_imgBG != null)
                {
                    _imgBG.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)_type];
                    _imgBG.color = Color.white;
                }
            }
        }

        public void ResetItemAfterBuy()
        {
            // Without the BlackMarket singleton, the slot keeps showing the bought item.
            if (SingletonClass<BlackMarket>.Instance != null)
            {
                SetBlackMarketItem(SingletonClass<BlackMarket>.Instance.ResetItemAfterBuy(curItem));
            }
        }
    }
}
