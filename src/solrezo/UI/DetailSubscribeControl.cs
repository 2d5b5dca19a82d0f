/*
 * Controls a daily gem gift for players whose vipLevel is above 1. OnEnable decides whether the
 * claim button is live from a pending PlayerPrefs flag, the last-play date and the date of the
 * last claim. If it is not live, OnEnable starts a once-per-second countdown to local midnight
 * that re-enables it. ClaimGem grants 100 diamonds, saves, closes the popup and records today as
 * claimed, and PlayerPrefs keep this state across sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using solrezo.BaseController;
using solrezo.DataManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.ui
{
    public class DetailSubscribeControl : MonoBehaviour
    {
        [SerializeField] private Button btnClaim;
        [SerializeField] private GameObject checkBoxClaim;
        [SerializeField] private TMP_Text lblTime;
        IEnumerator _counterResetTime;
        double totalTime;

        bool canClaim = false;
        [SerializeField] GameObject iconVip;

        void Start()
        {
            if (iconVip != null)
            {
                // Bobs the icon 30 units up and down over one second, looping.
                LeanTween.moveLocalY(iconVip, iconVip.transform.localPosition.y + 30, 1).setLoopPingPong();
            }
        }

        private void OnEnable()
        {
            PlayerDataModel playerData = GameDataManager.GetInstance().playerData._playerdata;
            // A pending flag, set earlier by this method or the countdown, makes the gift
            // claimable without checking dates again.
            if (playerData.vipLevel > 1 && PlayerPrefs.GetInt("VipUserDailyGift", 0) == 1)
            {
                canClaim = true;
                this.checkBoxClaim.SetActive(false);
                this.btnClaim.interactable = true;
            }
            else if (playerData.vipLevel > 1)
            {
                // lastTimePlay is accepted with or without a time part; the fallback ParseExact
                // throws if neither format fits.
                if (!DateTime.TryParseExact(playerData.lastTimePlay, "MM/dd/yyyy HH:mm:ss",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lastSubDay))
                {
                    lastSubDay = DateTime.ParseExact(playerData.lastTimePlay, "MM/dd/yyyy",
                        CultureInfo.InvariantCulture);
                }

                DateTime today = DateTime.Now;
                // Claimable only when the last play was on another day and no claim is recorded
                // for today. The flag is saved so reopening the popup stays claimable.
                if (today.Date != lastSubDay.Date && PlayerPrefs.GetString("VipUserDailyGiftDate", "") !=
                    today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture))
                {
                    canClaim = true;
                    this.checkBoxClaim.SetActive(false);
                    this.btnClaim.interactable = true;
                    PlayerPrefs.SetInt("VipUserDailyGift", 1);
                    PlayerPrefs.Save();
                }
                else
                {
                    this.checkBoxClaim.SetActive(true);
                    this.btnClaim.interactable = false;

                    DateTime timeTomorrow;
                    timeTomorrow = DateTime.Now.Date.AddDays(1);
                    // Seconds left until local midnight; for example, at 22:30:00 this is 5400.
                    totalTime = (timeTomorrow - today).TotalSeconds;

                    // Stops an earlier countdown so that enabling the popup again does not run two
                    // timers.
                    if (_counterResetTime != null)
                    {
                        StopCoroutine(_counterResetTime);
                    }

                    _counterResetTime = CounterTimeReset();
                    StartCoroutine(_counterResetTime);
                }
            }
            else
            {
                this.checkBoxClaim.SetActive(true);
                this.btnClaim.interactable = false;
                
            }

        }

        public void ClaimGem()
        {
            // Guard against a double claim; the flag is cleared before anything is granted.
            if (!canClaim)
                return;
            PlayerDataModel playerData = GameDataManager.GetInstance().playerData._playerdata;
            canClaim = false;
            this.checkBoxClaim.SetActive(true);
            this.btnClaim.interactable = false;
            playerData.IncreaseDiamond(100, Solrezo.DK.UI.CurrencyDestination.Others);
            PlayerManager.GetInstance().SavePlayerData();
            MainController.GetInstance().ShowPopupAddMoney(0, 100, 0, 0);
            HomeController.GetInstance().ShowNotifiVipUser(false);
            this.gameObject.GetComponent<PopupController>().ClosePopup();
            // Clears the pending flag and stores today's date, which OnEnable compares against.
            PlayerPrefs.SetInt("VipUserDailyGift", 0);
            PlayerPrefs.SetString("VipUserDailyGiftDate", DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Unity stops coroutines when the object is disabled, and OnEnable restarts this one with
        /// a freshly computed total. At zero it enables the claim and saves the pending flag.
        /// </summary>
        IEnumerator CounterTimeReset()
        {
            while (totalTime > 0)
            {
                lblTime.text = MPHelper.ForMatTimeCounter((int) totalTime);
                totalTime -= 1;
                yield return new WaitForSeconds(1);
                if (totalTime <= 0)
                {
                    canClaim = true;
                    checkBoxClaim.SetActive(false);
                    btnClaim.interactable = true;
                    PlayerPrefs.SetInt("VipUserDailyGift", 1);
                    PlayerPrefs.Save();
                }
            }

        }
    }
}
