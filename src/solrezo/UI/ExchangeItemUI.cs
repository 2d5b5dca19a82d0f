/*
 * Writes one exchange offer's amount, prefixed with "+", and its gem price into two labels, both
 * formatted by MPHelper.FormatGameMoney.
 */
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.UI
{
    public class ExchangeItemUI : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI lblAmount;
        [SerializeField] private TMPro.TextMeshProUGUI lblGem;

        public void SetExchangeData(long amount, long gem)
        {
            lblAmount.text = "+" + MPHelper.FormatGameMoney(amount);
            lblGem.text = MPHelper.FormatGameMoney(gem);
        }
    }
}
