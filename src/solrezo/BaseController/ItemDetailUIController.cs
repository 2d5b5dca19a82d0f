/*
 * Fills an item detail panel from an ItemModel and handles the panel's equip, upgrade and sell
 * buttons. SetItemDetail stores the item in curItem. For a material it shows the map-collect view;
 * otherwise it shows the stat view and the buttons. It then writes the stat and rarity visuals,
 * works out a sell price, and sets the equip controls from whichever hero screen is live:
 * ListHeroesController or AlliesDetailControl. ReloadItem re-reads only the stats and level of
 * curItem. The three action handlers all work on curItem, and SellItemAction reuses the price from
 * the last SetItemDetail call, so SetItemDetail must run before any button is used.
 */
using solrezo.DataManager;
using solrezo.Items;
using solrezo.model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class ItemDetailUIController : MonoBehaviour
    {
        [SerializeField]
        private solrezo.UI.GameItemDetail gameItemDetail;
        [SerializeField]
        private GameObject bloodObj;
        [SerializeField]
        private GameObject damageObj;
        [SerializeField]
        private GameObject armorObj;
        [SerializeField]
        private GameObject atkSpeedObj;
        [SerializeField]
        private GameObject critObj;
        [SerializeField]
        private Image imgCenter;
        [SerializeField]
        private Image imgBoder;
        [SerializeField]
        private Image imgItems;
        [SerializeField]
        private Text lblItemName;
        [SerializeField]
        private TextMeshProUGUI lblItemDes;
        [SerializeField]
        private Text lblDamage;
        [SerializeField]
        private Text lblCompareDamage;
        [SerializeField]
        private Text lblAttachSpeed;
        [SerializeField]
        private Text lblCompareAttachSpeed;
        [SerializeField]
        private Text lblCrit;
        [SerializeField]
        private Text lblCompareCrit;
        [SerializeField]
        private Text lblAmor;
        [SerializeField]
        private Text lblCompareArmor;
        [SerializeField]
        private Text lblBlood;
        [SerializeField]
        private Text lblCompareBlood;
        [SerializeField]
        private Text lvlLevel;
        [SerializeField]
        private Text lblHeroType;
        [SerializeField]
        private Text lblRare;
        [SerializeField]
        private GameObject btnUpgrade;
        [SerializeField]
        private GameObject btnEquip;

        [SerializeField]
        private GameObject mapCollectOBj;
        [SerializeField]
        private GameObject detailObj;
        [SerializeField]
        private GameObject btnObj;

        [SerializeField]
        private ItemUpgradeController _itemUpgrade;
        /// <summary>
        /// Item last passed to SetItemDetail. ReloadItem, EquipAction, UpgradeAction and
        /// SellItemAction all read it, and it stays null until the first SetItemDetail call.
        /// </summary>
        private solrezo.Items.ItemModel curItem;
        [Header("Sell ")]
        [SerializeField]
        private TextMeshProUGUI lblSellMoney;
        [SerializeField]
        private Image imgCoinsGem;
        /// <summary>
        /// Serialized, but SetItemDetail overwrites sellCoins and sellGems whenever lblSellMoney is
        /// assigned. SellItemAction hands whatever they last held to the sell popup.
        /// </summary>
        [SerializeField]
        private int sellCoins;
        [SerializeField]
        private int sellGems;
        /// <summary>
        /// Index 0 is the icon shown when the price is in coins, index 1 when it is in gems, so the
        /// array needs at least two entries.
        /// </summary>
        [SerializeField]
        private Sprite[] sprCoinsGems;

        [SerializeField]
        private TextMeshProUGUI lblSellMaterialMoney;
        [SerializeField]
        private Image imgMaterialCoinsGem;
        [SerializeField]
        private TextMeshProUGUI lblEquip;
        /// <summary>
        /// Redraws the whole panel for _items. _itemCompare is only forwarded to gameItemDetail and
        /// only for non-material items, so it changes nothing else here.
        /// </summary>
        public void SetItemDetail(solrezo.Items.ItemModel _items, solrezo.Items.ItemModel _itemCompare = null)
        {
            curItem = _items;
            // The item sprite, the material toggle, the stat-row visibility and the rarity art are
            // all inside this check. A panel without imgItems skips every one of them, including
            // hiding the stat rows.
            if (imgItems != null)
            {
                imgItems.sprite = GamePrefabsManager.GetInstance().GetItemSprite(_items);

                // A material gets the map-collect view instead of the stat block and the button
                // row, which is why the two toggles below take opposite values.
                bool isMaterial = (_items.itemType == Items.ItemType.Material);
                if (detailObj != null)
                {
                    detailObj.SetActive(!isMaterial);
                }
                if (btnObj != null)
                {
                    btnObj.SetActive(!isMaterial);
                }

                //map collect
                if (mapCollectOBj != null)
                {
                    mapCollectOBj.SetActive(isMaterial);
                    if (isMaterial)
                    {
                        // Assumes mapCollectOBj carries a MapCollectController; only materials are
                        // passed to it.
                        mapCollectOBj.GetComponent<MapCollectController>().SetItemId(_items);
                    }
                }

                // Each stat row shows only when that stat at the item's current level is above
                // zero. For example, an item whose armor value is 0 at its level hides armorObj
                // but keeps the other rows.
                if (!isMaterial)
                {
                    if (bloodObj != null)
                    {
                        bloodObj.SetActive(curItem.GetItemBloodBulf(curItem.level) > 0);
                    }
                    if (damageObj != null)
                    {
                        damageObj.SetActive(curItem.GetItemDamage(curItem.level) > 0);
                    }

                    if (armorObj != null)
                    {
                        armorObj.SetActive(curItem.GetItemArmorBulf(curItem.level) > 0);
                    }
                    if (atkSpeedObj != null)
                    {
                        atkSpeedObj.SetActive(curItem.GetItemAtkRate(curItem.level) > 0);
                    }
                    if (critObj != null)
                    {
                        critObj.SetActive(curItem.GetItemCritBulf(curItem.level) > 0);
                    }
                }
                
                if (imgCenter != null)
                {
                    // The gameItemType enum value, cast to int, is the index into the rarity
                    // background list. The same index selects the border sprite below and the
                    // label colour from GameConstant.colorItemBoder, so all three lists must
                    // follow the enum order.
                    imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)_items.gameItemType];
                    imgCenter.color = Color.white;
                }

                if (imgBoder != null)
                {
                    imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)_items.gameItemType];
                    imgBoder.color = Color.white;
                }

                Color c;
                // The success result of the parse is not checked; c takes whatever
                // TryParseHtmlString produced for this rarity's colour string.
                ColorUtility.TryParseHtmlString(GameConstant.colorItemBoder[(int)_items.gameItemType], out c);
                if (lblRare != null)
                {
                    lblRare.text = _items.gameItemType.ToString();
                    lblRare.color = c;
                }
            }

            if (lblItemName != null)
            {
                lblItemName.text = curItem.name;
            }
            if (lblItemDes != null)
            {
                lblItemDes.text = curItem.description;
            }

            //Damage
            if (lblDamage != null)
            {
                // Every stat, and the level below, is formatted with the same
                // MPHelper.FormatGameMoney helper used for prices.
                lblDamage.text = MPHelper.FormatGameMoney(curItem.GetItemDamage(curItem.level));
            }

            //Atk Speed
            if (lblAttachSpeed != null)
            {
                lblAttachSpeed.text = MPHelper.FormatGameMoney(curItem.GetItemAtkRate(curItem.level));
            }

            //Crit
            if (lblCrit != null)
            {
                lblCrit.text = MPHelper.FormatGameMoney(curItem.GetItemCrit(curItem.level));
            }
            //Armor 
            if (lblAmor != null)
            {
                lblAmor.text = MPHelper.FormatGameMoney(curItem.GetItemArmorBulf(curItem.level));
            }

            //Blood
            if (lblBlood != null)
            {
                lblBlood.text = MPHelper.FormatGameMoney(curItem.GetItemBloodBulf(curItem.level));
            }

            //Level
            if (lvlLevel != null)
            {
                lvlLevel.text = "Lv " + MPHelper.FormatGameMoney(curItem.level);
            }

            //type
            if (lblHeroType != null)
            {
                lblHeroType.text = curItem.characterType.ToString();
            }

            // An equip value of 1 means the item is worn, so the button offers UnEquip and the
            // equip hint is cleared. The else branch only relabels the button and leaves lblEquip
            // for the hero checks further down.
            if (curItem.equip == 1)
            {
                if (btnEquip != null)
                {
                    btnEquip.GetComponentInChildren<TextMeshProUGUI>().text = "UnEquip";
                }
                if (lblEquip != null)
                {
                    lblEquip.text = "";
                }
            }
            else
            {
                if (btnEquip != null)
                {
                    btnEquip.GetComponentInChildren<TextMeshProUGUI>().text = "Equip";
                }
            }

            //sell 
            if (lblSellMoney != null)
            {


                // The sell price comes from the black-market entry when one exists: 10% of the
                // listed price minus its sale amount, cut down to an int. For example, coins 1000
                // and coinSale 200 give (800 × 0.1) = 80 coins, and 15 × 0.1 = 1.5 becomes 1.
                // Without an entry, the coin price is taken from the itemSellMoney table by rarity
                // index, and the gem price stays 0.
                BlackMarketItemModel sellModel = BlackMarketManager.GetInstance().GetBlackMarketItemWithItem(curItem);
                sellCoins = 0;
                sellGems = 0;
                if (sellModel != null)
                {
                    sellCoins = (int)((sellModel.coins-sellModel.coinSale) * 0.1f);
                    sellGems = (int)((sellModel.gem - sellModel.gemSale) * 0.1f);
                }
                else
                {
                    sellCoins = GamePrefabsManager.GetInstance().itemSellMoney[(int)_items.gameItemType];
                }

                // When both computed prices are zero, the item falls back to selling for 100
                // coins, so the panel never offers a free sale.
                if (sellGems == 0 && sellCoins == 0)
                {
                    sellCoins = 100;
                }
               
                // Coins win whenever they are positive, and the gem price is shown only when coins
                // are zero or less. For example, coins 0 and gems 5 show "5" with the gem icon.
                if (sellCoins <= 0)
                {
                    lblSellMoney.text = MPHelper.FormatGameMoney(sellGems);
                    imgCoinsGem.sprite = sprCoinsGems[1];
                }
                else
                {
                    lblSellMoney.text = MPHelper.FormatGameMoney(sellCoins);
                    imgCoinsGem.sprite = sprCoinsGems[0];
                }

                // The material sell label mirrors the same coin-or-gem choice and the same
                // numbers.
                if (lblSellMaterialMoney != null)
                {
                    if (sellCoins <= 0)
                    {
                        lblSellMaterialMoney.text = MPHelper.FormatGameMoney(sellGems);
                        imgMaterialCoinsGem.sprite = sprCoinsGems[1];
                    }
                    else
                    {
                        lblSellMaterialMoney.text = MPHelper.FormatGameMoney(sellCoins);
                        imgMaterialCoinsGem.sprite = sprCoinsGems[0];
                    }
                }
            }
            
            // ListHeroesController is checked first, and AlliesDetailControl is used only when it
            // is absent. Both branches run the same rules and differ only in where the current
            // hero comes from.
            if (ListHeroesController.Instance != null)
            {
                HeroUIController hero = ListHeroesController.Instance.GetCurrentHero();
                // This test uses characterType rather than itemType. An item whose character type
                // is Material hides both the equip and the upgrade button.
                if (_items.characterType == CharacterType.Material)
                {
                    if (btnEquip != null)
                    {
                        btnEquip.SetActive(false);
                        btnUpgrade.SetActive(false);
                    }
                }
                else
                {
                    if (btnEquip != null)
                    {
                        btnEquip.SetActive(true);
                        btnUpgrade.SetActive(true);
                        // Equipping is blocked when the item is tied to a character type other
                        // than the current hero's. An item typed All fits every hero.
                        if (_items.characterType != CharacterType.All && _items.characterType != hero.GetCurentHero().characterTypes)
                        {
                            btnEquip.GetComponent<Button>().interactable = false;
                            if (lblEquip != null)
                            {
                                lblEquip.text = " Can't be equipped for this character ";
                                lblEquip.color = Color.red;
                            }
                        }
                        else
                        {
                            btnEquip.GetComponent<Button>().interactable = true;
                            if (lblEquip != null)
                            {
                                lblEquip.text = "Can be Equip ";
                                lblEquip.color = Color.green;
                                // An already-equipped item clears the green hint, matching the
                                // UnEquip label set earlier.
                                if (curItem.equip == 1)
                                {
                                    lblEquip.text = "";
                                }
                            }
                        }
                    }
                }
            }
            else if (AlliesDetailControl.Instance != null)
            {
                // Same rules as the branch above, with the hero taken from the allies detail
                // screen.
                HeroUIController hero = AlliesDetailControl.Instance.heroDetailUI;
                if (_items.characterType == CharacterType.Material)
                {
                    if (btnEquip != null)
                    {
                        btnEquip.SetActive(false);
                        btnUpgrade.SetActive(false);
                    }
                }
                else
                {
                    if (btnEquip != null)
                    {
                        btnEquip.SetActive(true);
                        btnUpgrade.SetActive(true);
                        if (_items.characterType != CharacterType.All && _items.characterType != hero.GetCurentHero().characterTypes)
                        {
                            btnEquip.GetComponent<Button>().interactable = false;
                            if (lblEquip != null)
                            {
                                lblEquip.text = " Can't be equipped for this character ";
                                lblEquip.color = Color.red;
                            }
                        }
                        else
                        {
                            btnEquip.GetComponent<Button>().interactable = true;
                            if (lblEquip != null)
                            {
                                lblEquip.text = "Can be Equip ";
                                lblEquip.color = Color.green;
                                if (curItem.equip == 1)
                                {
                                    lblEquip.text = "";
                                }
                            }
                        }
                    }
                }
            }

            // Runs after the hero checks and overrides their visibility: on the home screen, the
            // equip button shows only while the Heroes tab is open.
            if (HomeController.Instance != null)
            {
                if (btnEquip != null)
                {
                    btnEquip.SetActive(HomeController.Instance.curHomeTab == HomeController.HomeTab.Heroes);
                }
            }

            if (gameItemDetail != null)
            {
                if (_items.itemType != Items.ItemType.Material)
                {

                    // Materials are never passed to gameItemDetail, so its content stays as it was
                    // for the previous non-material item.
                    gameItemDetail.SetItemDetail(_items, _itemCompare);
                }
            }

            if (_itemUpgrade != null)
            {
                // Passes this panel to the upgrade controller together with the current item.
                _itemUpgrade.SetItemDetail(curItem,this);
            }
        }

        /// <summary>
        /// Re-reads stats and level from curItem without touching sprites, rarity art, sell price
        /// or buttons. Unlike SetItemDetail, the row visibility here is not gated by imgItems or by
        /// the material check. It does nothing while curItem is null.
        /// </summary>
        public void ReloadItem()
        {
            if (curItem != null)
            {
                if (bloodObj != null)
                {
                    bloodObj.SetActive(curItem.GetItemBloodBulf(curItem.level) > 0);
                }
                if (damageObj != null)
                {
                    damageObj.SetActive(curItem.GetItemDamage(curItem.level) > 0);
                }
                if (armorObj != null)
                {
                    armorObj.SetActive(curItem.GetItemArmorBulf(curItem.level) > 0);
                }
                if (atkSpeedObj != null)
                {
                    atkSpeedObj.SetActive(curItem.GetItemAtkRate(curItem.level) > 0);
                }
                if (critObj != null)
                {
                    critObj.SetActive(curItem.GetItemCritBulf(curItem.level) > 0);
                }

                if (lblDamage != null)
                {
                    lblDamage.text = MPHelper.FormatGameMoney(curItem.GetItemDamage(curItem.level));
                }

                //Atk Speed
                if (lblAttachSpeed != null)
                {
                    lblAttachSpeed.text = MPHelper.FormatGameMoney(curItem.GetItemAtkRate(curItem.level));
                }

                //Crit
                if (lblCrit != null)
                {
                    lblCrit.text = MPHelper.FormatGameMoney(curItem.GetItemCrit(curItem.level));
                }
                //Armor 
                if (lblAmor != null)
                {
                    lblAmor.text = MPHelper.FormatGameMoney(curItem.GetItemArmorBulf(curItem.level));
                }

                //Blood
                if (lblBlood != null)
                {
                    lblBlood.text = MPHelper.FormatGameMoney(curItem.GetItemBloodBulf(curItem.level));
                }

                //Level
                if (lvlLevel != null)
                {
                    lvlLevel.text = "Lv " + MPHelper.FormatGameMoney(curItem.level);
                }

                if (gameItemDetail != null)
                {
                    if (curItem.itemType != Items.ItemType.Material)
                    {
                        // Passes null as the comparison item, so any comparison shown by
                        // gameItemDetail is replaced.
                        gameItemDetail.SetItemDetail(curItem, null);
                    }
                }
            }

        }
        /// <summary>
        /// Toggles the equip state of curItem through whichever hero screen is live. An item with
        /// equip == 1 is unequipped; any other value is equipped.
        /// </summary>
        public void EquipAction()
        {
            if (curItem != null)
            {
                if (curItem.equip == 1)
                {

                    if (ListHeroesController.Instance != null)
                    {
                        ListHeroesController.Instance.UnEquipItem(curItem);
                        SoundManager.GetInstance().PlaySound(SoundManager.Failed_Equip_sfx, 1);
                    }
                    else if (AlliesDetailControl.Instance != null)
                    {
                        AlliesDetailControl.Instance.UnEquipItem(curItem);
                        SoundManager.GetInstance().PlaySound(SoundManager.Failed_Equip_sfx, 1);
                    }

                    // Redraws the panel so the button label and the hint follow the new state.
                    // This runs even when neither hero screen exists. The equip branch below does
                    // not redraw here.
                    SetItemDetail(curItem, null);
                }
                else
                {
                    if (ListHeroesController.Instance != null)
                    {
                        ListHeroesController.Instance.EquipItem(curItem);
                        SoundManager.GetInstance().PlaySound(SoundManager.Equip_sfx, 1);
                    }
                    else if (AlliesDetailControl.Instance != null)
                    {
                        AlliesDetailControl.Instance.EquipItem(curItem);
                        SoundManager.GetInstance().PlaySound(SoundManager.Failed_Equip_sfx, 1);
                    }
                }

            }
        }

        /// <summary>
        /// Delegates to PopupItemsController and passes this panel with the item. Without that
        /// controller the button does nothing.
        /// </summary>
        public void UpgradeAction()
        {
            if (PopupItemsController.Instance != null)
            {
                PopupItemsController.Instance.UpgradeItem(curItem, this);
            }
        }

        /// <summary>
        /// Only items that are not worn (equip == 0) can be sold. The popup receives the gem and
        /// coin prices computed by the last SetItemDetail call.
        /// </summary>
        public void SellItemAction()
        {
            if (curItem.equip == 0)
            {
                MainController.GetInstance().ShowPopupSellItems(curItem, sellGems, sellCoins);
            }
        }
    }
}
