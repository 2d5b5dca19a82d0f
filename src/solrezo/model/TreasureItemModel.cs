/*
 * A treasure entry made of an item type, a count, a drop rate and a BonusItems payload;
 * CopyFromOther copies all four, filling the existing payload from the other's.
 */
using UnityEngine;
using solrezo.Items;

namespace solrezo.model
{
	[SelectionBase]
	public class TreasureItemModel
	{
		public GameItemsType itemRates;

		public int numb { get; set; }//count nay toi muon random

		public float dropRate { get; set; }

		public void CopyFromOther(TreasureItemModel _other)
		{
			numb = _other.numb;
			dropRate = _other.dropRate;
			items.CopyDataFromOther(_other.items);
			itemRates = _other.itemRates;
		}

		public BonusItems items = new BonusItems();
	}
}
