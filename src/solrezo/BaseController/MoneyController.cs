/*
 * Fills the shop's item slots from the tariffs loaded by IAPMoneyController and grants rewards
 * when a purchase succeeds. Start reads the singleton's tariff list and subscribes to its
 * OnIapSuccess event. BuyITem records which product was requested before starting the purchase.
 * OnIapSuccess handles only that product: it logs analytics, adds currency and stamina, and saves
 * player data. OnDestroy removes the subscription.
 */
using System.Collections.Generic;
using solrezo.BaseController;
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.UI;
using Firebase.Analytics;

namespace solrezo.BaseController
{
    public class MoneyController : MonoBehaviour
    {

        [SerializeField]
        GameObject lblX2Gem;
        /// <summary>
        /// Shared singleton found through IAPMoneyController.Instance(); every purchase and success
        /// event goes through it.
        /// </summary>
        IAPMoneyController _kingPurchaIAP;

        public Text lblCurCoins;
        public ItemIAPController[] listITemIap;
        void Start()
        {
            _kingPurchaIAP = IAPMoneyController.Instance();
            _kingPurchaIAP.OnIapSuccess += OnIapSuccess;
            // The double-reward label stays visible until a first purchase is stored in
            // PlayerPrefs under "FirstPurchase".
            lblX2Gem.SetActive(PlayerPrefs.GetInt("FirstPurchase", 0) == 0);
            // Slots match tariffs by index, so slot i shows AllPackageIAP[i]. Tariffs beyond the
            // number of slots get no slot.
            for (int i = 0; i < _kingPurchaIAP.AllPackageIAP.Count; i++)
            {
                Tariff tariff = _kingPurchaIAP.AllPackageIAP[i];
                if (listITemIap.Length > i)
                {
                    listITemIap[i].gameObject.SetActive(true);
                    listITemIap[i].ProductID = tariff.getProducId();
                    var inapp = ListIAPManager.GetInstance().GetInAppModelWithProductID(listITemIap[i].ProductID);
                    var bonus = inapp.gemBonusPack;
                    if (bonus > 0)
                    {
                        listITemIap[i].lblAmount.text = "+" + MPHelper.FormatGameMoney(tariff.getDiamond()) + " Gem\nBonus +" + bonus;
                    }
                    else
                    {
                        listITemIap[i].lblAmount.text = "+" + MPHelper.FormatGameMoney(tariff.getDiamond()) + " Gem";
                    }
                    // realPrice is the store's localized price, which CheckIapPrice fills once the
                    // store has initialized. Until then the USD price is shown, so 4.99 becomes
                    // "$4.99" and 5.0 becomes "$5".
                    if (tariff.realPrice != null && tariff.realPrice.Length > 0)
                    {

                        listITemIap[i].lblMoney.text = tariff.realPrice;
                    }
                    else
                    {
                        listITemIap[i].lblMoney.text = "$" + tariff.getMoney().ToString("0.##");
                    }
                    // Pack 7 is hidden once the player already owns ad removal.
                    if (GameDataManager.GetInstance().playerData._playerdata.removeAds == 1 && inapp.packID == 7)
                        listITemIap[i].gameObject.SetActive(false);
                }
            }
            // Slots with no tariff are hidden.
            for (int i = _kingPurchaIAP.AllPackageIAP.Count; i < listITemIap.Length; i++)
            {
                listITemIap[i].gameObject.SetActive(false);
            }
        }
        public void BuyITem(int index)
        {
            if (_kingPurchaIAP != null)
            {
                // Stored so OnIapSuccess can tell this controller's purchase apart from success
                // events raised for other purchases.
                buyProduct = listITemIap[index].ProductID;
                _kingPurchaIAP.BuyConsumable(listITemIap[index].ProductID);
            }
        }
        private void OnIapSuccess(Tariff tariff)
        {
            // Events for any other product are ignored. This includes every event before the first
            // BuyITem, because buyProduct starts empty.
            if (buyProduct != tariff.getProducId())
                return;
            Debug.LogError("OnIapSuccess gold: " + tariff.getGameMoney());
            Debug.LogError("OnIapSuccess diamond: " + tariff.getDiamond());
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("af_revenue", tariff.getMoney().ToString("0.##"));
            eventParams.Add("af_content_type", tariff.getType().ToString());
            eventParams.Add("af_content_id", tariff.getProducId());
            eventParams.Add("af_currency", "$");
            AppsFlyer.trackRichEvent("af_purchase", eventParams);
            var inapp = ListIAPManager.GetInstance().GetInAppModelWithProductID(tariff.getProducId());
            int gemBonus = 0;
            int coinBonus = 0;
            if (inapp != null)
            {
                gemBonus = inapp.gemBonusPack;
                coinBonus = inapp.coinBonusPack;
            }
            Firebase.Analytics.FirebaseAnalytics.LogEvent("BuyIAP_Pack_" + buyProduct);
            // A purchase counter kept in PlayerPrefs goes into the event name. For example, a
            // third purchase of pack 5 on login day 2 logs "inapp_3_5_d2_<stage>_<zone>".
            int inapNumb = PlayerPrefs.GetInt("numbInApp", 0);

            inapNumb++;
            PlayerPrefs.SetInt("numbInApp", inapNumb);
            PlayerPrefs.Save();
            Firebase.Analytics.FirebaseAnalytics.LogEvent("inapp_" + inapNumb + "_" + tariff.getId()
            + "_d" + GameDataManager.GetInstance().playerData._playerdata.loginDay
            + "_" + GameDataManager.GetInstance().playerData._playerdata.stageID
            + "_" + GameDataManager.GetInstance().playerData._playerdata.zoneID);
            Firebase.Analytics.Parameter par1 = new Firebase.Analytics.Parameter("numbBuy", inapNumb);
            Firebase.Analytics.Parameter par2 = new Firebase.Analytics.Parameter("packID", tariff.getId());
            Firebase.Analytics.Parameter par3 = new Firebase.Analytics.Parameter("stage", GameDataManager.GetInstance().playerData._playerdata.stageID);
            Firebase.Analytics.Parameter par4 = new Firebase.Analytics.Parameter("zone", GameDataManager.GetInstance().playerData._playerdata.zoneID);
            Firebase.Analytics.Parameter[] parameters = { par1, par2, par3, par4 };
            Firebase.Analytics.FirebaseAnalytics.LogEvent("InAppPurchase", parameters);
            PlayerPrefs.SetInt("PurchasePlayer", 1);
            // On the first purchase, the base coins, gems and stamina are doubled but the bonuses
            // are not. With 100 gems and a bonus of 20, the player gets 100*2+20 = 220.
            int x2 = 1;
            if (PlayerPrefs.GetInt("FirstPurchase", 0) == 0)
            {
                x2 = 2;
            }
            solrezo.DataManager.GameDataManager.GetInstance().playerData._playerdata.IncreaseMoney(tariff.getGameMoney() * x2 + coinBonus, CurrencyDestination.IAP);
            solrezo.DataManager.GameDataManager.GetInstance().playerData._playerdata.IncreaseDiamond(tariff.getDiamond() * x2 + gemBonus, CurrencyDestination.IAP);
            solrezo.DataManager.GameDataManager.GetInstance().playerData._playerdata.stamina += tariff.getstamina() * x2;
            if (PlayerController.Instance != null)
                PlayerController.Instance.UpdatePlayerData();
            MainController.GetInstance().ShowPopupAddMoney(tariff.getGameMoney() * x2 + coinBonus, tariff.getDiamond() * x2 + gemBonus, tariff.getstamina() * x2, 0);
            // The flag is set only after the rewards are granted, so the doubling applies to one
            // purchase only.
            PlayerPrefs.SetInt("FirstPurchase", 1);
            lblX2Gem.SetActive(PlayerPrefs.GetInt("FirstPurchase", 0) == 0);
            if (inapp.removeAds)
            {
                solrezo.DataManager.GameDataManager.GetInstance().playerData._playerdata.removeAds = 1;
                // Hides slot 6 directly by index, not by looking up the pack.
                listITemIap[6].gameObject.SetActive(false);
            }
            // Saves once, after money, diamonds, stamina and removeAds have all been changed.
            solrezo.DataManager.PlayerManager.GetInstance().SavePlayerData();
            // Keeps a running USD total of purchases in PlayerPrefs; each purchase adds the pack's
            // priceUSD.
            float moneyBuy = PlayerPrefs.GetFloat("totalMoneyBuy", 0);
            moneyBuy += inapp.priceUSD;
            PlayerPrefs.SetFloat("totalMoneyBuy", moneyBuy);
            PlayerPrefs.Save();
        }
        private void OnDestroy()
        {
            // The singleton outlives this object, so the handler must be removed to stop it from
            // calling a destroyed controller.
            _kingPurchaIAP.OnIapSuccess -= OnIapSuccess;
        }
        /// <summary>
        /// Product ID of the last purchase requested through BuyITem.
        /// </summary>
        private string buyProduct = "";
    }
}
