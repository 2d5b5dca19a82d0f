/*
 * Shows the player's money, gems and stamina in the top bar and opens the money and gem-exchange
 * popups through MainController. UpdatePlayerData reads the current values on each call, so
 * screens that change player data call it afterwards, as ListMaterialCraftUI does after charging
 * gems.
 */
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class PlayerController : SingletonClass<PlayerController>
    {
        [SerializeField]
        private Text lblMoney;

        [SerializeField]
        private Text lblGem;

        [SerializeField]
        private Text lblstamina;

        private void Start()
        {
            UpdatePlayerData();
        }

        /// <summary>
        /// Each label is optional, and unassigned ones are skipped.
        /// </summary>
        public void UpdatePlayerData()
        {
            if (lblMoney != null)
            {
                lblMoney.text = MPHelper.FormatGameMoney(GameDataManager.GetInstance().playerData._playerdata.money);
            }
            if (lblGem != null)
            {
                lblGem.text = MPHelper.FormatGameMoney(GameDataManager.GetInstance().playerData._playerdata.diamond);
            }
            if (lblstamina != null)
            {
                lblstamina.text = MPHelper.FormatGameMoney(GameDataManager.GetInstance().playerData._playerdata.stamina);
            }
        }

        public void AddMoneyAction()
        {
            MainController.GetInstance().ShowPopupMoney();
        }

        public void ExchangeAction()
        {
            MainController.GetInstance().ShowPopupExchangeGem();
        }
    }
}
