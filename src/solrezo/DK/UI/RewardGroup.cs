/*
 * Rebuilds the reward icon row for a child quest. Existing children are cleared, then one
 * RewardCell per item is made from QuestPanel's prefab, so QuestPanel.Instance must already exist.
 */
using System.Collections.Generic;
using Solrezo.Base.Extensions;
using solrezo.model;
using UnityEngine;

namespace Solrezo.DK.UI
{
    public class RewardGroup : MonoBehaviour
    {
        #region Methods...............
        
        public void UpdateData(List<QuestBonusItem> items)
        {
            transform.ClearChilds();
            for (int index = 0; index < items.Count; index++)
            {
                var go = Instantiate(QuestPanel.Instance.RewardCellPrefab, transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<RewardCell>().Init(items[index]);
                go.SetActive(true);
            }
        }
        #endregion
    }
}
