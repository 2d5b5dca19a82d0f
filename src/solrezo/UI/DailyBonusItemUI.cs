/*
 * Shows one reward slot of the daily-login calendar or of the seven-day gift list, and carries out
 * the claim for that slot. The daily path runs SetDailyBonusItem, which DailyGiftController calls
 * once per slot, and then CollectDailyGift when the player claims. The seven-day path runs
 * SeBonusGift7Day, which receives the owning Popup7DayBonusUI, and then CollectGift7Day, which
 * hands out the reward through ClaimBonus7Day. Both paths keep the claimable state in todayGift
 * and compare the slot's day against a counter on the shared player data (loginDay or gift7day).
 * On a claim they advance that counter, save the player, and set a PlayerPrefs flag to 0 so the
 * reward can't be claimed again until the flag reads 1.
 */
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using solrezo.ui;
using UnityEngine;
using UnityEngine.UI;
using System;
using Solrezo.DK.UI;
using Firebase.Analytics;

namespace solrezo.UI
{
    public class DailyBonusItemUI : MonoBehaviour
    {
        [SerializeField] private Text lblDay;
        [SerializeField] private Text lblNumbItem;
        [SerializeField] private Image imgItem;
        [SerializeField] private Image imgBoder;
        /// <summary>
        /// Holds the same BonusItems as _items; the rarity switch in SetDailyBonusItem reads this
        /// one.
        /// </summary>
        private BonusItems _itemBonusItem;
        [SerializeField] private Image _imgBG;
        [SerializeField] private GameObject canCollectObj;
        [SerializeField] private GameObject hasCollectObj;

        /// <summary>
        /// Only SeBonusGift7Day sets this, and ClaimBonus7Day uses it to show item lists or close
        /// the seven-day popup.
        /// </summary>
        private Popup7DayBonusUI popup7dayGift;

        /// <summary>
        /// True only while this slot may be claimed; both collect methods do nothing while it is
        /// false.
        /// </summary>
        private bool todayGift = false;

        private BonusItems _items;

