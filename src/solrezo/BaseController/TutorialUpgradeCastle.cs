/*
 * Walks the player through upgrading the castle, selecting an ally and equipping it, and logs the
 * end of the tutorial. Three hand objects mark these steps in order. Start locks btnUpgrade and
 * btnSelectAllies. FinishUpgradeCastle unlocks btnUpgrade, FinishSelectAllies unlocks
 * btnSelectAllies while locking btnEquipAllys, and FinishEquipHero unlocks btnEquipAllys again.
 */
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class TutorialUpgradeCastle : MonoBehaviour
    {
        [SerializeField] private GameObject chatBox;
        [SerializeField] private RectTransform chatPos;
        [SerializeField] private GameObject handObj;
        [SerializeField] private GameObject leftAllies;
        [SerializeField] private GameObject handSelectAllies;
        [SerializeField] private GameObject handEquipHero;
        [SerializeField] private Text lblChat;

        [SerializeField] private Button btnUpgrade;
        [SerializeField] private Button btnSelectAllies;
        [SerializeField] private Button btnEquipAllys;

        void Start()
        {
            handObj.SetActive(false);
            handEquipHero.SetActive(false);
            handSelectAllies.SetActive(false);
            if (btnUpgrade != null)
            {
                btnUpgrade.interactable = false;
            }

            if (btnSelectAllies != null)
            {
                btnSelectAllies.interactable = false;
            }
            LeanTween.moveLocal(chatBox, chatPos.localPosition, 0.4f).setDelay(0.2f).setOnComplete(() =>
            {
                // A level-1 castle gets the pulsing upgrade hand. At any other level, for example
                // 2, the upgrade step is skipped and FinishUpgradeCastle runs as soon as the slide
                // ends.
                if (CastleManager.GetInstance().curCastleModel.level == 1)
                {
                    handObj.SetActive(true);
                    LeanTween.scale(handObj, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
                }
                else
                {
                    FinishUpgradeCastle();

                }
            });
        }

        public void FinishUpgradeCastle()
        {
            // The hand takes 0.4 s to glide to leftAllies before the select-allies hand replaces
            // it. The chat text below changes right away, before the tween finishes.
            LeanTween.move(handObj, leftAllies.transform.position, 0.4f).setOnComplete(() =>
            {
                handSelectAllies.SetActive(true);
                handObj.SetActive(false);
                LeanTween.scale(handSelectAllies, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
                if (btnUpgrade != null)
                {
                    btnUpgrade.interactable = true;
                }
            });

            if (lblChat != null)
            {
                lblChat.text = "Dear My Hero!!! \nLet's me help you equip new allies";
            }
        }

        public void FinishSelectAllies()
        {
            // btnEquipAllys has no null check and is locked during this step, so it must be
            // assigned.
            LeanTween.move(handSelectAllies, handEquipHero.transform.position, 0.4f).setOnComplete(() =>
           {
               handSelectAllies.SetActive(false);
               handEquipHero.SetActive(true);
               btnEquipAllys.interactable = false;
               LeanTween.scale(handEquipHero, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
               if (btnSelectAllies != null)
               {
                   btnSelectAllies.interactable = true;
               }
           });
        }

        public void FinishEquipHero()
        {
            // Raises the stage by one and saves it, clears ReadyTutorial, hides this overlay,
            // opens the fight popup, and logs "finish_tutorial" to Firebase Analytics before
            // PlayerPrefs are saved.
            GameDataManager.GetInstance().playerData._playerdata.Tutorial += 1;
            PlayerManager.GetInstance().SavePlayerData();
            PlayerPrefs.SetInt("ReadyTutorial", 0);
            handEquipHero.SetActive(false);
            this.gameObject.SetActive(false);
            GamePopupController.GetInstance().ShowPopupTutorialFight();
            Firebase.Analytics.FirebaseAnalytics.LogEvent("finish_tutorial");
            PlayerPrefs.Save();
            btnEquipAllys.interactable = true;
        }
    }
}
