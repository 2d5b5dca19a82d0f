/*
 * Chooses which bonus in-app pack popup to show after battles. Losses and wins each keep their own
 * counter. When a counter reaches 2, the method reloads the bought-pack list from PlayerPrefs and
 * picks a pack id from the player's zone, main hero, whether main hero 3 is owned and a random
 * roll. It swaps in a fallback id when the choice was already bought, then asks MainController to
 * show the popup. GetBonusPackEpic and GetBonusPackLegend hold the per-hero choice used by the win
 * path. The counters live only in this in-memory instance.
 */
using UnityEngine;
using solrezo;
using solrezo.UI;
using solrezo.DataManager;

namespace solrezo
{
    public class PackBonusManager
    {
        /// <summary>
        /// Loss and win counters. After each popup they are reset to a negative value, so later
        /// popups need more results than the first one.
        /// </summary>
        private int numbLose;
        private int numbWin;
        /// <summary>
        /// Created eagerly when the type loads, unlike the other managers, so GetInstance needs no
        /// null check.
        /// </summary>
        private static PackBonusManager _instance = new PackBonusManager();
        /// <summary>
        /// The saved "BonusPackHasBuy" string. It is refreshed only when a check method reaches its
        /// threshold, and the Get methods read whatever was loaded last.
        /// </summary>
        string bonusPackBuy = "";
        public static PackBonusManager GetInstance()
        {
            return _instance;
        }

