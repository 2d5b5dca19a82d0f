/*
 * Lazily built singleton that holds the black market catalogue, loaded from the "BlackMarket" JSON
 * file, together with one saved state row read through the database connection taken from
 * PlayerManager. Lookups scan the catalogue in order. SaveBlackMarketDBModel writes the state row
 * back as an update or an insert, and ResetData zeroes that row before saving it.
 */
using System.Linq;
using solrezo.Items;
using solrezo.model;
using UnityEngine;

namespace solrezo.DataManager
{
    public class BlackMarketManager
    {
        private static BlackMarketManager _instance;
        private DataService ds;

        public BlackMarketModel blackMarketModel;
        public BlackMarketDBModel blackmarketDBModel;
        /// <summary>
        /// The database handle is copied from PlayerManager before Init runs, because Init reads
        /// the state row only when that handle is present.
        /// </summary>
        public static BlackMarketManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new BlackMarketManager();
                _instance.ds = PlayerManager.GetInstance().ds;
                _instance.Init();
            }
            return _instance;
        }
        void Init()
        {
            var _parser = new FullSerializer.fsSerializer();
            this.blackMarketModel = FileUtils.LoadJsonFile<BlackMarketModel>(_parser, "BlackMarket");
            if (ds != null)
            {
                // Only the first row of the table is kept, and ResetData works on this row.
                this.blackmarketDBModel = ds._connection.Table<BlackMarketDBModel>().First();
            }
        }
        public void SaveBlackMarketDBModel(BlackMarketDBModel _item)
        {
            // Upsert keyed on id: exactly one existing row with the same id means update, and any
            // other count means insert.
            if (this.ds._connection.Table<BlackMarketDBModel>().Where(x => x.id == _item.id).Count() == 1)
            {
                this.ds._connection.Update(_item);
            }
            else
            {
                this.ds._connection.Insert(_item);
            }
        }

        /// <summary>
        /// Returns the first catalogue entry whose itemID matches, or null when none does.
        /// </summary>
        public BlackMarketItemModel GetBlackMarketItemWithID(int _id)
        {
            for (int i = 0; i < this.blackMarketModel.listItems.Count; i++)
            {
                if (this.blackMarketModel.listItems[i].itemID == _id)
                {
                    return this.blackMarketModel.listItems[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on the itemID of the entry's nested items object, not on the entry's own itemID.
        /// </summary>
        public BlackMarketItemModel GetBlackMarketItemWithItem(ItemModel _item)
        {
            for (int i = 0; i < this.blackMarketModel.listItems.Count; i++)
            {
                if (this.blackMarketModel.listItems[i].items.itemID == _item.itemID)
                {
                    return this.blackMarketModel.listItems[i];
                }
            }
            return null;
        }
        public void ResetData()
        {
            this.blackmarketDBModel.numbReset = 0;
            this.blackmarketDBModel.numbOpen = 0;
            this.blackmarketDBModel.slotExpand = 0;
            this.blackmarketDBModel.listItemID = "";
            this.blackmarketDBModel.openTime = "";
            this.SaveBlackMarketDBModel(this.blackmarketDBModel);
        }
    }
}
