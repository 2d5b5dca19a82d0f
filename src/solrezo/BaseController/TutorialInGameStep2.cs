/*
 * Pauses the auto-firing main hero and allies while a hand animation demonstrates a skill, then
 * resumes them. Start disables automation and slides the chat box in. When the slide completes, it
 * shows the hand and starts the ShowFinish coroutine. FinishAction (allowed only after
 * ShowFinish's one-second wait) and UsedSkill both close the popup, report a step number to
 * TutorialController and re-enable every shooter in alliesAuto and the main hero.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.gun;
using UnityEngine;

namespace solrezo.BaseController
{
    public class TutorialInGameStep2 : MonoBehaviour
    {
        [SerializeField] private GameObject chatBox;
        [SerializeField] private GameObject hand;
        [SerializeField] private RectTransform chatPos;
        [SerializeField] private AutoGunShot[] alliesAuto;
        [SerializeField] private MainHeroAuto mainHeroAuto;
        [SerializeField] private PopupController _popup;
        [SerializeField] private TutorialController tutorialController;

        [SerializeField] private RectTransform skillPos1;
        [SerializeField] private RectTransform skillPos2;

        [SerializeField] private SkillHeroInGameUI skill1;
        /// <summary>
        /// Set to true by ShowFinish one second after the chat slide ends; until then FinishAction
        /// ignores calls.
        /// </summary>
        private bool finish = false;

        public bool isUsedSkill = false;

        void Start()
        {
            hand.SetActive(false);
            // With no delay, the hand appears about 0.4 s after Start.
            LeanTween.moveLocalY(chatBox, chatPos.localPosition.y, 0.4f).setDelay(0f).setOnComplete(() =>
            {
                hand.SetActive(true);
                if (skillPos1 != null)
                {
                    hand.transform.localPosition = skillPos1.localPosition;
                }
                StartCoroutine(ShowFinish());
            });

            mainHeroAuto.enabled = false;
            for (int i = 0; i < alliesAuto.Length; i++)
            {
                alliesAuto[i].enabled = false;
            }
        }

        /// <summary>
        /// Records the hand's position at start, waits one second, then unlocks FinishAction. If
        /// skillPos1 is set, the loop runs every 1.2 s: 0.5 s out to skillPos2, then a 0.2 s pause
        /// and 0.3 s back, so each round trip ends 0.2 s before the next one starts. skillPos2 must
        /// be assigned whenever skillPos1 is. The loop ends only when the coroutine stops, which
        /// deactivating this GameObject causes.
        /// </summary>
        IEnumerator ShowFinish()
        {
            Vector2 handPos = hand.transform.localPosition;
            yield return new WaitForSeconds(1f);
            finish = true;

            if (skillPos1 != null)
            {
                while (true)
                {
                    LeanTween.moveLocal(hand, skillPos2.localPosition, 0.5f).setOnComplete(() =>
                    {
                        LeanTween.moveLocal(hand, handPos, 0.3f).setDelay(0.2f).setOnComplete(() =>
                         {
                        });
                    });
                    yield return new WaitForSeconds(1.2f);
                }
            }
        }

        public void FinishAction()
        {
            if (finish)
            {
                _popup.gameObject.SetActive(false);
                this.gameObject.SetActive(false);
                // Reports step 0 to the tutorial controller, the path where no skill was used.
                tutorialController.FinishStep(0);
                mainHeroAuto.enabled = true;
                for (int i = 0; i < alliesAuto.Length; i++)
                {
                    alliesAuto[i].enabled = true;
                }
            }
        }

        public void UsedSkill()
        {
            // Has no finish check, so it works even during the first second. It reports step 1 and
            // fires skill1 with argument 1.
            _popup.gameObject.SetActive(false);
            this.gameObject.SetActive(false);
            tutorialController.FinishStep(1);
            skill1.UsedSkill(1);
            mainHeroAuto.enabled = true;
            for (int i = 0; i < alliesAuto.Length; i++)
            {
                alliesAuto[i].enabled = true;
            }
        }

    }
}
