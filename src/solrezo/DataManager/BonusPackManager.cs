/*
 * Lazily built singleton that puts the bonus pack row with id 1 into startPack and the other rows
 * into bonusPack, then writes changed rows back through the shared database connection.
 */
using solrezo.model;

namespace solrezo.DataManager
{
    public class BonusPackManager
    {
        private static BonusPackManager instance;
        private DataService ds;
        public BonusPackDBModel startPack;
        public BonusPackDBModel bonusPack;
        public InAppModel curBonusModel;
        public static BonusPackManager GetInstance()
        {
            if (instance == null)
            {
                instance = new BonusPackManager();
                instance.ds = PlayerManager.GetInstance().ds;
                instance.GetlistBonuspackDBModel();
            }
            return instance;
        }
        public void GetlistBonuspackDBModel()
        {
            // Loads only once. When several rows have ids other than 1, the last one read ends up
            // in bonusPack.
            if (this.startPack == null)
            {
                foreach (BonusPackDBModel _hero in this.ds._connection.Table<BonusPackDBModel>())
                {
                    if (_hero.id == 1)
                    {
                        this.startPack = _hero;
                    }
                    else
                    {
                        this.bonusPack = _hero;
                    }
                }
            }
        }

        public void SaveBonusPackDBModel(BonusPackDBModel _bonusPack)
        {
            // Only updates an existing row and never inserts one; without a connection the call
            // does nothing.
            if (this.ds != null)
            {
                this.ds._connection.Update(_bonusPack);
            }
        }

    }// end class
} // end namespace
