/*
 * Drives one free loot box slot, either the coin variant or the gem variant, chosen by
 * lootBoxType. ReloadData reads the player's remaining free opens and last-open time for that
 * variant. With no recorded time, or once 600 seconds have passed, the slot shows "Free".
 * Otherwise a countdown coroutine ticks once per second and re-enables opening at zero. With no
 * opens left, the slot hides itself. OpenFreeLootBox passes the model and this component to the
 * popup only while canOpen is set. Data reloads on enable and whenever SetLootBoxData assigns a
 * model.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.UI;

namespace solrezo.UI
{
    public class LootBoxFreeUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI lblName;

        [SerializeField]
        private GameObject gemObj;

        [SerializeField]
        private TMP_Text _txtGemCost;

        [SerializeField]
        private GameObject CoinsObj;

        [SerializeField]
        private TMP_Text _txtCoinCost;

        [SerializeField]
        private Image imgLootBox;

        [SerializeField]
        private TextMeshProUGUI lblTime;
        [SerializeField]
        public LootBoxFreeType lootBoxType;

        public enum LootBoxFreeType
        {
            Coins, Gem
        }

        /// <summary>
        /// Gates OpenFreeLootBox. The countdown clears it while running and sets it again when the
        /// timer reaches zero.
        /// </summary>
        private bool canOpen = true;

        /// <summary>
        /// Seconds left in the 600-second cooldown, recomputed from the stored open time on every
        /// reload.
        /// </summary>
        private float _timeCounterReset = -1;

        public solrezo.model.TreaSureModel GetCurrentTreasureModel()
        {
            return treasureModel;
        }

        /// <summary>
        /// Holds the running countdown, so a reload can stop it before starting a new one.
        /// Otherwise two coroutines would each decrement the same counter.
        /// </summary>
        private IEnumerator _counterTimer;

        void OnEnable()
        {
            ReloadData();
        }

        public void ReloadData()
        {
            // Nothing is refreshed until a treasure model has been assigned, so an OnEnable that
            // runs before SetLootBoxData leaves the display unchanged.
            if (treasureModel != null)
            {
                if (lblName != null)
                {
                    lblName.text = treasureModel.name;
                }
                // The loot box sprite list is indexed by the numeric value of treasureType.
                imgLootBox.sprite = DataManager.GamePrefabsManager.GetInstance().GetlistImgLootBoxes()[(int)this.treasureModel.treasureType];

                PlayerDataModel _mPlayerData = DataManager.GameDataManager.GetInstance().playerData._playerdata;
                if (lootBoxType == LootBoxFreeType.Coins)
                {
                    if (_mPlayerData.coinLootBox > 0)
                    {
                        if (_mPlayerData.timeCoinLootBoxOpen == null || _mPlayerData.timeCoinLootBoxOpen.Length == 0)
                        {
                            canOpen = true;
                            lblTime.text = "Free";
                        }
                        else
                        {
                            // Remaining time equals 600 minus the seconds since the stored open
                            // time. For example, a box opened 420 seconds ago leaves 180 seconds.
                            // DateTime.Parse throws on a string it cannot read, and local time is
                            // used on both sides.
                            _timeCounterReset = 600 - (float)(System.DateTime.Now - System.DateTime.Parse(_mPlayerData.timeCoinLootBoxOpen)).TotalSeconds;
                            if (_timeCounterReset <= 0)
                            {
                                canOpen = true;
                                lblTime.text = "Free";
                            }
                            else
                            {
                                if (_counterTimer != null)
                                {
                                    StopCoroutine(_counterTimer);
                                }
                                lblTime.text = DataManager.GameDataManager.GetInstance().ForMatTimeCounter((int)_timeCounterReset);
                                _counterTimer = CounterTimerReset();
                                // This branch does not clear canOpen itself. The coroutine does
                                // that as its first step.
                                StartCoroutine(_counterTimer);

                            }
                        }
                    }
                    else
                    {
                        lblTime.text = "wait til next day";
                        canOpen = false;
                        // The slot deactivates itself when no opens remain. OnEnable reloads the
                        // data when it is activated again.
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (_mPlayerData.gemLootBox > 0)
                    {
                        if (_mPlayerData.timeGemLootBoxOpen == null || _mPlayerData.timeGemLootBoxOpen.Length == 0)
                        {
                            canOpen = true;
                            lblTime.text = "Free";
                        }
                        else
                        {
                            // Same cooldown rule as the coin branch, using the gem variant's
                            // stored open time.
                            _timeCounterReset = 600 - (float)(System.DateTime.Now - System.DateTime.Parse(_mPlayerData.timeGemLootBoxOpen)).TotalSeconds;
                            if (_timeCounterReset <= 0)
                            {
                                canOpen = true;
                                lblTime.text = "Free";
                            }
                            else
                            {
                                if (_counterTimer != null)
                                {
                                    StopCoroutine(_counterTimer);
                                }
                                lblTime.text = DataManager.GameDataManager.GetInstance().ForMatTimeCounter((int)_timeCounterReset);
                                _counterTimer = CounterTimerReset();
                                StartCoroutine(_counterTimer);
                                canOpen = false;
                            }
                        }
                    }
                    else
                    {
                        lblTime.text = "wait til next day";
                        canOpen = false;
                        gameObject.SetActive(false);
                    }
                }
            }
        }

        private model.TreaSureModel treasureModel;

        public void SetLootBoxData(model.TreaSureModel _lootBox)
        {
            this.treasureModel = _lootBox;
            ReloadData();
        }

        /// <summary>
        /// Counts down the cached remaining time in one-second steps rather than rereading the
        /// clock. Unity stops coroutines when the object is deactivated, and the next OnEnable
        /// recomputes the time from the timestamp.
        /// </summary>
        private IEnumerator CounterTimerReset()
        {
            canOpen = false;
            while (_timeCounterReset > 0)
            {
                yield return new WaitForSeconds(1f);
                _timeCounterReset--;
                lblTime.text = DataManager.GameDataManager.GetInstance().ForMatTimeCounter((int)_timeCounterReset);
                // When the counter reaches zero, the label switches to "Free" and opening is
                // re-enabled. The loop condition then ends the coroutine.
                if (_timeCounterReset <= 0)
                {
                    canOpen = true;
                    lblTime.text = "Free";
                }
            }
            yield return null;
        }

        public void OpenFreeLootBox()
        {
            if (canOpen && BaseController.GamePopupController.GetInstance() != null)
            {
                BaseController.GamePopupController.GetInstance().ShowPopupLootBoxFreeInfo(this.treasureModel, this);
            }
        }
    }
}
