/*
 * One reward entry made of an item type, a count and a BonusItems payload; CopyFromOther copies
 * the count and type and fills the existing payload from the other's.
 */
using UnityEngine;
using solrezo.Items;

namespace solrezo.model
{
    [SelectionBase]

    public class QuestBonusItem
    {
        public GameItemsType itemRate;
        public int numb { get; set; }//count nay toi muon random

        public void CopyFromOther(QuestBonusItem _other)
        {
            numb = _other.numb;
            items.CopyDataFromOther(_other.items);
            itemRate = _other.itemRate;
        }

        public BonusItems items = new BonusItems();
    }
}
