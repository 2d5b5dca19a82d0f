/*
 * Plain data holders for a black market shop. BlackMarketDBModel is a row type stored through
 * SQLite4Unity3d and keyed by id; it keeps counters, an open time and the chosen item ids as
 * strings. The other three classes hold configuration: prices and sale values per item, the cost
 * of each slot purchase, and reset and slot settings that gather the items and slot costs into
 * lists.
 */
using System.Collections.Generic;
using SQLite4Unity3d;
using UnityEngine;
namespace solrezo.model
{
    [SelectionBase]
    public class BlackMarketDBModel
    {
        /// <summary>
        /// SQLite4Unity3d makes this the table's primary key, so each id names at most one stored
        /// row.
        /// </summary>
        [PrimaryKey, Unique]
        public int id { get; set; }
        public string openTime { get; set; }
        public int numbOpen { get; set; }
        public int slotExpand { get; set; }
        public int numbReset { get; set; }
        /// <summary>
        /// The row holds only scalar columns, so the item ids are packed into one string.
        /// </summary>
        public string listItemID { get; set; }
    }
    [SelectionBase]
    public class BlackMarketItemModel
    {
        public int itemID { get; set; }
        public int coins { get; set; }
        public int gem { get; set; }
        public float sale { get; set; }
        public int coinSale { get; set; }
        public int gemSale { get; set; }
        public float showRate { get; set; }

        public bool coinsOnly { get; set; }

        /// <summary>
        /// Starts as an empty instance, so a newly created item never has a null items field.
        /// </summary>
        public BonusItems items = new BonusItems();
        
        public GameItemsType gameItemRate;
    }
    [SelectionBase]
    public class BlackMarketSlotPurchaseModel
    {
        public int slotID { get; set; }
        public int coins { get; set; }
        public int gem { get; set; }
    }
    
    [SelectionBase]
    public class BlackMarketModel
    {
        public int resetTime { get; set; }
        public int resetCost { get; set; }
        public int nextResetCost { get; set; }
        public int defaultSlot { get; set; }
        public int slotExpand { get; set; }

        /// <summary>
        /// Both lists start empty, so code can add to them right after construction without a null
        /// check.
        /// </summary>
        public List<BlackMarketSlotPurchaseModel> listSlotPruchase = new List<BlackMarketSlotPurchaseModel>();
        public List<BlackMarketItemModel> listItems = new List<BlackMarketItemModel>();
    }
}
