/*
 * Shows one quest reward as an item sprite looked up through GamePrefabsManager and an amount text
 * such as x5.
 */
using solrezo.DataManager;
using solrezo.model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    public class RewardCell : MonoBehaviour
    {
        #region Variables.............
        
        [Header("UI references")] 
        [SerializeField] private Image _imgBG;
        [SerializeField] private Image _imgItem;
        [SerializeField] private TMP_Text _txtAmount;

        private QuestBonusItem _reward;
        #endregion

        #region Methods ............

        public void Init(QuestBonusItem reward)
        {
            // Reads reward.numb and reward.items, so reward must not be null.
            _txtAmount.text = $"x{reward.numb}";
            _imgItem.sprite = GamePrefabsManager.GetInstance().GetBonusItemSprite(reward.items);
        }
        #endregion
    }
}
