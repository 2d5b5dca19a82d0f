/*
 * Fills a title/content alert, leaving any unassigned label alone. It also offers a quit action
 * that, on Android, sends the app's task to the background and then finishes the current activity
 * through JNI.
 */
using TMPro;
using UnityEngine;

namespace solrezo.BaseController
{
    public class AlertController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI lblTitle;
        
        [SerializeField]
        private TextMeshProUGUI lblContent;

        public void ShowAlert(string title, string content)
        {
            if (lblTitle != null)
                lblTitle.text = title;
            if (lblContent != null)
                lblContent.text = content;
        }

        public void QuitGameAction()
        {
            // The using blocks release both Java references once the calls return.
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call<bool>("moveTaskToBack", true);
                activity.Call("finish");
            }
        }
    }
}