        public void CheckShowBonusPackOnlose()
        {
            // Offline losses return before the counter moves, so they do not count toward the
            // popup.
            if (MPHelper.checkInternetAvail() == false)
            {
                return;
            }
            numbLose++;
            // Fires on the second counted loss. Resetting to -2 means the next popup needs four
            // more losses (-1, 0, 1, 2).
            if (numbLose == 2)
            {

                bonusPackBuy = PlayerPrefs.GetString("BonusPackHasBuy", "");
                numbLose = -2;
                PlayerDataModel _data = GameDataManager.GetInstance().playerData._playerdata;
                // Fallback id kept when mainHero is not 1, 2 or 3 in the branches below.
                int bonusPackid = 46;
                // Zones up to 3 offer hero packs 40 to 42 with fallback 46; later zones offer 43
                // to 45 with fallback 47.
                if (_data.zoneID <= 3)
                {
                    // When main hero 3 is in the player's list, the pack always follows the
                    // current main hero. Without it, pack 50 is offered half the time instead.
                    if (GameDataManager.GetInstance().playerData.listMainHeroesDB.ContainsKey(3))
                    {
                        switch (_data.mainHero)
                        {
                            case 1:
                                bonusPackid = 40;//pack archer
                                // Substring test on the saved string: if the hero pack's id
                                // already appears there, the pack marked legend is offered
                                // instead.
                                if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                {
                                    bonusPackid = 46;//pack legend
                                }
                                break;
                            case 2:
                                bonusPackid = 41;//pack magician
                                if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                {
                                    bonusPackid = 46;//pack legend
                                }
                                break;
                            case 3:
                                bonusPackid = 42;//pack knight
                                if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                {
                                    bonusPackid = 46;//pack legend
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Integer Random.Range excludes its upper bound, so the roll is 1 to 4.
                        // The even results 2 and 4 give a 50 percent chance of pack 50.
                        if (Random.Range(1, 5) % 2 == 0)
                        {
                            bonusPackid = 50;
                        }
                        else
                        {
                            switch (_data.mainHero)
                            {
                                case 1:
                                    bonusPackid = 40;//pack archer
                                    if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                    {
                                        bonusPackid = 46;//pack legend
                                    }
                                    break;
                                case 2:
                                    bonusPackid = 41;//pack magician
                                    if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                    {
                                        bonusPackid = 46;//pack legend
                                    }
                                    break;
                                case 3:
                                    bonusPackid = 42;//pack knight
                                    if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                    {
                                        bonusPackid = 46;//pack legend
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Same structure as the low-zone branch, with ids 43, 44 and 45 and fallback
                    // 47.
                    if (GameDataManager.GetInstance().playerData.listMainHeroesDB.ContainsKey(3))
                    {
                        switch (_data.mainHero)
                        {
                            case 1:
                                bonusPackid = 43;
                                if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                {
                                    bonusPackid = 47;
                                }
                                break;
                            case 2:
                                bonusPackid = 44;
                                if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                {
                                    bonusPackid = 47;
                                }
                                break;
                            case 3:
                                bonusPackid = 45;
                                if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                {
                                    bonusPackid = 47;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Same 50 percent roll as in the low-zone branch.
                        if (Random.Range(1, 5) % 2 == 0)
                        {
                            bonusPackid = 50;
                        }
                        else
                        {
                            switch (_data.mainHero)
                            {
                                case 1:
                                    bonusPackid = 43;
                                    if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                    {
                                        bonusPackid = 47;
                                    }
                                    break;
                                case 2:
                                    bonusPackid = 44;
                                    if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                    {
                                        bonusPackid = 47;
                                    }
                                    break;
                                case 3:
                                    bonusPackid = 45;
                                    if (bonusPackBuy.Contains(bonusPackid.ToString()))
                                    {
                                        bonusPackid = 47;
                                    }
                                    break;
                            }
                        }
                    }

                }
                // Final fallback: if the chosen 46, 47 or 48 was already bought, 49 is shown
                // instead. Example: in zone 3, owning main hero 3, with main hero 1 and a saved
                // string containing 40 and 46, the choice moves from 40 to 46 and then to 49.
                if (bonusPackid == 46 || bonusPackid == 47 || bonusPackid == 48)
                {
                    if (bonusPackBuy.Contains(bonusPackid.ToString()))
                    {
                        bonusPackid = 49;
                    }
                }
                // The popup is shown only on the threshold call; every other call just moves the
                // counter.
                MainController.GetInstance().ShowPopupBonusIAPPack(bonusPackid);
            }
        }
        /// <summary>
        /// Per-hero pack for the low-zone win path: 40, 41 or 42 for main hero 1, 2 or 3, replaced
        /// by 46 if already bought. Any other main hero gets 47.
        /// </summary>
        public int GetBonusPackEpic()
        {
            int result = 47;
            switch (GameDataManager.GetInstance().playerData._playerdata.mainHero)
            {
                case 1:
                    result = 40;//pack archer
                    // Checks the bought list as last loaded into the field, so it depends on a
                    // check method having refreshed it first.
                    if (bonusPackBuy.Contains(result.ToString()))
                    {
                        result = 46;//pack legend
                    }
                    break;
                case 2:
                    result = 41;//pack magician
                    if (bonusPackBuy.Contains(result.ToString()))
                    {
                        result = 46;//pack legend
                    }
                    break;
                case 3:
                    result = 42;//pack knight
                    if (bonusPackBuy.Contains(result.ToString()))
                    {
                        result = 46;//pack legend
                    }
                    break;
            }
            return result;
        }
        /// <summary>
        /// Per-hero pack for later zones: 43, 44 or 45, replaced by 47 if already bought. Any other
        /// main hero also gets 47.
        /// </summary>
        public int GetBonusPackLegend()
        {
            int result = 47;
            switch (GameDataManager.GetInstance().playerData._playerdata.mainHero)
            {
                case 1:
                    result = 43;
                    if (bonusPackBuy.Contains(result.ToString()))
                    {
                        result = 47;
                    }
                    break;
                case 2:
                    result = 44;
                    if (bonusPackBuy.Contains(result.ToString()))
                    {
                        result = 47;
                    }
                    break;
                case 3:
                    result = 45;
                    if (bonusPackBuy.Contains(result.ToString()))
                    {
                        result = 47;
                    }
                    break;
            }
            return result;
        }
        public void CheckShowBonusPackOnWin()
        {
            if (MPHelper.checkInternetAvail() == false)
            {
                return;
            }
            PlayerDataModel _data = GameDataManager.GetInstance().playerData._playerdata;
            // Wins before tutorial step 9 are ignored, and so are wins while offline, so neither
            // moves the counter.
            if (_data.Tutorial < 9)
            {
                return;
            }
            numbWin++;
            // The first popup comes on the second counted win. Resetting to -1 means later popups
            // come every three wins (0, 1, 2).
            if (numbWin == 2)
            {
                bonusPackBuy = PlayerPrefs.GetString("BonusPackHasBuy", "");
                numbWin = -1;
                // Fallback id kept if the roll matches no case below.
                int bonusPackid = 47;
                if (_data.zoneID <= 3)
                {
                    // Integer roll from 1 to 6. Without main hero 3, the even rolls 2, 4 and 6
                    // give pack 50. Otherwise 1 gives 46, 2 gives 47, 3 or 4 give 48, and 5 or 6
                    // give the per-hero pack. Example: roll 4 with main hero 3 owned gives 48.
                    int roll = UnityEngine.Random.Range(1, 7);
                    if (roll % 2 == 0 && (GameDataManager.GetInstance().playerData.listMainHeroesDB.ContainsKey(3) == false))
                    {
                        bonusPackid = 50;
                    }
                    else
                    {
                        switch (roll)
                        {
                            case 1:
                                bonusPackid = 46;
                                break;
                            case 2:
                                bonusPackid = 47;
                                break;
                            case 3:
                                bonusPackid = 48;
                                break;
                            case 4:
                                bonusPackid = 48;
                                break;
                            case 5:
                                bonusPackid = GetBonusPackEpic();
                                break;
                            case 6:
                                bonusPackid = GetBonusPackEpic();
                                break;
                            default:
                                bonusPackid = GetBonusPackEpic();
                                break;
                        }
                    }

                }

                else
                {
                    // Same roll table as the low-zone branch, except that 5 and 6 use the
                    // later-zone per-hero pack.
                    int roll = UnityEngine.Random.Range(1, 7);
                    if (roll % 2 == 0 && (GameDataManager.GetInstance().playerData.listMainHeroesDB.ContainsKey(3) == false))
                    {
                        bonusPackid = 50;
                    }
                    else
                    {
                        switch (roll)
                        {
                            case 1:
                                bonusPackid = 46;
                                break;
                            case 2:
                                bonusPackid = 47;
                                break;
                            case 3:
                                bonusPackid = 48;
                                break;
                            case 4:
                                bonusPackid = 48;
                                break;
                            case 5:
                                bonusPackid = GetBonusPackLegend();
                                break;
                            case 6:
                                bonusPackid = GetBonusPackLegend();
                                break;
                            default:
                                bonusPackid = GetBonusPackLegend();
                                break;
                        }
                    }
                }
                // Same already-bought fallback to 49 as the loss path. It runs after the per-hero
                // fallbacks, so a 46 or 47 that those helpers return and that was already bought
                // also becomes 49.
                if (bonusPackid == 46 || bonusPackid == 47 || bonusPackid == 48)
                {
                    if (bonusPackBuy.Contains(bonusPackid.ToString()))
                    {
                        bonusPackid = 49;
                    }
                }
                MainController.GetInstance().ShowPopupBonusIAPPack(bonusPackid);
            }

        }
    }
}
