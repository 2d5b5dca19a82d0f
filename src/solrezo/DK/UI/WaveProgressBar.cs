/*
 * Builds a level progress bar: SetUp reads the current level, places one milestone marker per wave
 * spaced by enemy count, then starts a coroutine that fills the bar over the level's total spawn
 * time. UpdateProgress only changes the pointer icon when a new wave holds a boss.
 */
using System.Collections;
using solrezo.DataManager;
using solrezo.model;
using UnityEngine;

namespace Solrezo.DK.UI
{
    public class WaveProgressBar : MonoBehaviour
    {
        [Header("Refs")] [SerializeField] private RectTransform _bgTrans;
        [SerializeField] private float _castleProgressHeight = 70;
        [SerializeField] private ProgressBarFill _progressFill;
        [SerializeField] private RectTransform _pointerTrans;
        [SerializeField] private UnityEngine.UI.Image _imgPointerIcon;
        [SerializeField] private RectTransform[] _mileStoneTrans;

        private float _yPosStoneStep;
        private int _totalEnemy;
        private float _totalTimeOfWave = 5f; //second
        private float _currentTime;
        private bool _startProcess;

        IEnumerator upgradeProgress;

        IEnumerator UpgradeProgress()
        {
            // Each tick adds 0.1 s and sets the fill to elapsed over total; with a 5 s total that
            // is 50 ticks of 0.02, after which the loop ends.
            while (_startProcess)
            {
                if (_currentTime < _totalTimeOfWave)
                {
                    _currentTime += 0.1f;
                    _progressFill.SetFillAmount(_currentTime / _totalTimeOfWave);
                }
                else if (_currentTime >= _totalTimeOfWave)
                {
                    _startProcess = false;
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        public void SetUp()
        {
            LevelModel l = EnemyWaveManager.Instance?.GetCurrentLevel();

            if (l == null)
            {
                gameObject.SetActive(false);
                return;
            }

            _currentTime = 0f;
            _progressFill.SetFillAmount(0, forceUpdate: true);
            int amountOfRound = l.listWaveLevel.Count;
            _totalEnemy = l.GetLeveEnemyAmount();
            // Pixels per enemy across the bar minus the castle area: a 570 px background leaves
            // 500 px, and 50 enemies give 10 px each.
            _yPosStoneStep = (_bgTrans.rect.size.y - _castleProgressHeight) / _totalEnemy;
            float counter = 0;


            for (var i = 0; i < _mileStoneTrans.Length; i++)
            {
                if (i >= amountOfRound)
                {
                    _mileStoneTrans[i].gameObject.SetActive(false);
                    continue;
                }

                var amount = l.GetWaveEnemyAmount(i);
                // Markers stack downward cumulatively: with 10 px per enemy, waves of 20 and 15
                // enemies land at -200 and -350.
                var posY = _yPosStoneStep * amount * -1 + counter;
                counter = posY;
                _mileStoneTrans[i].anchoredPosition =
                    new Vector2(_mileStoneTrans[i].anchoredPosition.x, posY);


                _mileStoneTrans[i].gameObject.SetActive(true);
            }

            _totalTimeOfWave = EnemyWaveManager.Instance.GetCurrentLevel().GetAllTimeTakeToSpawn();
            _startProcess = true;
            // Stopping the old coroutine keeps a repeated SetUp from running two fills at once.
            if (upgradeProgress != null)
                StopCoroutine(upgradeProgress);
            upgradeProgress = UpgradeProgress();
            StartCoroutine(upgradeProgress);
        }

        public void UpdateProgress(int enemyAmount, bool isNewWave = false, int waveIndex = 0)
        {
            if (isNewWave && EnemyWaveManager.Instance.GetCurrentLevel().CheckWaveHasBoss(waveIndex))
            {
                // Wave index 9 shows the big boss icon; any other boss wave shows the mini boss
                // icon.
                _progressFill.ShowIcon(waveIndex == 9 ? LevelType.bigBoss : LevelType.MiniBoss);
            }
        }
    }
}
