using System.Collections.Generic;
using UnityEngine;
using solrezo.Items;
using SQLite4Unity3d;

namespace solrezo.model
{
	[SelectionBase]
	public class SpecialOfferDBModel
	{
		/// <summary>
		/// Keyed on id, so SQLite keeps one row per offer id.
		/// </summary>
		[PrimaryKey, Unique]
		public int id { get; set; }//ID cua items

		public string timeCreate { get; set; }//thoi gian con lai cua goi hang dac biet

		/// <summary>
		/// Kept as one string instead of a table; its format is decided by whatever code reads and
		/// writes it.
		/// </summary>
		public string listItem { get; set; }//id cua toan bo cac goi hang dac biet dang ban
	}

	[SelectionBase]
	public class SpecialOfferModel
	{
		public GameItemsType itemRates;

		public int id { get; set; }

		/// <summary>
		/// Copies the values; the items are copied through CopyDataFromOther, not shared by
		/// reference.
		/// </summary>
		public void CopyFormOther(SpecialOfferModel _other)
		{
			id = _other.id;

			items.CopyDataFromOther(_other.items);
			itemRates = _other.itemRates;
		}

		public BonusItems items = new BonusItems();
	}

	public class ListSpecialOfferModel
	{
		public int timeReset ;//Thoi gian reset cua goi hang

		public int numbItem ;//so luong items dac biet

		public List<SpecialOfferModel> listSpecialModel = new List<SpecialOfferModel>();
	}
}