        public void SetDailyBonusItem(BonusItems items, int day)
        {
            _items = items;
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            // Both conditions must hold: the PlayerPrefs "DailyGiftLogin" flag is 1 and this slot
            // is the player's current login day. With loginDay 4 and the flag at 1, only the slot
            // for day 4 becomes claimable.
            todayGift = PlayerPrefs.GetInt("DailyGiftLogin") == 1 && _myplayer.loginDay == day;

            lblNumbItem.text = _items.numbItems.ToString();
            // There are three states. Days before loginDay show the collected marker, the current
            // day shows the claim marker only when todayGift is set, and later days show neither.
            // With loginDay 4, days 1–3 read as collected, day 4 may be claimable and days 5
            // onward are blank.
            if(_myplayer.loginDay > day)
            {
                hasCollectObj.SetActive(true);
                canCollectObj.SetActive(false);
            } else if (_myplayer.loginDay == day)
            {
                hasCollectObj.SetActive(false);
                canCollectObj.SetActive(todayGift);
            } else
            {
                hasCollectObj.SetActive(false);
                canCollectObj.SetActive(false);
            }
            lblDay.text = "Day " + day;
            _itemBonusItem = _items;

            // Reward kinds that the switch below doesn't list, such as LootBox, keep the Common
            // frame.
            GameItemsType type = GameItemsType.Common;
            imgItem.sprite = GamePrefabsManager.GetInstance().GetBonusItemSprite(_items);
            switch (_itemBonusItem.bonusItemTypes)
            {
                case BonusItems.BonusItemType.ItemWeapon:
                case BonusItems.BonusItemType.ItemArmor:
                case BonusItems.BonusItemType.ItemArtifact:
                case BonusItems.BonusItemType.Material:
                    // Equipment and materials look up their rarity through the item data by
                    // itemID; heroes and recipes below use their own lookups.
                    type = GameDataManager.GetInstance().GetItemWithId(_itemBonusItem.itemID).gameItemType;
                    break;
                case BonusItems.BonusItemType.MainHero:
                    type = GameDataManager.GetInstance().GetMainHeroWithId(_itemBonusItem.itemID).gameItemType;
                    break;
                case BonusItems.BonusItemType.AllyHero:
                    type = GameDataManager.GetInstance().GetAlliesHeroWithID(_itemBonusItem.itemID).gameItemType;
                    break;
                case BonusItems.BonusItemType.Recipe:
                    type = CraftManager.GetInstance().GetCraftModelByID(_itemBonusItem.itemID).gameItemType;
                    break;
                case BonusItems.BonusItemType.Coins:
                case BonusItems.BonusItemType.Gem:
                    type = GameItemsType.Rare;
                    break;
            }

            if (imgBoder != null)
            {
                // The enum value is used directly as the list index, so the sprite lists must
                // follow the order of GameItemsType.
                imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)type];
                imgBoder.color = Color.white;
            }
            if (_imgBG != null)
            {
                _imgBG.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)type];
            }
        }

        public void CollectDailyGift()
        {
            if(todayGift)
            {
                // The flag is cleared before any other work, so a second tap during the claim
                // can't grant the reward twice.
                todayGift = false;
                PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
                // The event name carries the day number before it is increased below.
                FirebaseAnalytics.LogEvent("dailybonus_"+_myplayer.loginDay);
                _myplayer.loginDay++;
                _myplayer.lastTimePlay = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                // The login counter runs 1..30 and wraps: claiming on day 30 takes it to 31, which
                // resets it to 1.
                if (_myplayer.loginDay > 30)
                {
                    _myplayer.loginDay = 1;
                }
                try
                {
                    GameItemManager.GetInstance().ClaimBonusItem(_items,true);
                } catch { }
                // Saving happens after the reward is granted, so the advanced day and the new
                // items are stored together.
                PlayerManager.GetInstance().SavePlayerData();
                if (hasCollectObj != null) hasCollectObj.SetActive(true);
                if (canCollectObj != null) canCollectObj.SetActive(false);
                // Clearing the flag makes every slot unclaimable when the calendar is rebuilt, and
                // DailyGiftController.Start also uses it to disable the claim button.
                PlayerPrefs.SetInt("DailyGiftLogin", 0);
                PlayerPrefs.Save();

                // Loot boxes skip the flying-reward animation in
                // DailyGiftController.ShowBonusItem.
                if (_items.bonusItemTypes != BonusItems.BonusItemType.LootBox)
                {
                    if (SingletonClass<DailyGiftController>.Instance != null) SingletonClass<DailyGiftController>.Instance.ShowBonusItem(_items,this.gameObject);
                }
                SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);
            }
        }


        /// <summary>
        /// The caller decides whether claiming is allowed through canClaim; PlayerPrefs is not read
        /// here.
        /// </summary>
        public void SeBonusGift7Day(bool canClaim, int day, Popup7DayBonusUI _popup7Day)
        {
            todayGift = canClaim;
            popup7dayGift = _popup7Day;
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            // Uses the same three-state rule as the daily calendar, but counts against gift7day.
            if (_myplayer.gift7day > day)
            {
                hasCollectObj.SetActive(true);
                canCollectObj.SetActive(false);
            }
            else if (_myplayer.gift7day == day)
            {
                hasCollectObj.SetActive(false);
                canCollectObj.SetActive(todayGift);
            }
            else
            {
                hasCollectObj.SetActive(false);
                canCollectObj.SetActive(false);
            }
        }

        public void CollectGift7Day()
        {
            if (todayGift)
            {
                todayGift = false;
                PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
                FirebaseAnalytics.LogEvent("7daybonus_" + _myplayer.gift7day);
                // Receives the day before it is increased, so the first claim, with gift7day at 0,
                // pays out case 0.
                ClaimBonus7Day(_myplayer.gift7day);
                _myplayer.gift7day++;
                PlayerManager.GetInstance().SavePlayerData();
                hasCollectObj.SetActive(true);
                canCollectObj.SetActive(false);
                // Setting this flag to 0 blocks another seven-day claim until it reads 1 again.
                PlayerPrefs.SetInt("Gift7DayLogin",0);
                PlayerPrefs.Save();
            }
        }

        private void ClaimBonus7Day(int day)
        {
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);
            // Days 0, 1 and 5 add currency at once, refresh the player display, save, show the
            // amount and close the seven-day popup. Days 2–4 only build a list of items and pass
            // it to the popup's ShowListItemBonus. Day 6 unlocks main hero 3. Any other value only
            // plays the sound above.
            switch(day)
            {
                case 0:
                    _myplayer.IncreaseMoney(5000, CurrencyDestination.Others);
                    if (SingletonClass<PlayerController>.Instance != null)
                        SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                    PlayerManager.GetInstance().SavePlayerData();
                    MainController.GetInstance().ShowPopupAddMoney(5000, 0, 0,0);
                    popup7dayGift.GetComponent<PopupController>().ClosePopup();
                    break;
                case 1:
                    _myplayer.IncreaseDiamond(100, CurrencyDestination.Others);
                    if (SingletonClass<PlayerController>.Instance != null)
                        SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                    PlayerManager.GetInstance().SavePlayerData();
                    MainController.GetInstance().ShowPopupAddMoney(0, 100, 0,0);
                    popup7dayGift.GetComponent<PopupController>().ClosePopup();
                    break;
                case 2:
                    // Three armor pieces, one of each. This method adds nothing to the inventory
                    // itself; it only hands the list to the popup.
                    var listItem2 = new System.Collections.Generic.List<BonusItems>();
                    BonusItems item211 = new BonusItems();
                    item211.bonusItemTypes = BonusItems.BonusItemType.ItemArmor;
                    item211.numbItems = 1;
                    item211.itemID = 209;
                    item211.itemName = "Steel Light Armor";
                    listItem2.Add(item211);

                    BonusItems item212 = new BonusItems();
                    item212.bonusItemTypes = BonusItems.BonusItemType.ItemArmor;
                    item212.numbItems = 1;
                    item212.itemID = 202;
                    item212.itemName = "Plate Mail";
                    listItem2.Add(item212);


                    BonusItems item213 = new BonusItems();
                    item213.bonusItemTypes = BonusItems.BonusItemType.ItemArmor;
                    item213.numbItems = 1;
                    item213.itemID = 217;
                    item213.itemName = "Silver Robe";
                    listItem2.Add(item213);
                    if(popup7dayGift != null)
                         popup7dayGift.ShowListItemBonus(listItem2);
                    break;
                case 3:
                    // Three weapons, one of each, passed to the popup in the same way as day 2.
                    var listItem3 = new System.Collections.Generic.List<BonusItems>();
                    BonusItems item311 = new BonusItems();
                    item311.bonusItemTypes = BonusItems.BonusItemType.ItemWeapon;
                    item311.numbItems = 1;
                    item311.itemID = 11;
                    item311.itemName = "Elvish Wooden Bow";
                    listItem3.Add(item311);

                    BonusItems item312 = new BonusItems();
                    item312.bonusItemTypes = BonusItems.BonusItemType.ItemWeapon;
                    item312.numbItems = 1;
                    item312.itemID = 2;
                    item312.itemName = "Broad sword";
                    listItem3.Add(item312);


                    BonusItems item313 = new BonusItems();
                    item313.bonusItemTypes = BonusItems.BonusItemType.ItemWeapon;
                    item313.numbItems = 1;
                    item313.itemID = 20;
                    item313.itemName ="Elvish Wooden Staff";
                    listItem3.Add(item313);
                    if (popup7dayGift != null)
                        popup7dayGift.ShowListItemBonus(listItem3);
                    break;
                case 4:
                    // A single artifact reward, passed to the popup in the same way.
                    var listItem4 = new System.Collections.Generic.List<BonusItems>();
                    BonusItems item411 = new BonusItems();
                    item411.bonusItemTypes = BonusItems.BonusItemType.ItemArtifact;
                    item411.numbItems = 1;
                    item411.itemID = 402;
                    item411.itemName = "Vilya";
                    listItem4.Add(item411);
                    if (popup7dayGift != null)
                        popup7dayGift.ShowListItemBonus(listItem4);
                    break;
                case 5:
                    _myplayer.IncreaseDiamond(300, CurrencyDestination.Others);
                    if (SingletonClass<PlayerController>.Instance != null)
                        SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                    PlayerManager.GetInstance().SavePlayerData();
                    MainController.GetInstance().ShowPopupAddMoney(0, 300, 0, 0);
                    popup7dayGift.GetComponent<PopupController>().ClosePopup();
                    break;
                case 6:
                    // The hero is unlocked before it is fetched, so the reward popup shows the
                    // hero model after the unlock.
                    GameItemManager.GetInstance().UnlockMainHero(3);
                    var mainHero = GameDataManager.GetInstance().GetMainHeroWithId(3);
                    GamePopupController.GetInstance().ShowPopupAlliesReward(mainHero, true);
                    popup7dayGift.GetComponent<PopupController>().ClosePopup();
                    break;
            }
        }
    }
}
