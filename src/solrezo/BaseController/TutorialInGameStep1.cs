/*
 * Runs a three-message intro before battle starts. Start shows message 0 and slides the chat box
 * in after one second. NextAction moves through the messages, showing the enemy line and then the
 * hand. FinishAction starts gameplay only once the last message has been reached.
 */
using solrezo.DataManager;
using solrezo.gun;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class TutorialInGameStep1 : MonoBehaviour
    {
        [SerializeField] private GameObject chatBox;
        [SerializeField] private GameObject enemyLine;
        [SerializeField] private GameObject hand;

        [SerializeField] private Text lblChatText;
        [SerializeField] private Button btnNext;
        [SerializeField] private RectTransform chatPos;

        [SerializeField] private GameObject gameController;
        [SerializeField] private CastleIngameController _castle;
        [SerializeField] private PopupController _popup;
        [SerializeField] private GameObject enemyWaveManager;

        /// <summary>
        /// Current message index. It starts at the default 0 and only NextAction raises it.
        /// </summary>
        private int step;

        private string[] listChattext = new string[]
        {
            "Dear My Hero!!! \nWelcome to King Defender, let's take a tour. \nTouch screen to continue ",
            "Dear My Hero!!! \n This Enemy Line, destroy them before they attack castle",
            "Dear My Hero!!! \nTouch screen to start play"
        };

        void Start()
        {
            enemyLine.SetActive(false);
            lblChatText.text = listChattext[step];
            LeanTween.moveLocalY(chatBox, chatPos.localPosition.y, 0.4f).setDelay(1f);
        }

        public void NextAction()
        {
            step += 1;
            // The modulo keeps the index in range, so step 3 would show message 0 instead of
            // throwing. Step 1 reveals the enemy line. Step 2 shows the hand and hides the next
            // button, which stops further button-driven advances.
            lblChatText.text = listChattext[step % listChattext.Length];
            if (step == 1)
            {
                enemyLine.SetActive(true);
                return;
            }

            if (step == 2)
            {
                hand.SetActive(true);
                btnNext.gameObject.SetActive(false);
            }
        }

        public void FinishAction()
        {
            // Calls before step 2 are ignored, so an early touch cannot start the game. Gameplay
            // objects are turned on and the popup and this overlay are hidden before the enemy
            // wave manager is activated.
            if (step == 2)
            {
                gameController.SetActive(true);
                _castle.enabled = true;
                _popup.gameObject.SetActive(false);
                this.gameObject.SetActive(false);
                enemyWaveManager.SetActive(true);

            }

        }
    }
}
