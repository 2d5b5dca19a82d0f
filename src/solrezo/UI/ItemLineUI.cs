/*
 * Shows one stat row: the stat name, its value formatted as game money, and a "▲" increase per
 * level.
 */
using solrezo.DataManager;
using solrezo.Items;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.UI
{
    public class ItemLineUI : MonoBehaviour
    {
        [SerializeField] private Text lblName;
        [SerializeField] private Text lblIndex;
        [SerializeField] private Text lblLvUp;

        public void SetItemLineData(string name,float index,float lvUp)
        {
            lblName.text = name;
            lblIndex.text = MPHelper.FormatGameMoney(index);
            // The increase badge, held by the label's parent object, appears only for positive
            // values, rounded to at most two decimals: 1.234 shows "▲1.23" and 2 shows "▲2". Zero
            // or negative values hide the badge.
            if(lvUp > 0)
            {
                lblLvUp.transform.parent.gameObject.SetActive(true);
                lblLvUp.text = "▲" + lvUp.ToString("0.##");
            } else
            {
                lblLvUp.transform.parent.gameObject.SetActive(false);
                lblLvUp.text = "0";
            }
            
        }
    }
}
