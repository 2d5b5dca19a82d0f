/*
 * Displays one special offer card and runs its purchase flow. SetSpecialOfferData fills the card
 * from a SpecialOfferModel. It first prices the offer from its own gemBuy and coinBuy with the
 * sale percentage applied. Then, by bonus item type, it looks up the real item, hero, black market
 * entry, loot box or recipe to choose a rarity frame, and for black market items and loot boxes it
 * recomputes the prices from those sources. BuyItem branches on the same type, and each path
 * checks the balance, then asks for confirmation, and deducts currency, grants the reward and
 * saves only inside the confirm callback.
 */
using UnityEngine;
using solrezo.DataManager;
using UnityEngine.UI;
using solrezo.Character;
using PathologicalGames;
using solrezo.Items;
using solrezo.model;
using Solrezo.DK.UI;
using solrezo.BaseController;

namespace solrezo.UI
{
public class SpecialOfferItemUI : MonoBehaviour
{
    [SerializeField]
    private Text lblName;
    [SerializeField]
    private Image imgItem;
    [SerializeField]
    private Text lblNumb;
    [SerializeField]
    private Text lblGems;
    /// <summary>
    /// Shows the gem price after the sale percentage. lblGems shows the price before it.
    /// </summary>
    [SerializeField]
    private Text lblSafeGems;

    [SerializeField]
    private Text lblCoins;
    /// <summary>
    /// Shows the coin price after the sale percentage. lblCoins shows the price before it.
    /// </summary>
    [SerializeField]
    private Text lblSaleCoins;
    [SerializeField]
    private Text lblSale;

    [SerializeField]
    private Image imgCenter;

    [SerializeField]
    private Image imgBoder;

    [SerializeField]
    private GameObject gemObj;
    [SerializeField]
    private GameObject coinObj;
    /// <summary>
    /// Sale badge, shown only when the offer's sale is above zero.
    /// </summary>
    [SerializeField]
    private GameObject saleObj;



    /// <summary>
    /// The offer last applied to the card. ShowItemInfo and BuyItem read the item and its count
    /// from here.
    /// </summary>
    private SpecialOfferModel curItem;

