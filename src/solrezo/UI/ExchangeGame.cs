/*
 * A gem shop that trades diamonds for stamina, raid tickets or coins. Start pushes the inspector
 * amounts and prices into the ExchangeItemUI rows, and then, as OnEnable also does, rescales the
 * stamina and coin amounts shown by the player's zoneID. Each Exchange method checks the diamond
 * balance and asks for confirmation. Only inside the confirm callback does it add the goods, take
 * the gems, close the confirm popup, save and refresh the player display.
 */
using solrezo.BaseController;
using solrezo.DataManager;
using Solrezo.DK.UI;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.UI
{
    public class ExchangeGame : MonoBehaviour
    {
        [SerializeField] private ExchangeItemUI staminaUI;
        [SerializeField] private ExchangeItemUI raidTicketUI;
        [SerializeField] private ExchangeItemUI[] coinsUI;

        [SerializeField] private TMPro.TextMeshProUGUI lblStamina;
        [SerializeField] private TMPro.TextMeshProUGUI[] lblCoins;
        /// <summary>
        /// These public fields are serialized, so inspector values replace these defaults. stamina
        /// is overwritten again at runtime from zoneID.
        /// </summary>
        public int stamina = 100;
        public int staminaGem = 50;
        public int raidTicket = 10;
        public int raidTicketGem = 30;
        /// <summary>
        /// coins and coinsGems are parallel arrays: offer i grants coins[i] for coinsGems[i] gems,
        /// and coinsUI and lblCoins use the same index.
        /// </summary>
        public long[] coins = new long[] { 2000, 20000, 200000 };
        public long[] coinsGems = new long[] { 10, 100, 1000 };

        void Start()
        {
            staminaUI.SetExchangeData(stamina, staminaGem);
            raidTicketUI.SetExchangeData(raidTicket, raidTicketGem);
            // The loop is bounded by coinsGems and coinsUI, so coins must be at least as long as
            // coinsGems.
            for(int i = 0; i < coinsGems.Length;i++)
            {
                if(i < coinsUI.Length)
                {
                    coinsUI[i].SetExchangeData(coins[i], coinsGems[i]);
                }                
            }
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            // The stamina offer scales with the zone: zoneID 3 gives 300. ExchangeStamina grants
            // this value.
            stamina = 100 * _myplayer.zoneID;
            lblStamina.text = "+" + MPHelper.FormatGameMoney(stamina);
            // Coin amounts grow only from zone 2 upward, by the factor zoneID + 1. In zone 2,
            // offer 0 shows 2000 × 3 = 6000, while in zone 1 these labels are left unchanged.
            if(_myplayer.zoneID >= 2)
            {
                for (int i = 0; i < lblCoins.Length; i++)
                {
                    lblCoins[i].text = "+" + MPHelper.FormatGameMoney(coins[i]*(_myplayer.zoneID+1));
                }
            }            
        }

        /// <summary>
        /// Unity runs OnEnable before Start on the first activation. Repeating the rescale here
        /// keeps the labels current each time the panel is shown again after a zone change.
        /// </summary>
        void OnEnable()
        {
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            stamina = 100 * _myplayer.zoneID;
            lblStamina.text = "+" + MPHelper.FormatGameMoney(stamina);
            if (_myplayer.zoneID >= 2)
            {
                for (int i = 0; i < lblCoins.Length; i++)
                {
                    lblCoins[i].text = "+" + MPHelper.FormatGameMoney(coins[i] * (_myplayer.zoneID + 1));
                }
            }
        }

        public void ExchangeStamina()
        {
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            // The balance is checked before the confirm popup opens; the callback itself takes the
            // gems without checking again.
            if (_myplayer.diamond < staminaGem)
            {
                MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
                return;
            }
            string content = "Buy " + stamina + " stamina with price " + staminaGem + " gem?";
            MainController.GetInstance().ShowPopupConfirm("", content, "Buy", () =>
            {
                // The callback edits the same player object that was fetched when the button was
                // pressed.
                _myplayer.stamina += stamina;
                _myplayer.DecreaseDiamond(staminaGem, CurrencyDestination.Others);
                MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                PlayerManager.GetInstance().SavePlayerData();
                if (SingletonClass<PlayerController>.Instance != null)
                    SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);
                MainController.GetInstance().ShowPopupAddMoney(0, 0, stamina,0);
            }, null);
        }

        public void ExchangeRaidTicket()
        {
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            if (_myplayer.diamond < raidTicketGem)
            {
                MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
                return;
            }
            string content = "Buy " + raidTicket + " raid ticket with price " + raidTicketGem + " gem?";
            MainController.GetInstance().ShowPopupConfirm("", content, "Buy", () =>
            {
                _myplayer.raidTicket += raidTicket;
                _myplayer.DecreaseDiamond(raidTicketGem, CurrencyDestination.Others);
                MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                PlayerManager.GetInstance().SavePlayerData();
                if (SingletonClass<PlayerController>.Instance != null)
                    SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);
                MainController.GetInstance().ShowPopupAddMoney(0,0,0, raidTicket);
            }, null);
        }

        public void ExchangeCoins(int index)
        {
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            if (index == -1)
            {
                _myplayer.IncreaseDiamond(1000, CurrencyDestination.Others);
                _myplayer.IncreaseMoney(100000, CurrencyDestination.Others);
                _myplayer.stamina += 20000;
                MainController.GetInstance().ShowPopupAddMoney(100000, 1000, 20000,0);
                PlayerManager.GetInstance().SavePlayerData();
                if (SingletonClass<PlayerController>.Instance != null)
                    SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                return;
            }
            // index must be a valid offer index. The same zone rule as the labels applies, so the
            // grant matches what was shown: in zone 3, offer 1 gives 20000 × 4 = 80000 coins for
            // 100 gems.
            long _coins = coins[index];
            if(_myplayer.zoneID >= 2)
            {
                _coins = coins[index] * (_myplayer.zoneID +1);
            }
            long _coinsGems = coinsGems[index];
            if (_myplayer.diamond < _coinsGems)
            {
                MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to buy");
                return;
            }
            string content = "Buy " + _coins + " coins with price " + _coinsGems + " gem?";
            MainController.GetInstance().ShowPopupConfirm("", content, "Buy", () =>
            {
                _myplayer.IncreaseMoney((int)_coins, CurrencyDestination.Others);
                _myplayer.DecreaseDiamond((int)_coinsGems, CurrencyDestination.Others);
                MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
                PlayerManager.GetInstance().SavePlayerData();
                if (SingletonClass<PlayerController>.Instance != null)
                    SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);
                MainController.GetInstance().ShowPopupAddMoney(_coins, 0, 0,0);
            }, null);

        }

    }
}
