/*
 * Shows one in-app pack (an InAppModel) and handles its purchase. A Set method looks up the model
 * in ListIAPManager, and SetBonusPackData fills the labels, takes prices from the matching Tariff
 * in IAPMoneyController.AllPackageIAP, and fills the bonus item rows. BuyPackBonus only starts the
 * store purchase. The controller's OnIapSuccess event then calls back here: other products are
 * ignored, and for this pack the purchase is recorded in PlayerPrefs, logged, and its money,
 * diamonds, stamina and items are granted. Pack state is then marked by packID range. The event
 * subscription is added on enable and removed on disable and destroy.
 */
using Solrezo.DK.UI;
using solrezo.model;
using solrezo.DataManager;
using solrezo.BaseController;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.ui
{
    public class PopupBonusPackUI : MonoBehaviour
    {
        /// <summary>
        /// The pack now shown, stored only by SetBonusPackData; OnIapSuccess and BuyPackBonus read
        /// it, and the local in Start reaches it through that call.
        /// </summary>
        InAppModel bonusModel; //Loai pack 


        [SerializeField] private TextMeshProUGUI lblName; 
        [SerializeField] private TextMeshProUGUI lblPrice;
        [SerializeField] private Text lblSale;
        [SerializeField] private TextMeshProUGUI lblSale2;
        [SerializeField] private TextMeshProUGUI lblDes;
        [SerializeField] private TextMeshProUGUI lblRealPrice;
        [SerializeField] private ItemBonusPackUI itemBonusCoins;
        [SerializeField] private ItemBonusPackUI itemBonusGem;
        
        /// <summary>
        /// Rows in the popup body; when a pack has more items than rows, the first entry is cloned,
        /// so the list needs at least one row whenever a pack has items.
        /// </summary>
        [SerializeField] private List<ItemBonusPackUI> listItemBonus = new List<ItemBonusPackUI>();

        
        /// <summary>
        /// Matching rows in the claim popup shown after purchase, filled and grown the same way as
        /// listItemBonus.
        /// </summary>
        [SerializeField] private List<ItemBonusPackUI> listItemBonusClaim = new List<ItemBonusPackUI>();

        [SerializeField] private GameObject popupClaim; 
        [SerializeField] private GameObject itemCoinsAlone;
        [SerializeField] private GameObject listItem;

        /// <summary>
        /// When set, Start loads pack 100 by itself, the id that OnIapSuccess treats as the VIP
        /// pack.
        /// </summary>
        [SerializeField] bool isPackSubscribe = false;
        [SerializeField] private GameObject iconVip;
        
        private solrezo.BaseController.IAPMoneyController _kingPurchaIAP;


        /// <summary>
        /// Bonus pack number given through SetBonusIAPPack; while it is 0, OnIapSuccess does not
        /// add anything to "BonusPackHasBuy".
        /// </summary>
        int bonusIAPPack = 0;
        // Start is called before the first frame update
        void Start()
        {
            if (isPackSubscribe)
            {
                solrezo.model.InAppModel bonusModel = DataManager.ListIAPManager.GetInstance().GetInAppModelWithPackID(100);
                SetBonusPackData(bonusModel);
            }

            if (iconVip != null)
            {
                // Bobs the VIP icon 30 units up and back over one second, repeating without end.
                LeanTween.moveLocalY(iconVip, iconVip.transform.localPosition.y + 30f, 1f).setLoopPingPong();
            }
        }

        void OnEnable()
        {
            _kingPurchaIAP = solrezo.BaseController.IAPMoneyController.Instance();
            // Removing before adding keeps exactly one handler, even when the popup is enabled
            // again or SetBonusPackData has already subscribed.
            _kingPurchaIAP.OnIapSuccess -= OnIapSuccess;
            _kingPurchaIAP.OnIapSuccess += OnIapSuccess;


        }

        void OnDisable()
        {
            if (_kingPurchaIAP != null)
            {
                _kingPurchaIAP.OnIapSuccess -= OnIapSuccess;
            }
        }

        void OnDestroy()
        {

            _kingPurchaIAP.OnIapSuccess -= OnIapSuccess;
        }

        void OnIapSuccess(Tariff tariff)
        {
            // The event fires for every purchase, so each popup handles only the product whose id
            // matches its own store pack name.
            if (tariff.getProducId() != bonusModel.storePackName)
            {
                return;
            }

            if (bonusIAPPack > 0)
            {
                // Bought bonus numbers are stored as one '#'-joined string: with an empty value,
                // buying 3 gives "3", and a later 5 gives "3#5".
                string bonusPackHasBuy = PlayerPrefs.GetString("BonusPackHasBuy", "");
                if (bonusPackHasBuy.Length > 0)
                {
                    bonusPackHasBuy += "#" + bonusIAPPack;
                }
                else
                {
                    bonusPackHasBuy = "" + bonusIAPPack;
                }

                PlayerPrefs.SetString("BonusPackHasBuy", bonusPackHasBuy);
                PlayerPrefs.Save();
            }
            
            //Log firebase AF
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            // Revenue is formatted with up to two decimals: 4.99 gives "4.99" and 5.0 gives "5".
            eventValues.Add(AFInAppEvents.REVENUE, tariff.getMoney().ToString("0.##"));
            eventValues.Add(AFInAppEvents.CONTENT_TYPE, bonusModel.description);
            eventValues.Add(AFInAppEvents.CONTENT_ID, tariff.getProducId());
            eventValues.Add(AFInAppEvents.CURRENCY, "$"); //Static
            
            AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, eventValues);
            Firebase.Analytics.FirebaseAnalytics.LogEvent("BuyIAP_Pack_" + tariff.getProducId());
            
            
            // Lifetime purchase count; the third purchase logs an event named "inapp_3_" followed
            // by the tariff id, "_d" and login day, then stage and zone.
            int numbInapp = PlayerPrefs.GetInt("numbInApp", 0);
            numbInapp++;
            PlayerPrefs.SetInt("numbInApp", numbInapp);
            PlayerPrefs.Save();
            Firebase.Analytics.FirebaseAnalytics.LogEvent("inapp_"+numbInapp + "_" + tariff.getId() + "_d" + GameDataManager.GetInstance().playerData._playerdata.loginDay+"_"+GameDataManager.GetInstance().playerData._playerdata.stageID+"_"+GameDataManager.GetInstance().playerData._playerdata.zoneID);
            // Flag that marks the player as a payer; it is set on every successful purchase.
            PlayerPrefs.SetInt("PurchasePlayer", 1);
            PlayerPrefs.Save();
            Firebase.Analytics.Parameter p_numbInapp = new Firebase.Analytics.Parameter("numbBuy", numbInapp);
            Firebase.Analytics.Parameter p_idInapp = new Firebase.Analytics.Parameter("packID", tariff.getId());
            Firebase.Analytics.Parameter p_stage = new Firebase.Analytics.Parameter("stage", GameDataManager.GetInstance().playerData._playerdata.stageID);
            Firebase.Analytics.Parameter p_zone = new Firebase.Analytics.Parameter("zone", GameDataManager.GetInstance().playerData._playerdata.zoneID);
            Firebase.Analytics.Parameter[] paramater = { p_numbInapp, p_idInapp, p_stage, p_zone };
            Firebase.Analytics.FirebaseAnalytics.LogEvent("InAppPurchase", paramater);
            //--------End Log firebase
            
            //V2
            GameDataManager.GetInstance().playerData._playerdata.IncreaseMoney(tariff.getGameMoney(), CurrencyDestination.IAP);
            // Diamonds go through IncreaseDiamond tagged as IAP, like the money above, while
            // stamina is added to the field directly.
            GameDataManager.GetInstance().playerData._playerdata.IncreaseDiamond(tariff.getDiamond(), CurrencyDestination.IAP);
            GameDataManager.GetInstance().playerData._playerdata.stamina += tariff.getstamina();
            // The player display is refreshed only when a PlayerController exists in the scene.
            if (SingletonClass<PlayerController>.Instance != null)
            {
                SingletonClass<PlayerController>.Instance.UpdatePlayerData();
            }
            MainController.GetInstance().ShowPopupAddMoney(tariff.getGameMoney(), tariff.getDiamond(), tariff.getstamina(), 0);
            //---------------

            for (int i = 0; i < bonusModel.listBonusItems.Count; i ++)
            {
                DataManager.GameItemManager.GetInstance().ClaimBonusItem(bonusModel.listBonusItems[i], false);
            }

            // A pack with no items closes the popup at once. Otherwise the claim popup opens after
            // 2.4 s; Invoke finds it by method name, so ShowPopupClaim must keep that name.
            if (bonusModel.listBonusItems.Count == 0)
            {
                gameObject.GetComponent<PopupController>().ClosePopup();
            }

            if (bonusModel.listBonusItems.Count > 0)
            {
                Invoke("ShowPopupClaim", 2.4f);
            }

            // Pack ids 20–29 are starter packs, 30–39 are bonus packs, and 100 is the VIP pack;
            // any other id gets only the grants above.
            if (bonusModel.packID < 30 && bonusModel.packID >= 20)
            {
                //Tag buy start pack
                PlayerPrefs.SetInt("BuyStarterPack", 1);
                PlayerPrefs.Save();
            }
            else if (bonusModel.packID < 40 && bonusModel.packID >= 30)
            {
                //Bonus pack
                string packBonus = PlayerPrefs.GetString("BuyBonusPack", "");
                if (packBonus.Length == 0)
                {
                    packBonus = bonusModel.packID + "";
                }
                else
                {
                    // Bought bonus pack ids build up in the same '#'-joined form: 31 then 33 gives
                    // "31#33".
                    packBonus += "#" + bonusModel.packID + "";
                }
                
                PlayerPrefs.SetString("BuyBonusPack", packBonus);
                PlayerPrefs.Save();

                // A ListBonusPackUI on screen is told first; StartPackUI is told only when no list
                // exists, and its FinishBuyItem ends its current countdown window.
                if (SingletonClass<ListBonusPackUI>.Instance != null)
                {
                    SingletonClass<ListBonusPackUI>.Instance.FinishBuyItem();
                }
                else if (SingletonClass<StartPackUI>.Instance != null)
                {
                    SingletonClass<StartPackUI>.Instance.FinishBuyItem();
                }
            }
            else if (bonusModel.packID == 100)
            {
                //Vip pack
                GameDataManager.GetInstance().playerData._playerdata.vipLevel = 2;
                PlayerPrefs.SetInt("VipUserDailyGift", 0);
                PlayerPrefs.Save();
            }
            // Player data is saved once, after all grants and the VIP change.
            DataManager.PlayerManager.GetInstance().SavePlayerData();
            
            
            //total gross
            float totalMoneyBuy = PlayerPrefs.GetFloat("totalMoneyBuy", 0);
            // Running total of the pack's priceUSD over all purchases, kept in PlayerPrefs.
            totalMoneyBuy += (float)bonusModel.priceUSD;
            PlayerPrefs.SetFloat("totalMoneyBuy", totalMoneyBuy);
            PlayerPrefs.Save();
        }

        void ShowPopupClaim()
        {
            popupClaim.SetActive(true);
        }

        /// <summary>
        /// Can be called again to switch packs: rows are refilled, grown as needed, and any rows
        /// left over are hidden.
        /// </summary>
        public void SetBonusPackData(InAppModel _bonusModel)
        {
            bonusModel = _bonusModel;

            if (lblName != null)
            {
                lblName.text = bonusModel.packName;
            }

            if (lblDes != null)
            {
                lblDes.text = _bonusModel.description;
            }

            if (lblSale != null)
            {
                lblSale.text = _bonusModel.salePecent + "%";
            }

            if (lblSale2 != null)
            {
                lblSale2.text = _bonusModel.salePecent + "%";
            }

            // Covers a call made before OnEnable has run; OnEnable later removes and re-adds the
            // handler, so it is still subscribed once.
            if (_kingPurchaIAP == null)
            {
                _kingPurchaIAP = solrezo.BaseController.IAPMoneyController.Instance();
                _kingPurchaIAP.OnIapSuccess += OnIapSuccess;
            }
            
            // The price label uses the store's realPrice string when it is not empty, otherwise
            // "$" and getMoney with up to two decimals.
            for (int i = 0; i < _kingPurchaIAP.AllPackageIAP.Count; i++)
            {
                Tariff tariff = _kingPurchaIAP.AllPackageIAP[i];
                if (tariff.getProducId() == bonusModel.storePackName)
                {
                    if (tariff.realPrice.Length > 0)
                    {
                        lblPrice.text = tariff.realPrice;
                    }
                    else
                    {
                        lblPrice.text = "$" + tariff.getMoney().ToString("0.##");
                    }
                    
                    if (lblRealPrice != null)
                    {
                        // Price before the sale: money × 100 / (100 − salePecent), so 4.99 at 50%
                        // shows "$9.98".
                        lblRealPrice.text = "$" + (tariff.getMoney() * 100/(100 - bonusModel.salePecent)).ToString("0.##");
                    }
                }
            }

            // A pack with only coins and no items shows the single coin view and hides the list;
            // any other pack shows the list.
            if (bonusModel.listBonusItems.Count == 0 && bonusModel.coins > 0)
            {
                //Pack coin
                if (itemCoinsAlone != null)
                {
                    itemCoinsAlone.SetActive(true);
                    listItem.gameObject.SetActive(false);
                    itemCoinsAlone.GetComponent<ItemBonusPackUI>().SetBonusCoins(bonusModel.coins);
                }
            }
            else
            {
                if (itemCoinsAlone != null)
                {
                    itemCoinsAlone.SetActive(false);
                    listItem.gameObject.SetActive(true);
                }
            }
            
            // The coin and gem rows appear only for positive amounts; the gem row is filled
            // through SetBonusCoins with the gem count.
            if (bonusModel != null && itemBonusCoins != null)
            {
                itemBonusCoins.gameObject.SetActive(bonusModel.coins > 0);
                itemBonusCoins.SetBonusCoins(bonusModel.coins);
                itemBonusGem.gameObject.SetActive(bonusModel.gem > 0);
                itemBonusGem.SetBonusCoins(bonusModel.gem);
            }

            // Item i fills row i in both lists. Missing rows are cloned from row 0 under the same
            // parent at unit scale and added to the list, so with 3 rows and 5 items, rows 3 and 4
            // are created and then reused on later calls.
            for (int i = 0; i < bonusModel.listBonusItems.Count; i++)
            {
                if (i < listItemBonus.Count)
                {
                    listItemBonus[i].gameObject.SetActive(true);
                    listItemBonus[i].SetItemBonus(bonusModel.listBonusItems[i], bonusModel.listBonusItems[i].levelBonus);
                }
                else
                {
                    GameObject itemBonusPack = Instantiate(listItemBonus[0].gameObject);
                    itemBonusPack.transform.SetParent(listItemBonus[0].transform.parent);
                    itemBonusPack.transform.localScale = new Vector3(1f, 1f, 1f);
                    listItemBonus.Add(itemBonusPack.GetComponent<ItemBonusPackUI>());

                    listItemBonus[i].SetItemBonus(bonusModel.listBonusItems[i], bonusModel.listBonusItems[i].levelBonus);
                }

                if (i < listItemBonusClaim.Count)
                {
                    listItemBonusClaim[i].gameObject.SetActive(true);
                    listItemBonusClaim[i].SetItemBonus(bonusModel.listBonusItems[i], bonusModel.listBonusItems[i].levelBonus);
                }
                else
                {
                    GameObject itemBonusPack = Instantiate(listItemBonusClaim[0].gameObject);
                    itemBonusPack.transform.SetParent(listItemBonusClaim[0].transform.parent);
                    itemBonusPack.transform.localScale = new Vector3(1f, 1f, 1f);
                    listItemBonusClaim.Add(itemBonusPack.GetComponent<ItemBonusPackUI>());

                    listItemBonusClaim[i].SetItemBonus(bonusModel.listBonusItems[i], bonusModel.listBonusItems[i].levelBonus);
                }
            }

            // Rows past the item count are hidden: after a 5-item pack, a 2-item pack hides rows 2
            // to 4.
            for (int i = bonusModel.listBonusItems.Count; i < listItemBonus.Count; i++)
            {
                listItemBonus[i].gameObject.SetActive(false);
            }
            
            for (int i = bonusModel.listBonusItems.Count; i < listItemBonusClaim.Count; i++)
            {
                listItemBonusClaim[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Stores the bonus number for OnIapSuccess before the lookup, so it changes even when
        /// GetBonusPack returns null and the previous pack stays shown.
        /// </summary>
        public void SetBonusIAPPack(int bonusPack)
        {
            bonusIAPPack = bonusPack;
            solrezo.model.InAppModel bonusModel = DataManager.ListIAPManager.GetInstance().GetBonusPack(bonusPack);
            if (bonusModel != null)
            {
                SetBonusPackData(bonusModel);
            }
        }

        /// <summary>
        /// Looks up the pack by how many times packs have opened; bonusIAPPack is left as it is.
        /// </summary>
        public void SetBonusPack(int numbBonusPackOpen)
        {
            solrezo.model.InAppModel bonusModel = DataManager.ListIAPManager.GetInstance().GetBonusPackNumbOpen(numbBonusPackOpen);
            if (bonusModel != null)
            {
                SetBonusPackData(bonusModel);
            }
        }

        public void BuyPackBonus()
        {
            if (bonusModel != null)
            {
                // Only starts the store flow; granting happens later in OnIapSuccess.
                _kingPurchaIAP.BuyConsumable(bonusModel.storePackName);
            }
        }
    }
}
