using solrezo.Character;
using System.Collections.Generic;
using UnityEngine;

namespace solrezo.model
{
	[SelectionBase]
	public class InAppModel
	{
		public int packID;
		public string packName;
		public string description;

		public bool inAppShop = false; //true inApp is show in gameplay | shop Market

		public bool specialPack = false;

		public float priceUSD;
		public float salePecent;

		public int gem; //Gem receive in pack shop
		public int coins; //Coins Receive in pack shop

		public bool firstPurchaseBonus = false;

		public int gemBonusFirstPurchase;
		public int coinBonusFirstPurchase;

		public bool packBonus = false;
		public int gemBonusPack;
		public int coinBonusPack;

		public bool itemBonus = false;
		public List<BonusItems> listBonusItems = new List<BonusItems>();

		public bool dailyBonus = false;
		public List<BonusItems> listMultiDayBonus = new List<BonusItems>();

		public bool removeAds = false;

		public string storePackName = "";
	}

	/// <summary>
	/// Item granted by a pack, sold in the black market or dropped at random.
	/// </summary>
	public class BonusItems
	{
		public enum BonusItemType
		{
			ItemWeapon,
			ItemArmor,
			ItemArtifact,
			Material,
			AllyHero,
			MainHero,
			RaidTicket,
			LootBox,
			IAPPack,
			BlackMarketItem,
			Recipe,
			Coins,
			Gem,
		};

		//number level received Bonus ItemType
		public int levelBonus = 1;

		public int itemID;

		public int numbItems;

		public string itemName;

		public BonusItemType bonusItemTypes;

		public float sale;

		//Use for Black Market item
		public int gemBuy;
		public int coinBuy;

		//Using for Random Bonus Item Type
		public float dropRate;

		//Use for UI select item when purchase inApp
		public bool isSelect = false;

		public string ImagePath;

		/// <summary>
		/// Copies every field but levelBonus, isSelect and ImagePath, which keep the target's
		/// values.
		/// </summary>
		public void CopyDataFromOther(BonusItems _other)
		{
			this.itemID = _other.itemID;
			this.numbItems = _other.numbItems;
			this.itemName = _other.itemName;
			this.bonusItemTypes = _other.bonusItemTypes;
			this.sale = _other.sale;
			this.gemBuy = _other.gemBuy;
			this.coinBuy = _other.coinBuy;
			this.dropRate = _other.dropRate;
		}
	}

	[SelectionBase]
	public class ListInAppIAPSave
	{
		public List<InAppModel> listInAppModel = new List<InAppModel>();
	}
}
