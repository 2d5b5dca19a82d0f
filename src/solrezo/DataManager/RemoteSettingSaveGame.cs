using UnityEngine;

namespace solrezo.DataManager
{
    /// <summary>
    /// Flags set from Firebase Remote Config. SaveGame comes from PlayerPrefs "SaveGame" (default 1),
    /// which SplashController writes from the remote value before calling LoadDefault.
    /// </summary>
    public class RemoteSettingSaveGame
    {
        private static RemoteSettingSaveGame instance;

        public bool SaveGame = true;
        public bool speedX2 = true;
        // MainController takes numbAds modulo this value, so it must not be 0.
        public int numbAdsInterstitial = 3;

        public static RemoteSettingSaveGame GetInstance()
        {
            if (instance == null)
            {
                instance = new RemoteSettingSaveGame();
                instance.LoadDefault();
            }
            return instance;
        }

        public void LoadDefault()
        {
            SaveGame = PlayerPrefs.GetInt("SaveGame", 1) == 1;
        }
    }
}
