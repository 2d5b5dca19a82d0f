/*
 * Displays a purchasable loot box from a treasure model: its name, a sprite chosen by treasure
 * type, and its price. The price is in gems when the single-open gem price is positive, and in
 * coins otherwise. If gemX10Obj is assigned, the layout shows both the single price and the
 * ten-pack price as plain numbers. Otherwise it shows one price with an inline currency icon. Both
 * LootBoxInfo and BuyLootBoxes open the same info popup with the stored model.
 */
using solrezo.enemy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.UI;

namespace solrezo.UI
{
    public class LootBoxItemUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI lblName;

        [SerializeField]
        private GameObject gemObj;

        [SerializeField]
        private TMP_Text _txtGemCost;

        [SerializeField]
        private GameObject CoinsObj;

        [SerializeField]
        private TMP_Text _txtCoinCost;

        [SerializeField]
        private Image imgLootBox;

        [SerializeField]
        private GameObject gemX10Obj;

        [SerializeField]
        private GameObject coinX10Obj;

        [SerializeField]
        private TMP_Text _txtGemCostx10;

        [SerializeField]
        private TMP_Text _txtCoinCostx10;



        public solrezo.model.TreaSureModel GetCurrentTreasureModel()
        {
            return treasureModel;
        }

        private model.TreaSureModel treasureModel;

        public void SetLootBoxData(model.TreaSureModel _lootBox)
        {
            this.treasureModel = _lootBox;
            if (treasureModel != null)
            {
                if (lblName != null)
                {
                    lblName.text = treasureModel.name;
                }
                // The sprite list from GamePrefabsManager is indexed by the numeric value of
                // treasureType.
                imgLootBox.sprite = DataManager.GamePrefabsManager.GetInstance().GetlistImgLootBoxes()[(int)this.treasureModel.treasureType];

                // Currency choice: any positive single-open gem price means gems, even if a coin
                // price is also set.
                if (treasureModel.x1Gem > 0)
                {
                    gemObj.SetActive(true);
                    CoinsObj.SetActive(false);
                    // An assigned gemX10Obj marks the layout with a ten-pack panel. This check
                    // assumes coinX10Obj and both x10 labels are assigned with it.
                    if (gemX10Obj != null)
                    {
                        gemX10Obj.SetActive(true);
                        coinX10Obj.SetActive(false);
                        _txtGemCostx10.text = MPHelper.FormatGameMoney(treasureModel.x10Gem);
                        _txtGemCost.text = string.Format("{0}", MPHelper.FormatGameMoney(treasureModel.x1Gem));
                        // Returning here skips the inline-icon text, because the ten-pack layout
                        // shows its currency icons as separate objects.
                        return;
                    }
                    // The TextMeshPro sprite tag draws the gem icon inline before the formatted
                    // price.
                    _txtGemCost.text = string.Format("{0} {1}", "<sprite=\"icon_gem\" index=0>", MPHelper.FormatGameMoney(treasureModel.x1Gem));
                }
                else
                {
                    gemObj.SetActive(false);
                    CoinsObj.SetActive(true);
                    Debug.Log(base.gameObject.name);
                    if (gemX10Obj != null)
                    {
                        gemX10Obj.SetActive(false);
                        coinX10Obj.SetActive(true);
                        _txtCoinCost.text = string.Format("{0}", MPHelper.FormatGameMoney(treasureModel.x1Coin));
                        _txtCoinCostx10.text = MPHelper.FormatGameMoney(treasureModel.x10Coin);
                    }
                    else
                    {
                        // Same inline-icon format as the gem price, using the gold icon sprite.
                        _txtCoinCost.text = string.Format("{0} {1}", "<sprite=\"icon_gold\" index=0>", MPHelper.FormatGameMoney(treasureModel.x1Coin));

                    }
                }
            }
        }

        public void LootBoxInfo()
        {
            if (BaseController.GamePopupController.GetInstance() != null)
            {
                BaseController.GamePopupController.GetInstance().ShowPopupLootBoxInfo(this.treasureModel);
            }
        }

        /// <summary>
        /// Opens the same info popup as LootBoxInfo.
        /// </summary>
        public void BuyLootBoxes()
        {
            if (BaseController.GamePopupController.GetInstance() != null)
            {
                BaseController.GamePopupController.GetInstance().ShowPopupLootBoxInfo(this.treasureModel);
            }
        }
        public model.TreaSureModel GetTreasureInfo()
        {
            return treasureModel;
        }
    }
}
