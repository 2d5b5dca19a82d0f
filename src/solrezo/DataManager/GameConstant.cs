/*
 * Fixed starting amounts, key strings for player values, numeric pack and offer IDs, and
 * per-rarity display tables shared as constants and static arrays.
 */
namespace solrezo.DataManager
{
public class GameConstant
{
    public const int startMoney = 100;
    public const int startDiamond = 100;
    public const int startLevel = 1;
    public const int startVipLevel = 1;
    /// <summary>
    /// Key strings for player values; any lookup by these names depends on their exact text.
    /// </summary>
    public const string firstOpenApp = "firstOpenApp";
    public const string playerMoney = "PlayerMoney";
    public const string playerDiamond = "PlayerDiamond";
    public const string playerLevel = "PlayerLevel";
    public const string playerVipLevel = "PlayerVipLevel";
    public const string playerMainHeroID = "playerMainHeroID";
    
    /// <summary>
    /// Consecutive IDs: 40–45 are the hero packs, 46–49 the coin offers and 50 the mage hero.
    /// </summary>
    public const int epicArcherPack = 40;
    public const int epicKnightPack = 41;
    public const int epicPriestPack = 42;
    public const int legendaryArcherPack = 43;
    public const int legendaryKnightPack = 44;
    public const int legendaryPriestPack = 45;
    
    public const int millionCoins1 = 46;
    public const int millionCoins2 = 47;
    public const int millionCoins3 = 48;
    public const int millionCoins4 = 49;
    
    public const int mageHero = 50;
    
    /// <summary>
    /// These three arrays are parallel and indexed by rarity: 0 Common, 1 Rare, 2 Epic, 3
    /// Legendary. Rarity 2 therefore reads the third entry of each. A new rarity must be added to
    /// all three at the same index.
    /// </summary>
    public static string[] colorItemCenter = {"#B3B3B3","#2C58DB90", "#C700FF8B", "#FF64008B"};
    public static string[] colorItemBoder = {"#B3B3B3","#3E6FFFFF", "#C558FFFF", "#FFD858FF"};
    public static string[] RarityText = {"Common","Rare", "Epic", "Legendary"};

    public static string[] tipText = { "Each hero has a different type of equipment"
        ,"Archer has high attack speed, Knight gets high damage, Priest deals aoe damage",
        "Upgrade hero and item to make stronger",
        "After passing hard mode, you can use \"Raid\" to get material",
        "Food is generated every minute even when you offline",
        "Don't forget to claim your offline coins when you login next time",
        "5 free coin loot boxes and 1 gem loot box every day"};

    public static string ironSourceKey = "YOUR_IRONSOURCE_APP_KEY";
}
}
