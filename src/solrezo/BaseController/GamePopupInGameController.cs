/*
 * Scene singleton for the in-game win, lose, pause and support-unlock popups. Each popup is
 * activated, opened through its PopupController and then driven by its own show method. Win and
 * lose first update game state and save in-game stats through GameStats. Pause freezes time
 * through GamePlayController and pauses sound, and ResetTimeScale undoes the time freeze. Win,
 * lose and unlock popups are instantiated on first use and moved to the last sibling so they draw
 * above the other children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace solrezo.BaseController
{
    public class GamePopupInGameController : MonoBehaviour
    {
        static GamePopupInGameController instance;

        #region Popup's Variables
        [SerializeField]
        GameObject blackFilter = null;
        GameObject popupWin = null;
        [SerializeField]
        GameObject popupWinPrefabs = null;
        GameObject popupLose = null;
        [SerializeField]
        GameObject popupLosePrefabs = null;
        [SerializeField]
        GameObject popupPause = null;
        GameObject popupUnlockSupport = null;
        [SerializeField]
        GameObject popupUnlockSupportPrefabs = null;
        #endregion
        Material blurMaterial;

        GameObject curPopup = null;

        public static GamePopupInGameController GetInstance()
        {
            return instance;
        }

        // Use this for initialization
        void Start()
        {
            instance = this;
            blurMaterial = blackFilter.GetComponent<UnityEngine.UI.Image>().material;
        }

        /// <summary>
        /// Here the backdrop is turned on only after the end-of-frame wait, so it appears at the
        /// end of the frame in which the popup opens.
        /// </summary>
        IEnumerator ShowBlurAnim()
        {
            yield return new WaitForEndOfFrame();
            blackFilter.SetActive(true);
        }

        IEnumerator HideBlurAnim()
        {
            yield return new WaitForEndOfFrame();
            blackFilter.SetActive(false);
        }

        /// <summary>
        /// Only a popup with a PopupController is closed. The backdrop is hidden in either case.
        /// </summary>
        public void ClosePopup()
        {
            if (curPopup != null && curPopup.GetComponent<PopupController>() != null)
            {
                curPopup.GetComponent<PopupController>().ClosePopup();
            }
            StartCoroutine(HideBlurAnim());
        }

        /// <summary>
        /// Shows the PopUp Win.
        /// </summary>
        public void ShowPopupWin()
        {
            // The game status switches to Win and the castle warning image is reset before the
            // popup opens.
            GamePlayController.GetInstance().gameStatus = GameStatus.Win;
            CastleIngameController.GetInstance().ResetWarningImage();
            // In-game stats are saved only outside the tutorial.
            if (!GamePlayController.GetInstance().isTutorial) {
                Solrezo.DK.Analytics.GameStats.Instance.SaveIngameStats();
            }
            else {
                popupWin = popupWinPrefabs;
            }
            if (popupWin == null)
            {
                popupWin = Instantiate(popupWinPrefabs, transform);
                popupWin.transform.localScale = new Vector3(1, 1, 1);
                popupWin.transform.localPosition = Vector3.zero;
            }
            // Moving the popup to the last sibling makes it draw over the other children of this
            // object.
            popupWin.transform.SetAsLastSibling();
            curPopup = popupWin;
            StartCoroutine(ShowBlurAnim());
            popupWin.SetActive(true);
            popupWin.GetComponent<PopupController>().ShowPopup();
            popupWin.GetComponent<PopupWinController>().ShowPopupWin();
        }

        /// <summary>
        /// Shows the PopUp Lose.
        /// </summary>
        public void ShowPopupLose()
        {
            // Unlike the win path, stats are saved on every loss, whether or not it is a tutorial.
            Solrezo.DK.Analytics.GameStats.Instance.SaveIngameStats();
            if (popupLose == null)
            {
                popupLose = Instantiate(popupLosePrefabs, transform);
                popupLose.transform.localScale = new Vector3(1, 1, 1);
                popupLose.transform.localPosition = Vector3.zero;
            }
            popupLose.transform.SetAsLastSibling();
            curPopup = popupLose;
            StartCoroutine(ShowBlurAnim());
            popupLose.SetActive(true);
            popupLose.GetComponent<PopupController>().ShowPopup();
            popupLose.GetComponent<PopupLoseController>().ShowPopupLose();
        }

        /// <summary>
        /// Shows the PopUp pause.
        /// </summary>
        public void ShowPopupPause()
        {
            // Without a serialized pause popup the call does nothing. Any exception thrown while
            // opening is caught and ignored, so time scale and sound may be left as they were.
            try {
                if (popupPause == null) {
                    return;
                }
                curPopup = popupPause;
                StartCoroutine(ShowBlurAnim());
                popupPause.SetActive(true);
                popupPause.GetComponent<PopupController>().ShowPopup();
                // Time scale 0 freezes the game. Sound is paused separately on the next line.
                GamePlayController.GetInstance().SetTimeScale(0);
                SoundManager.GetInstance().PauseSound();
            }
            catch { }
        }

        public void ResetTimeScale()
        {
            // Restores the normal time scale of 1 after a pause.
            GamePlayController.GetInstance().SetTimeScale(1);
        }

        /// <summary>
        /// Returns the popup so the caller can configure or close it. It is not recorded in
        /// curPopup and gets no backdrop, so ClosePopup does not close it.
        /// </summary>
        public GameObject ShowPopupUnlockHero()
        {
            if (popupUnlockSupport == null)
            {
                popupUnlockSupport = Instantiate(popupUnlockSupportPrefabs, transform);
                popupUnlockSupport.transform.localScale = new Vector3(1, 1, 1);
                popupUnlockSupport.transform.localPosition = Vector3.zero;
            }
            popupUnlockSupport.transform.SetAsLastSibling();
            popupUnlockSupport.SetActive(true);
            popupUnlockSupport.GetComponent<PopupController>().ShowPopup();
            return popupUnlockSupport;
        }
    }
}
