/*
 * Shows or hides the fight tab's quest button, offers and tutorial each time the object is
 * enabled. Visibility depends on the player's tutorial step from GameDataManager and on flags kept
 * in PlayerPrefs. Delayed actions run as coroutines: the tutorial quest and the rating popup
 * appear after 0.5 s, and buttonObj appears after 1 s if it is hidden. The lucky spin button hands
 * off to MainController.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.DataManager;
using UnityEngine;

namespace solrezo.BaseController
{
    public class FightTabController : MonoBehaviour
    {
        [SerializeField]
        private GameObject btnQuest = null, startPack = null, tutorialQuest = null, bonusPack = null, luckySpin = null, starBonus = null;

        [SerializeField]
        private GameObject buttonObj;

        private void OnEnable()
        {
            var playerData = GameDataManager.GetInstance().playerData._playerdata;
            // The quest button appears from tutorial step 3 onward. Step 3, with ReadyTutorial set
            // to 1, also queues the tutorial quest.
            btnQuest.SetActive(playerData.Tutorial > 2);
            if (playerData.Tutorial == 3 && PlayerPrefs.GetInt("ReadyTutorial") == 1)
            {
                StartCoroutine(ShowTutorial());
            }
            // Offers unlock at tutorial step 9. Below that, all four are forced off on every
            // enable, so none stays visible from an earlier state.
            if (playerData.Tutorial >= 9)
            {
                startPack.SetActive(PlayerPrefs.GetInt("BuyStarterPack", 0) == 0);
                bonusPack.SetActive(playerData.Tutorial >= 9);
                luckySpin.SetActive(true);
                starBonus.SetActive(true);
                // A starBonus value of 32 or more hides the star bonus button right after it was
                // turned on.
                if (playerData.starBonus >= 32)
                {
                    starBonus.SetActive(false);
                }

                // All five conditions must hold: isShowRating not set, player_happy equal to 1,
                // zone above 1, Show_later not set, and more than two login days.
                if (PlayerPrefs.GetInt("isShowRating", 0) == 0 && PlayerPrefs.GetInt("player_happy", 0) == 1 && playerData.zoneID > 1 && PlayerPrefs.GetInt("Show_later", 0) == 0 && playerData.loginDay > 2)
                {
                    StartCoroutine(ShowPopupRating());
                }
            }
            else
            {
                startPack.SetActive(false);
                bonusPack.SetActive(false);
                luckySpin.SetActive(false);
                starBonus.SetActive(false);
            }

            // Only a hidden buttonObj is scheduled. One already active is left as is.
            if (!buttonObj.activeSelf)
            {
                StartCoroutine(ShowButton());
            }
        }

        IEnumerator ShowButton()
        {
            yield return new WaitForSeconds(1f);
            buttonObj.SetActive(true);
        }

        IEnumerator ShowPopupRating()
        {
            yield return new WaitForSeconds(0.5f);
            MainController.GetInstance().ShowPopupRate();
        }

        IEnumerator ShowTutorial()
        {
            yield return new WaitForSeconds(0.5f);
            tutorialQuest.SetActive(true);
        }

        public void LuckySpinAction()
        {
            MainController.GetInstance().ShowPopupLuckySpin();
        }
    }
}
