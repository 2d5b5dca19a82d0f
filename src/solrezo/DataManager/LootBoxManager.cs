using System.Collections.Generic;
using System.Linq;
using solrezo.model;

namespace solrezo.DataManager
{
    /// <summary>
    /// Singleton holding the loot box catalogue from JSON and, per box id, the saved open counters
    /// that raise the rare drop chances.
    /// </summary>
    public class LootBoxManager
    {
        private const string LOOTBOX_DATA = "Data/LootBoxes";

        private static LootBoxManager instance;
        private DataService ds;

        private ListTreaSureModelSave listLootBoxes;

        /// <summary>One row per loot box, keyed by the box id.</summary>
        public Dictionary<int, LootBoxDBModel> listLootBoxDBModel = new Dictionary<int, LootBoxDBModel>();

        public static LootBoxManager GetInstance()
        {
            if (instance == null)
            {
                instance = new LootBoxManager();
                var _parser = new FullSerializer.fsSerializer();
                instance.listLootBoxes = FileUtils.LoadJsonFile<ListTreaSureModelSave>(_parser, LOOTBOX_DATA);
                instance.ds = PlayerManager.GetInstance().ds;
                foreach (LootBoxDBModel _item in instance.ds._connection.Table<LootBoxDBModel>())
                {
                    instance.listLootBoxDBModel[_item.id] = _item;
                }
            }
            return instance;
        }

        public ListTreaSureModelSave GetListLootBoxes()
        {
            return this.listLootBoxes;
        }

        /// <summary>The catalogue entry with this id, or null when there is none.</summary>
        public TreaSureModel GetTreaSureModelWithID(int _id)
        {
            return this.listLootBoxes.listTreaSureModel.Find(t => t.id == _id);
        }

        public void SaveLootBoxDbModel(LootBoxDBModel _item)
        {
            if (this.ds._connection.Table<LootBoxDBModel>().Count(x => x.id == _item.id) == 1)
            {
                this.ds._connection.Update(_item);
            }
            else
            {
                this.ds._connection.Insert(_item);
            }
            this.listLootBoxDBModel[_item.id] = _item;
        }

        /// <summary>
        /// Clears every box's counters and saves them, then drops the singleton so the next
        /// GetInstance reloads from JSON and the DB.
        /// </summary>
        public void ResetData()
        {
            foreach (LootBoxDBModel _item in this.listLootBoxDBModel.Values.ToList())
            {
                _item.numbOpen = _item.numbMediumOpen = _item.numbHardOpen = _item.numbSuperHardOpen = 0;
                this.ds._connection.Update(_item);
            }
            instance = null;
        }
    }
}
