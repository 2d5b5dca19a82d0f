using System;
using System.Globalization;
using Solrezo.Base.Extensions;
using UnityEngine;

namespace solrezo
{
    /// <summary>
    /// General helpers: logging, the internet check, number and time formatting, chance rolls
    /// and skill icons.
    /// </summary>
    public static class MPHelper
    {
        public static void DebugLog(string message)
        {
            Debug.Log(message);
        }

        public static bool checkInternetAvail()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Thousands-separated, e.g. 1234567 gives "1,234,567".
        /// </summary>
        public static string FormatGameMoney(this int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        public static string FormatGameMoney(this long value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// At most one decimal, e.g. 1234.56 gives "1,234.6" and 20 gives "20".
        /// </summary>
        public static string FormatGameMoney(this float value)
        {
            return value.ToString("#,0.#", CultureInfo.InvariantCulture);
        }

        public static string FormatNumber(this long value)
        {
            return value.FormatGameMoney();
        }

        public static string FormatMoney(int value)
        {
            return value.FormatGameMoney();
        }

        /// <summary>
        /// "SS" under a minute, "MM:SS" under an hour, else "HH:MM:SS" with hours past 24, as
        /// GameDataManager.ForMatTimeCounter.
        /// </summary>
        public static string ForMatTimeCounter(int seconds)
        {
            if (seconds < 60)
            {
                return seconds.ToString("00");
            }
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            if (seconds < 3600)
            {
                return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
            }
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
        }

        /// <summary>
        /// True with probability p, a fraction from 0 to 1.
        /// </summary>
        public static bool RandomPercent(float p)
        {
            return UnityEngine.Random.value < p;
        }

        public static bool GetDecision(float p)
        {
            return RandomPercent(p);
        }

        /// <summary>
        /// Loads the texture part of a path such as
        /// "Assets/Resources/Sprites/skill_icon.png+Skill_H01_2"; null for an empty path.
        /// </summary>
        public static Sprite LoadSkillImage(string spritePath)
        {
            if (string.IsNullOrEmpty(spritePath))
            {
                return null;
            }
            return Resources.Load<Sprite>(spritePath.Split('+')[0].RemoveRedundantResourceLink());
        }
    }
}
