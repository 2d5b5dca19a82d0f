using FullSerializer;
using solrezo.model;

namespace solrezo.DataManager
{
    /// <summary>
    /// Singleton over the in-app purchase catalogue. Pack ids: 20-29 start packs, 30-39 special
    /// packs, 40-49 bonus packs, 100 the subscription.
    /// </summary>
    public class ListIAPManager
    {
        private const string IAP_DATA = "Data/ListInApp";
        private static ListIAPManager instance;
        private ListInAppIAPSave listInAppIAPSave;

        public static ListIAPManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ListIAPManager();
                instance.listInAppIAPSave = FileUtils.LoadJsonFile<ListInAppIAPSave>(new fsSerializer(), IAP_DATA) ?? new ListInAppIAPSave();
            }
            return instance;
        }

        public ListInAppIAPSave GetListInAppIAPSave()
        {
            return listInAppIAPSave;
        }

        /// <summary>
        /// Matches the store product id (storePackName); null when none matches.
        /// </summary>
        public InAppModel GetInAppModelWithProductID(string productId)
        {
            return listInAppIAPSave.listInAppModel.Find(p => p.storePackName == productId);
        }

        public InAppModel GetInAppModelWithPackID(int packId)
        {
            return listInAppIAPSave.listInAppModel.Find(p => p.packID == packId);
        }

        public InAppModel GetBonusPack(int packId)
        {
            return GetInAppModelWithPackID(packId);
        }

        /// <summary>
        /// The special pack (ids 30-39) on offer after numbOpen openings, cycling through them;
        /// null when there is none.
        /// </summary>
        public InAppModel GetBonusPackNumbOpen(int numbOpen)
        {
            var specialPacks = listInAppIAPSave.listInAppModel.FindAll(p => p.packID >= 30 && p.packID < 40);
            if (specialPacks.Count == 0)
            {
                return null;
            }
            return specialPacks[(numbOpen % specialPacks.Count + specialPacks.Count) % specialPacks.Count];
        }
    }
}
