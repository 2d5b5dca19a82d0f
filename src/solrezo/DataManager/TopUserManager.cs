using solrezo.model;
using UnityEngine;

namespace solrezo.DataManager
{
    /// <summary>
    /// Keeps the player's best level, star total and combat power in PlayerPrefs ("topLevel",
    /// "topStar", "topCombatPower", read by LeaderBoardControl) and posts a new best to the
    /// leaderboard.
    /// </summary>
    public class TopUserManager
    {
        private static TopUserManager instance;

        public static TopUserManager GetInstance()
        {
            if (instance == null)
            {
                instance = new TopUserManager();
            }
            return instance;
        }

        /// <summary>
        /// Progress as one number, ten stages a zone: zone 2 stage 3 gives 13.
        /// </summary>
        public void CheckTopLevel(int levelId, int zoneId)
        {
            int level = (zoneId - 1) * 10 + levelId;
            if (level > PlayerPrefs.GetInt("topLevel", 0))
            {
                PlayerPrefs.SetInt("topLevel", level);
                PlayerPrefs.Save();
                if (LeaderBoardControl.GetInstance() != null)
                {
                    LeaderBoardControl.GetInstance().PostHighLevel(level);
                }
            }
        }

        public void CheckTopStar()
        {
            int star = GameStageManager.GetInstance().GetTotalStar();
            if (star > PlayerPrefs.GetInt("topStar", 0))
            {
                PlayerPrefs.SetInt("topStar", star);
                PlayerPrefs.Save();
                if (LeaderBoardControl.GetInstance() != null)
                {
                    LeaderBoardControl.GetInstance().PostHighStar(star);
                }
            }
        }

        public void CheckTopCP(long cp)
        {
            long best;
            long.TryParse(PlayerPrefs.GetString("topCombatPower", "0"), out best);
            if (cp > best)
            {
                PlayerPrefs.SetString("topCombatPower", cp.ToString());
                PlayerPrefs.Save();
                if (LeaderBoardControl.GetInstance() != null)
                {
                    LeaderBoardControl.GetInstance().PostHighCombatPower(cp);
                }
            }
        }

        /// <summary>
        /// Rank of a won battle by the castle's remaining blood in percent: S from 90, A from 60,
        /// B from 30, else C.
        /// </summary>
        public string CheckTopOnWin(LevelModel level, float timePlay, float castleBloodPercent)
        {
            if (castleBloodPercent >= 90f)
            {
                return "S";
            }
            if (castleBloodPercent >= 60f)
            {
                return "A";
            }
            return castleBloodPercent >= 30f ? "B" : "C";
        }

        public string CheckTopOnLose(LevelModel level, float timePlay, float castleBloodPercent)
        {
            return "D";
        }
    }
}
