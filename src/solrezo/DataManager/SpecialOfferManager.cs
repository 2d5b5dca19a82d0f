using solrezo.model;

namespace solrezo.DataManager
{
    /// <summary>
    /// Singleton for the special offer catalogue from JSON and the player's single saved offer row
    /// (when the current rotation started and which offers it holds).
    /// </summary>
    public class SpecialOfferManager
    {
        private const string SPECIAL_OFFER_DATA = "Data/SpecialOffers";

        private static SpecialOfferManager instance;
        private DataService ds;

        public ListSpecialOfferModel listSpecialOfferModel;
        public SpecialOfferDBModel specialOfferDBModel;

        public static SpecialOfferManager GetInstance()
        {
            if (instance == null)
            {
                instance = new SpecialOfferManager();
                var _parser = new FullSerializer.fsSerializer();
                instance.listSpecialOfferModel = FileUtils.LoadJsonFile<ListSpecialOfferModel>(_parser, SPECIAL_OFFER_DATA);
                instance.ds = PlayerManager.GetInstance().ds;
                // First() throws if the table is empty, so the row is seeded in the shipped DB.
                instance.specialOfferDBModel = instance.ds._connection.Table<SpecialOfferDBModel>().First();
            }
            return instance;
        }

        public void SaveSpecialDBModel(SpecialOfferDBModel _item)
        {
            if (this.ds._connection.Table<SpecialOfferDBModel>().Count(x => x.id == _item.id) == 1)
            {
                this.ds._connection.Update(_item);
            }
            else
            {
                this.ds._connection.Insert(_item);
            }
        }
    }
}
