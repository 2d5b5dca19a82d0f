namespace solrezo
{
    // index 0 Common through 3 Legendary (rarity sprites, colours, sell prices)
    public enum GameItemsType
    {
        Common,
        Rare,
        Epic,
        Legendary
    }
}
