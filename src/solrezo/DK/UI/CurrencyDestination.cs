/*
 * Values run from 0 (Ingame) to 11 (Others) in declaration order, so inserting or reordering
 * members changes what the stored numbers mean.
 */
namespace Solrezo.DK.UI
{
    // (int) value is stored in PlayerQuestData.Value2
    public enum CurrencyDestination
    {
        Ingame,
        Shop,
        BlackMarket,
        Lootbox,
        Castle,
        UpgradingHero,
        UpgradingAlly,
        UpgradingItem,
        SellItem,
        Raid,
        IAP,
        Others
    }
}
