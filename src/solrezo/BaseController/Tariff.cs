namespace solrezo.BaseController
{
    /// <summary>
    /// A purchasable pack as the IAP layer sees it: price in USD, what it gives, and its store id.
    /// </summary>
    public class Tariff
    {
        private readonly int id;
        private readonly string name;
        private readonly float priceUSD;
        private readonly int gameMoney;
        private readonly int diamond;
        private readonly int stamina;
        private readonly int type;
        private readonly string storePackage;

        // Localised price from the store metadata; empty until the store has answered.
        public string realPrice = "";

        public Tariff(int id, string name, float priceUSD, int gameMoney, int diamond, int stamina, int type, string storePackage)
        {
            this.id = id;
            this.name = name;
            this.priceUSD = priceUSD;
            this.gameMoney = gameMoney;
            this.diamond = diamond;
            this.stamina = stamina;
            this.type = type;
            this.storePackage = storePackage;
        }

        public int getId() { return id; }
        public float getMoney() { return priceUSD; }
        public int getGameMoney() { return gameMoney; }
        public int getDiamond() { return diamond; }
        public int getstamina() { return stamina; }
        public int getType() { return type; }
        public string getProducId() { return storePackage; }
        public string getStorePackage() { return storePackage; }
    }
}
