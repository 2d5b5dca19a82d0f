/*
 * Describes levels and their waves. LevelSaveModel stores one level's totals of enemy blood, coin
 * range and enemy count. WaveModel computes the same kinds of totals for a single wave by summing
 * its EnemyWaveModel entries. ListLevelSave looks up a level by zone and id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace solrezo.model
{
    [SelectionBase]
    public class LevelSaveModel
    {
        public int id;
        public string levelMode;

        public string levelJsonPath;

        public int zoneID;
        public long totalBlood;
        public long totalMinCoins;
        public long totalMaxCoins;
        public long totalEnemy;

        /// <summary>
        /// Copies all eight fields. All of them are value types or strings, so the copy shares no
        /// mutable state with the source.
        /// </summary>
        public void CopyFromOther(LevelSaveModel _other)
        {
            id = _other.id;
            levelMode = _other.levelMode;
            levelJsonPath = _other.levelJsonPath;
            zoneID = _other.zoneID;
            totalBlood = _other.totalBlood;
            totalMinCoins = _other.totalMinCoins;
            totalMaxCoins = _other.totalMaxCoins;
            totalEnemy = _other.totalEnemy;
        }

    }
    [SelectionBase]
    public class ListLevelSave
    {
        public List<LevelSaveModel> listLevelSaveModel = new List<LevelSaveModel>();

        /// <summary>
        /// A linear search that returns the first entry where both zoneID and id match, or null if
        /// none does. For example, with (zone 1, id 3) and (zone 2, id 3), GetLevel(2, 3) returns
        /// the second entry.
        /// </summary>
        public LevelSaveModel GetLevel(int zone, int level)
        {
            return listLevelSaveModel.Find(l => l.zoneID.Equals(zone) && l.id.Equals(level));
        }
    }
    [SelectionBase]
    public class EnemyWaveModel
    {
        public int enemyID; // enemy setup
        public int posX;
        public int posY;
        public string spritePath; // link key spine json -> skeleton data asset
        public bool isBoss;
        public long blood;
        public long minCoins;
        public long maxCoins;

    }
    [SelectionBase]
    public class WaveModel
    {
        public int waveID;
        public List<EnemyWaveModel> listEnemy = new List<EnemyWaveModel>();
        /// <summary>
        /// Starts at 1 unless set otherwise.
        /// </summary>
        public float delayTime = 1;

        /// <summary>
        /// Adds up blood over every enemy and returns 0 for an empty wave; for example, enemies
        /// with 1500 and 2500 give 4000.
        /// </summary>
        public long GetTotalBlood()
        {
            long total = 0;
            for (int i = 0; i < listEnemy.Count; i++)
            {
                total += listEnemy[i].blood;
            }

            return total;
        }
        /// <summary>
        /// Counts every entry, bosses included, returned as long to match the other totals.
        /// </summary>
        public long GetTotalEnemy()
        {
            return listEnemy.Count;
        }
        /// <summary>
        /// The minimum and maximum are summed separately, so enemies with 10 to 20 and 5 to 8 coins
        /// give a minimum of 15 here.
        /// </summary>
        public long GetTotalMincoins()
        {
            long total = 0;
            for (int i = 0; i < listEnemy.Count; i++)
            {
                total += listEnemy[i].minCoins;
            }

            return total;
        }

        /// <summary>
        /// Using the same two enemies, this gives a maximum of 28.
        /// </summary>
        public long GetTotalMaxcoins()
        {
            long total = 0;
            for (int i = 0; i < listEnemy.Count; i++)
            {
                total += listEnemy[i].maxCoins;
            }

            return total;
        }
    }
}
