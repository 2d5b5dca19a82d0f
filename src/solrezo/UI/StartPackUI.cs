/*
 * Runs the countdown for a timed offer: a start pack when packType is 0, otherwise a special pack,
 * using the BonusPackDBModel from BonusPackManager. CounterTimeReset works out the seconds left
 * from the saved timeOpen and numbOpen, starts a new window and saves when the current one has
 * ended, and then starts one coroutine that updates the label each second and rolls into the next
 * window. On first enable curBonusPack is still null, so Start makes the first call; later enables
 * restart the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using solrezo.model;
using solrezo.DataManager;

namespace solrezo.ui
{
    public class StartPackUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text lblName; 
        [SerializeField] private TMP_Text lblTime; 
        
        private BonusPackDBModel curBonusPack;
        
        /// <summary>
        /// Seconds left in the current window; -1 until first worked out.
        /// </summary>
        private float _timeCounterReset = -1f;
        IEnumerator _counterTimer;

        /// <summary>
        /// 0 - Start pack
        /// 1 - Special pack
        /// </summary>
        public int packType;

        // Start is called before the first frame update
        void Start()
        {
            if (packType == 0)
            {
                curBonusPack = BonusPackManager.GetInstance().startPack;
            }
            else
            {
                curBonusPack = BonusPackManager.GetInstance().bonusPack;
            }
            CounterTimeReset();
        }

        private void OnEnable()
        {
            if (curBonusPack != null)
            {
                CounterTimeReset();
            }
        }

        private void OnDisable()
        {
            if (_counterTimer != null)
            {
                StopCoroutine(_counterTimer);
            }
        }

        public void CounterTimeReset()
        {
            // First run: the current time becomes timeOpen with numbOpen 0 and is saved; timeOpen
            // is written and read back as text with DateTime.ToString and Parse.
            if (curBonusPack.timeOpen == null || curBonusPack.timeOpen.Length == 0)
            {
                curBonusPack.timeOpen = System.DateTime.Now.ToString();
                curBonusPack.numbOpen = 0;
                BonusPackManager.GetInstance().SaveBonusPackDBModel(curBonusPack);
            }

            float numb = 0;
            if (packType == 0)
            {
                // Later windows last 18000 s (5 h) for the start pack and 300 s (5 min) for the
                // special pack; the first window (numbOpen 0) lasts 259200 s (3 days) or 1800 s
                // (30 min).
                numb = 18000;
            }
            else
            {
                numb = 300;
            }

            if (curBonusPack.numbOpen == 0)
            {
                if (packType == 0)
                {
                    numb = 259200;
                }
                else
                {
                    numb = 1800;
                }
            }

            // Example: a start pack with numbOpen 0 opened 100000 s ago has 259200 − 100000 =
            // 159200 s left. When the result is 0 or less, one new window starts now and numbOpen
            // rises by one, however many windows have passed.
            _timeCounterReset = numb - (float)((System.DateTime.Now - System.DateTime.Parse(curBonusPack.timeOpen)).TotalSeconds);
            if (_timeCounterReset <= 0)
            {
                curBonusPack.timeOpen = System.DateTime.Now.ToString();
                if(packType == 0) 
                {
                    _timeCounterReset = 18000;
                }
                else
                {
                    _timeCounterReset = 300;
                }
                
                curBonusPack.numbOpen ++;
                BonusPackManager.GetInstance().SaveBonusPackDBModel(curBonusPack);
            }
            // The old coroutine is stopped first so that only one counter ticks.
            if (_counterTimer != null)
            {
                StopCoroutine(_counterTimer);
            }
            _counterTimer = CounterTimerReset();
            StartCoroutine(_counterTimer);
        }

        IEnumerator CounterTimerReset()
        {
            while(_timeCounterReset > 0)
            {
                yield return new WaitForSeconds(1f);
                _timeCounterReset--;
                lblTime.text = "End " + GameDataManager.GetInstance().ForMatTimeCounter((int)_timeCounterReset);
                // Rolling over at 1 or below keeps the value above 0, so the loop runs for as long
                // as the object is enabled.
                if (_timeCounterReset <= 1f)
                {
                    curBonusPack.timeOpen = System.DateTime.Now.ToString();
                    if (packType == 0)
                    {
                        _timeCounterReset = 18000;
                    }
                    else
                    {
                        _timeCounterReset = 300;
                    }
                    curBonusPack.numbOpen++;
                    BonusPackManager.GetInstance().SaveBonusPackDBModel(curBonusPack);
                }
            }
            yield return null;
        }

        public void ShowStartPack()
        {
            if (packType == 0)
            {
                MainController.GetInstance().ShowPopupBonusStartPack();
            }
            else
            {
                MainController.GetInstance().ShowPopupBonusSpecialPack();
            }
        }

        //Set reset later
        public void FinishBuyItem()
        {
            // Setting 1 makes the next tick drop to 0, which starts the next window and counts it
            // in numbOpen.
            _timeCounterReset = 1f;
        }
    }
}
