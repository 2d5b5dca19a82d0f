namespace solrezo
{
    /// <summary>
    /// AdMob ids (placeholders, like GameConstant.ironSourceKey).
    /// </summary>
    public static class AdsGoogleConfig
    {
        public const string appId = "YOUR_ADMOB_APP_ID";
        public const string adUnitIdInter = "YOUR_ADMOB_INTERSTITIAL_ID";
        public const string adUnitIdRewar = "YOUR_ADMOB_REWARDED_ID";
    }
}
