namespace solrezo.DataManager
{
    /// <summary>
    /// One shop entry of the game configuration.
    /// </summary>
    [System.Serializable]
    public class IapItem
    {
        public string storeId;
        public int numCoins;
    }
}