    public void SetSpecialOfferData(SpecialOfferModel _item)
    {
        // Passing the same offer again leaves the card as it is.
        if (this.curItem != _item)
        {
            this.curItem = _item;
            if (this.lblNumb != null)
            {
                this.lblNumb.text = "X"+_item.items.numbItems.ToString();
            }
            this.imgItem.sprite = GamePrefabsManager.GetInstance().GetBonusItemSprite(_item.items);
            this.lblName.text = _item.items.itemName;
            // The percent label is written even when the badge is hidden.
            this.saleObj.SetActive(_item.items.sale > 0);
            this.lblSale.text = _item.items.sale+"%";

            // A positive gemBuy shows the gem price block. Otherwise the coin block is shown.
            if (_item.items.gemBuy>0)
            {
                this.gemObj.SetActive(true);
                this.coinObj.SetActive(false);
            }
            else
            {
                this.gemObj.SetActive(false);
                this.coinObj.SetActive(true);
            }
            this.lblGems.text = MPHelper.FormatGameMoney(_item.items.gemBuy);
            // The sale price is the base price minus the sale percent, truncated toward zero by
            // the int cast. Example: gemBuy 150 with sale 15 gives 150 - 22.5 = 127.5, shown as
            // 127.
            this.lblSafeGems.text = MPHelper.FormatGameMoney((int)(_item.items.gemBuy - (_item.items.gemBuy * _item.items.sale / 100f)));

            this.lblCoins.text = MPHelper.FormatGameMoney(_item.items.coinBuy);
            this.lblSaleCoins.text = MPHelper.FormatGameMoney((int)(_item.items.coinBuy - (_item.items.coinBuy * _item.items.sale / 100f)));



            BonusItems _bonusItem = _item.items;
            // An itemID of -1 skips every lookup and uses the Epic frame.
            if (_bonusItem.itemID == -1)
            {
                if (this.imgCenter != null)
                {
                    this.imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)GameItemsType.Epic];
                    this.imgCenter.color = Color.white;
                }

                if (this.imgBoder != null)
                {
                    this.imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)GameItemsType.Epic];
                    this.imgBoder.color = Color.white;
                }
            }
            else
            {  
                // Common is the fallback frame for types the switch below does not handle, such as
                // RaidTicket and IAPPack.
                GameItemsType gameItemType = GameItemsType.Common;
                switch(_bonusItem.bonusItemTypes)
                {
                    case BonusItems.BonusItemType.ItemWeapon:
                    case BonusItems.BonusItemType.ItemArmor:
                    case BonusItems.BonusItemType.ItemArtifact:
                    case BonusItems.BonusItemType.Material:
                        gameItemType = GameDataManager.GetInstance().GetItemWithId(_bonusItem.itemID).gameItemType;
                        break;
                    case BonusItems.BonusItemType.MainHero:
                        CharacterModel mainHeroModel = GameDataManager.GetInstance().GetMainHeroWithId(_bonusItem.itemID);
                        gameItemType = mainHeroModel.gameItemType;
                        imgItem.sprite = GamePrefabsManager.GetInstance().GetBonusItemSprite(_item.items);
                        break;
                    case BonusItems.BonusItemType.AllyHero:
                        CharacterModel curAllyHero = GameDataManager.GetInstance().GetAlliesHeroWithID(_bonusItem.itemID);
                        gameItemType =curAllyHero.gameItemType;

                        // If the player already owns this ally hero, the whole card is hidden and
                        // the method returns before any frame is set.
                        if (GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(curAllyHero.charID))
                        {
                            gameObject.SetActive(false);
                            return;
                        }
                        break;
                    case BonusItems.BonusItemType.BlackMarketItem:
                        BlackMarketItemModel blackMarketItemModel = BlackMarketManager.GetInstance().GetBlackMarketItemWithID(_bonusItem.itemID);
                        ItemModel item2 = GameDataManager.GetInstance().GetItemWithId(_bonusItem.itemID);
                        // If the sprite lookup throws, the error is logged with the item's id and
                        // type. The card keeps the sprite set earlier.
                        try
                        {this.imgItem.sprite = GamePrefabsManager.GetInstance().GetBonusItemSprite(blackMarketItemModel.items);}
                        catch
                        {
                            Debug.LogError("get sprite error: " + blackMarketItemModel.items.itemID+"  :  "+ blackMarketItemModel.items.bonusItemTypes.ToString());
                        }
                        gameItemType = item2.gameItemType;

                        // Black market pricing overwrites the labels set above. The price is the
                        // market unit price minus the market's own discount, times numbItems, and
                        // the sale labels then apply the offer's sale with rounding. Example: gem
                        // 100, gemSale 20 and numbItems 3 give 240. With sale 10, the sale label
                        // shows 216.
                        int gemPrice = (blackMarketItemModel.gem - blackMarketItemModel.gemSale);
                        gemPrice *= this.curItem.items.numbItems;
                        this.lblGems.text = MPHelper.FormatGameMoney(gemPrice);
                        this.lblSafeGems.text = MPHelper.FormatGameMoney(Mathf.RoundToInt(gemPrice - (gemPrice * _item.items.sale / 100f)));


                        int coinsPrice = (blackMarketItemModel.coins - blackMarketItemModel.coinSale);
                        coinsPrice *= this.curItem.items.numbItems;
                        this.lblCoins.text = MPHelper.FormatGameMoney(coinsPrice);
                        this.lblSaleCoins.text = MPHelper.FormatGameMoney(Mathf.RoundToInt(coinsPrice - (coinsPrice * _item.items.sale / 100f)));

                        // The gem or coin block is chosen again from the recomputed gem total.
                        if (gemPrice > 0)
                        {
                            this.gemObj.SetActive(true);
                            this.coinObj.SetActive(false);
                        }
                        else
                        {
                            this.gemObj.SetActive(false);
                            this.coinObj.SetActive(true);
                        }                        
                        break;
                    case BonusItems.BonusItemType.LootBox:
                        TreaSureModel treasureModel = LootBoxManager.GetInstance().GetTreaSureModelWithID(_bonusItem.itemID);
                        // The loot box sprite list is indexed by treasureType, so its order has to
                        // follow that enum.
                        imgItem.sprite = GamePrefabsManager.GetInstance().GetlistImgLootBoxes()[(int)treasureModel.treasureType];

                        // Loot box tiers map to rarity frames. Gold and Platium both use Epic.
                        switch(treasureModel.treasureType)
                        {
                            case TreaSureModel.TreasureType.Wooden:
                                gameItemType = GameItemsType.Common;
                                break;
                            case TreaSureModel.TreasureType.Silver:
                                gameItemType = GameItemsType.Rare;
                                break;
                            case TreaSureModel.TreasureType.Gold:
                                gameItemType = GameItemsType.Epic;
                                break;
                            case TreaSureModel.TreasureType.Platium:
                                gameItemType = GameItemsType.Epic;
                                break;
                            case TreaSureModel.TreasureType.Diamond:
                                gameItemType = GameItemsType.Legendary;
                                break;
                        }


                        // Loot box prices are the per-box x1Gem and x1Coin times numbItems. The
                        // offer's sale is applied to those totals and rounded for the sale labels.
                        int gem1 = treasureModel.x1Gem * this.curItem.items.numbItems;
                        this.lblGems.text = MPHelper.FormatGameMoney(gem1);
                        this.lblSafeGems.text = MPHelper.FormatGameMoney(Mathf.RoundToInt(gem1 - (gem1 * _item.items.sale / 100f)));

                        int coin = treasureModel.x1Coin * this.curItem.items.numbItems;
                        this.lblCoins.text = MPHelper.FormatGameMoney(coin);
                        this.lblSaleCoins.text = MPHelper.FormatGameMoney(Mathf.RoundToInt(coin - (coin * _item.items.sale / 100f)));

                        if (gem1 > 0)
                        {
                            this.gemObj.SetActive(true);
                            this.coinObj.SetActive(false);
                        }
                        else
                        {
                            this.gemObj.SetActive(false);
                            this.coinObj.SetActive(true);
                        }       
                        break;
                    case BonusItems.BonusItemType.Recipe:
                        gameItemType = CraftManager.GetInstance().GetCraftModelByID(_bonusItem.itemID).gameItemType;
                        break;
                }

                // Both frame sprite lists are indexed by the chosen rarity value.
                if(this.imgCenter != null)
                {
                    this.imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)gameItemType];
                    this.imgCenter.color = Color.white;
                }

                if(this.imgBoder!= null)
                {
                    this.imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)gameItemType];
                    this.imgBoder.color = Color.white;
                }

            }
        }
    }


    /// <summary>
    /// Opens the item detail popup for the current offer. Before any offer is set, it does nothing.
    /// </summary>
    public void ShowItemInfo()
    {
        if(this.curItem!=null)
        {
            MainController.GetInstance().ShowPopupItemDetail(this.curItem.items);
        }
    }

    /// <summary>
    /// Entry point for buying the offer on the card. Plain items and heroes go straight to the
    /// private overload. RaidTicket, IAPPack and any unlisted type do nothing.
    /// </summary>
    public void BuyItem()
    {
        PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
        BonusItems _item = this.curItem.items;
        switch(_item.bonusItemTypes)
        {
            case BonusItems.BonusItemType.ItemWeapon:
            case BonusItems.BonusItemType.ItemArmor:
            case BonusItems.BonusItemType.ItemArtifact:
            case BonusItems.BonusItemType.Material:
            case BonusItems.BonusItemType.AllyHero:
            case BonusItems.BonusItemType.MainHero:
            case BonusItems.BonusItemType.Recipe:
                this.BuyItem(_item);
                break;
            case BonusItems.BonusItemType.BlackMarketItem:
                // The black market offer is repriced onto a new BonusItems copy, so the offer
                // model behind the card is not changed.
                BlackMarketItemModel bMarketItem = BlackMarketManager.GetInstance().GetBlackMarketItemWithID(_item.itemID);
                int gemPrice = (bMarketItem.gem - bMarketItem.gemSale);
                int coinsPrice = (bMarketItem.coins - bMarketItem.coinSale);

                BonusItems bonusItem = new BonusItems();
                bonusItem.CopyDataFromOther(_item);

                // These totals are already multiplied by numbItems, so the overload treats gemBuy
                // and coinBuy as the full price of the purchase.
                bonusItem.gemBuy = gemPrice * this.curItem.items.numbItems;
                bonusItem.coinBuy = coinsPrice * this.curItem.items.numbItems;
                bonusItem.numbItems = this.curItem.items.numbItems;
                this.BuyItem(bonusItem);
                break;
            case BonusItems.BonusItemType.LootBox:
                var treasureModel = LootBoxManager.GetInstance().GetTreaSureModelWithID(_item.itemID);
                // For loot boxes, the sale is applied to one box and rounded before the result is
                // multiplied by numbItems. Example: x1Gem 15, sale 10 and numbItems 3 give 15 -
                // 1.5 = 13.5, which rounds to 14, times 3 = 42 gems.
                int gemSale = Mathf.RoundToInt(treasureModel.x1Gem-treasureModel.x1Gem * _item.sale/100f);
                gemSale*=this.curItem.items.numbItems;


                int coinSale = Mathf.RoundToInt(treasureModel.x1Coin - treasureModel.x1Coin * _item.sale / 100f);
                coinSale*=this.curItem.items.numbItems;

                // A positive gem price takes the gem path. The coin path is used only when the gem
                // price is zero or less.
                if (gemSale > 0)
                {
                    // The balance is checked before the confirm popup is shown. Nothing is
                    // deducted unless the player confirms.
                    if (_myplayer.diamond < gemSale)
                    {
                        MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
                        return;
                    }

                    string notice = "Do you want open  " + treasureModel.name + " with price " + gemSale +" gem?";
                    // On confirm, the gem path closes the popup, deducts the diamonds and saves.
                    // It then passes the box and the offer's count to OpenLootBox.
                    MainController.GetInstance().ShowPopupConfirm("", notice, "Open", () =>
                    {
                        MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                        _myplayer.DecreaseDiamond(gemSale,CurrencyDestination.Shop);
                        PlayerManager.GetInstance().SavePlayerData();

                        MainController.GetInstance().OpenLootBox(treasureModel, curItem.items.numbItems);
                        return;
                    },null);
                    
                }
                else
                {
                    // The coin balance is checked against the rounded total before the popup is
                    // shown.
                    if (_myplayer.money < coinSale)
                    {
                        MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to buy");
                        return;
                    }

                    string notice = "Do you want open  "+treasureModel.name+" with price "+coinSale+" coins?";
                    MainController.GetInstance().ShowPopupConfirm("", notice, "Open", () =>
                    {
                        // The coin path claims one rolled item directly per box in numbItems,
                        // and does not refresh through OpenLootBox.
                        for (int i = 0; i < curItem.items.numbItems; i++)
                        {
                            var mTreasureItem = treasureModel.GetItemLootBox();
                            GameItemManager.GetInstance().ClaimTreasureItem(mTreasureItem);
                        }

                        MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();

                        // Money is deducted after the items are claimed. The data is then saved,
                        // and the player display is refreshed when a PlayerController exists.
                        _myplayer.DecreaseMoney(coinSale,CurrencyDestination.Shop);
                        PlayerManager.GetInstance().SavePlayerData();

                        if (PlayerController.Instance != null)
                        {
                            PlayerController.Instance.UpdatePlayerData();
                        }
                        return;
                    }, null);
                }

                break;
            case BonusItems.BonusItemType.RaidTicket:
                break;
            case BonusItems.BonusItemType.IAPPack:
                break;
        }
    }

    /// <summary>
    /// Shared purchase flow for one BonusItems. It charges gems when gemBuy is positive, otherwise
    /// coins, with the sale percentage applied to the amount and rounded. The same amount is shown
    /// in the confirm text and deducted.
    /// </summary>
    private void BuyItem(BonusItems _item)
    {
        PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
        if (_item.gemBuy > 0)
        {
            // Example: gemBuy 250 with sale 20 gives 250 - 50 = 200 gems.
            int gem1 = Mathf.RoundToInt(_item.gemBuy - _item.gemBuy * _item.sale / 100f);
            if (_myplayer.diamond < gem1)
            {
                    MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
                return;
            }

            string notice = "Buy items with price " + gem1 + " gem?";
            MainController.GetInstance().ShowPopupConfirm("", notice, "Buy", () =>
            {
                // In the gem path the reward is claimed before the diamonds are deducted. The coin
                // path below deducts first.
                GameItemManager.GetInstance().ClaimBonusItem(_item, true);
                MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                _myplayer.DecreaseDiamond(gem1, CurrencyDestination.Shop);
                PlayerManager.GetInstance().SavePlayerData();

                if (PlayerController.Instance != null)
                {
                    PlayerController.Instance.UpdatePlayerData();
                }

                // A bought hero hides this card, and the parent's ContentSizeFitter and
                // HorizontalLayoutGroup are enabled so the row is laid out without it. The parent
                // has to carry both components.
                if (_item.bonusItemTypes == BonusItems.BonusItemType.AllyHero || _item.bonusItemTypes == BonusItems.BonusItemType.MainHero)
                {
                    this.gameObject.SetActive(false);
                    this.gameObject.transform.parent.GetComponent<ContentSizeFitter>().enabled = true;
                    this.gameObject.transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;
                }

                SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1);
            }, null);
        }
        else
        {
            int coin1 = Mathf.RoundToInt(_item.coinBuy - (_item.coinBuy * _item.sale / 100));
            if (_myplayer.money < coin1)
            {
                    MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to buy");
                return;
            }

            string notice = "Buy items with price " + coin1 + " coins?";
            MainController.GetInstance().ShowPopupConfirm("", notice, "Buy", () =>
            {
                // Coins are taken before the reward is claimed. The rest of this callback follows
                // the same steps as the gem path.
                _myplayer.DecreaseMoney(coin1, CurrencyDestination.Shop);

                GameItemManager.GetInstance().ClaimBonusItem(_item, true);
                MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                
                PlayerManager.GetInstance().SavePlayerData();

                if (PlayerController.Instance != null)
                {
                    PlayerController.Instance.UpdatePlayerData();
                }

                if(_item.bonusItemTypes == BonusItems.BonusItemType.AllyHero ||_item.bonusItemTypes == BonusItems.BonusItemType.MainHero)
                {
                    this.gameObject.SetActive(false);

                    this.gameObject.transform.parent.GetComponent<ContentSizeFitter>().enabled = true;
                    this.gameObject.transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;
                }

                SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1);
            },null);
        }
    }

}
}
