/*
 * Drives an ads-loading alert. Once ShowPopupAlertAds switches it on, Update cycles the label
 * through one, two and three trailing dots. ShowErrorLoadingAds stops the cycle, shows a failure
 * message and, one second later, closes the popup through a PopupController on the same object.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace solrezo.BaseController
{
    public class AlertAdsController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI lblContent;

        /// <summary>
        /// Grows by 0.1 per frame, not per second, so the dot text changes about every ten frames
        /// whatever the frame rate.
        /// </summary>
        private float timeCounter;
        private int temdCounter;
        private bool showLoadingText = false;
        
        // Update is called once per frame
        void Update()
        {
            if (!showLoadingText)
                return;
            
            timeCounter += 0.1f;
            if (timeCounter > 1.0)
            {
                timeCounter = 0;
                
                // The counter modulo 3 picks the dot count: 1 gives one dot, 2 gives two and 0
                // gives three, so the text cycles 1, 2, 3, 1...
                temdCounter++;
                if (temdCounter % 3 == 0)
                {
                    lblContent.text = "Video Ads is loading...";
                    return;
                }
                
                if (temdCounter % 3 == 1)
                {
                    lblContent.text = "Video Ads is loading.";
                    return;
                }
                
                if (temdCounter % 3 == 2)
                {
                    lblContent.text = "Video Ads is loading..";
                    return;
                }
            }
        }

        public void ShowPopupAlertAds()
        {
            showLoadingText = true;
        }

        public void ShowErrorLoadingAds()
        {
            showLoadingText = false;
            lblContent.text = "Can not load the ads";

            // Unity will not start a coroutine on an inactive object, so the auto-close only runs
            // while the alert is in the active hierarchy.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(HideAlert());
            }
        }
        
        IEnumerator HideAlert()
        {
            yield return new WaitForSeconds(1f);
            gameObject.GetComponent<PopupController>().ClosePopup();
        }
    }
}
