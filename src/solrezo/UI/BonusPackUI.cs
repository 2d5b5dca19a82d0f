/*
 * Fills one in-app bonus pack card with the sale price, the original price, the discount and a
 * summary of the contents, and starts the purchase. SetItemBonus finds the store package whose
 * product id equals the pack's storePackName. It must run before BuyPackBonus, because it is where
 * the purchase controller is fetched.
 */
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using TMPro;
using UnityEngine;

namespace solrezo.ui
{
    public class BonusPackUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text lblDes;
        [SerializeField] private TMP_Text lblPrice;
        [SerializeField] private TMP_Text lblPriceSale;
        [SerializeField] private TMP_Text lblSales;
        private InAppModel bonusModel;
        private IAPMoneyController _kingPurchaIAP;
        public void SetItemBonus(InAppModel _bonus) {
            bonusModel = _bonus;
            // The controller is fetched and subscribed only on the first call, so reusing the card
            // for another pack does not add a second success handler.
            if(_kingPurchaIAP == null){
                _kingPurchaIAP = IAPMoneyController.Instance();
                _kingPurchaIAP.OnIapSuccess += OnIapSuccess;
            }
            for(int i =0;i <_kingPurchaIAP.AllPackageIAP.Count;i++){
                var item = _kingPurchaIAP.AllPackageIAP[i];
                if(item.getProducId() == bonusModel.storePackName){
                    // Uses the store's price string when it has one, and otherwise the numeric
                    // amount with a dollar sign.
                    if(item.realPrice.Length>0){
                        this.lblPriceSale.text = item.realPrice;
                    }else{
                        this.lblPriceSale.text = "$"+item.getMoney().ToString("0.##");
                    }
                    this.lblSales.text  = bonusModel.salePecent.ToString("0.##")+"%<sup>OFF";
                    // Rebuilds the price before the discount from the paid price; for example,
                    // 4.99 at 50 percent off gives 4.99*100/50 = 9.98.
                    double itemPrice = item.getMoney()*100/(100-bonusModel.salePecent);
                    this.lblPrice.text = "$"+itemPrice.ToString("0.##");
                }
            }
            string desInfo = "";
            if(bonusModel.gem>0){
                desInfo+="<color=yellow>+"+MPHelper.FormatGameMoney(bonusModel.gem)+"</color> Gems \n";
            }
            if(bonusModel.coins>0){
                desInfo+="<color=yellow>+"+MPHelper.FormatGameMoney(bonusModel.coins)+"</color> Gold \n";
            }
            // Bonus items are shown by count only, so three items read as +3 items.
            if(bonusModel.listBonusItems.Count>0){
                desInfo+="<color=yellow>+"+MPHelper.FormatGameMoney(bonusModel.listBonusItems.Count)+"</color> items";
            }
            this.lblDes.text = desInfo;
        }
        void OnIapSuccess(Tariff tariff){
            if(tariff.getProducId() == bonusModel.storePackName){
            }
        }
        public void BuyPackBonus(){
            if(bonusModel!=null){
                _kingPurchaIAP.BuyConsumable(bonusModel.storePackName);
            }
        }
        public void ShowPackInfo(){
            MainController.GetInstance().ShowPopupBonusPack(bonusModel);
        }
    }
}
