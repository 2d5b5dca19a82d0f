/*
 * Keeps one persistent instance that counts enemy kills by enemy id during play, hands the totals
 * to the player manager on save, then starts counting afresh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solrezo.DK.Analytics
{
    public class GameStats : MonoBehaviour
    {
        public static GameStats Instance { get; private set; }
        private Dictionary<int, int> _dicKilledEnemy = new Dictionary<int, int>();

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(this);
        }

        public void AddNewKillStat(int eId, int amount = 1)
        {
            // Counts add up per id: two default calls for id 3 plus one with amount 5 leave 7.
            if (_dicKilledEnemy.ContainsKey(eId))
            {
                _dicKilledEnemy[eId] += amount;
            }
            else
            {
                _dicKilledEnemy.Add(eId, amount);
            }
        }

        public void SaveKillStats()
        {
            solrezo.DataManager.PlayerManager.GetInstance().SaveKillQuestData(_dicKilledEnemy);
            // Clearing after the hand-over means each save carries only the kills made since the
            // previous save.
            _dicKilledEnemy.Clear();
        }

        public void SaveIngameStats()
        {
            SaveKillStats();
        }
    }
}
