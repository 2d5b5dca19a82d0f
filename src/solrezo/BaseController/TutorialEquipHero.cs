/*
 * Runs a home-screen tutorial overlay that points a pulsing hand at hero, upgrade and skill
 * controls, and moves the saved tutorial stage forward. Start slides the chat box in and then
 * shows the hand. UI buttons call the public methods, which move the hand, change the chat text,
 * and either open a home tab through HomeController or close this object. FinishUpgradeSkill,
 * EquipHero and (only under a condition) UpgradeHero reset the "ReadyTutorial" PlayerPrefs flag to
 * 0. EquipHero and that same branch of UpgradeHero also raise playerData.Tutorial by one and save
 * player data. Every field except _heroCellTabCastle comes from the inspector.
 */
using solrezo.Character;
using solrezo.DataManager;
using solrezo.model;
using Solrezo.DK;
using static Solrezo.DK.UI.GameTabbar;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class TutorialEquipHero : MonoBehaviour
    {
        [SerializeField] private GameObject chatBox;
        [SerializeField] private RectTransform chatPos;
        [SerializeField] private GameObject handObj;
        [SerializeField] private Transform tabHero;
        [SerializeField] private Transform mainHeroPlace;
        [SerializeField] private Transform heroSelect;
        [SerializeField] private GameObject btnUpgrade;
        [SerializeField] private GameObject skillObj;
        [SerializeField] private Text lblChat;
        [SerializeField] private GameObject handUpgradeSkill;
        [SerializeField] private Transform btnUpgradePos;
        [SerializeField] private Transform skillPos;

        /// <summary>
        /// Assigned only by ShowTutorialEquip, from the first child of tabHero, and null before
        /// that; SelectHero checks for this.
        /// </summary>
        private HeroCellTabCastleUI _heroCellTabCastle;

        void Start()
        {
            handObj.SetActive(false);
            if (handUpgradeSkill != null)
                handUpgradeSkill.SetActive(false);
            // The hand stays hidden until the 0.2 s delay and the 0.4 s slide are over, so it
            // appears about 0.6 s after Start and then pulses between its starting scale and 1.15
            // with no end.
            LeanTween.moveLocal(chatBox, chatPos.localPosition, 0.4f).setDelay(0.2f).setOnComplete(() =>
            {
                handObj.SetActive(true);
                LeanTween.scale(handObj, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
            });
            // heroSelect is hidden only when both tabHero and heroSelect are assigned;
            // ShowTutorialEquip shows it again.
            if (tabHero != null && heroSelect != null)
                heroSelect.gameObject.SetActive(false);
            if (btnUpgrade != null && btnUpgradePos != null)
            {
                // The button and the hand are both snapped onto btnUpgradePos, so the hand starts
                // out over the upgrade button.
                btnUpgrade.transform.position = btnUpgradePos.position;
                handObj.transform.position = btnUpgradePos.position;
            }

            if (skillObj != null && skillPos != null)
            {
                skillObj.transform.position = skillPos.position;
            }

            // Only stage 6 replaces the chat text; at any other stage the label keeps the text it
            // already has in the scene.
            if (GameDataManager.GetInstance().playerData._playerdata.Tutorial == 6 && lblChat != null)
            {
                lblChat.text = "Dear My Hero!!! \nWelcome to King Defender, let's me help you upgrade item. Click \"Heroes\" to continue";
            }
        }

        /// <summary>
        /// Puts the selection marker and the hand on the first child of tabHero, then loops the
        /// hand back and forth between that cell and mainHeroPlace. It needs tabHero to have at
        /// least one child. If that child has no HeroCellTabCastleUI, the cache stays null.
        /// </summary>
        void ShowTutorialEquip()
        {
            heroSelect.gameObject.SetActive(true);
            var tem = tabHero.GetChild(0).gameObject;
            _heroCellTabCastle = tem.GetComponent<HeroCellTabCastleUI>();
            heroSelect.transform.position = tem.transform.position;
            handObj.transform.position = tem.transform.position;
            LeanTween.move(handObj, mainHeroPlace.position, 0.5f).setDelay(0.2f).setLoopPingPong();
        }

        public void ShowTabCastle()
        {
            // Each ShowTab* method first hides this object's parent, which is the whole overlay,
            // and then asks HomeController to show its tab with true.
            this.gameObject.transform.parent.gameObject.SetActive(false);
            HomeController.GetInstance().ShowTab(Tabbar.Upgrade, true);
        }

        public void ShowTabHero()
        {
            this.gameObject.transform.parent.gameObject.SetActive(false);
            HomeController.GetInstance().ShowTab(Tabbar.Heroes, true);
        }

        public void ShowTabCraft()
        {
            this.gameObject.transform.parent.gameObject.SetActive(false);
            HomeController.GetInstance().ShowTab(Tabbar.Craft, true);
        }

        public void ShowTabFight()
        {
            this.gameObject.transform.parent.gameObject.SetActive(false);
            HomeController.GetInstance().ShowTab(Tabbar.Fight, true);
        }

        public void ShowTabShop()
        {
            this.gameObject.transform.parent.gameObject.SetActive(false);
            HomeController.GetInstance().ShowTab(Tabbar.Shop, true);
        }


        public void SelectHero()
        {
            // Does nothing until ShowTutorialEquip has cached a hero cell.
            if (_heroCellTabCastle != null)
            {
                _heroCellTabCastle.SelectHero();
            }
        }

        public void UpgradeHero()
        {
            // Hides the upgrade button, shows the skill object and glides the hand onto it.
            btnUpgrade.SetActive(false);
            skillObj.SetActive(true);
            LeanTween.move(handObj, skillObj.transform.position, 0.5f).setDelay(0.2f);

            if (lblChat != null)
            {
                lblChat.text = "Dear My Hero!!! \nUpgrade hero skill";
            }

            PlayerDataModel playerData = GameDataManager.GetInstance().playerData._playerdata;
            // The stage moves forward only at stage 2 with ReadyTutorial at 1. For example, stage
            // 2 with flag 1 becomes stage 3 with flag 0, so a second tap finds flag 0 and changes
            // nothing.
            if (playerData.Tutorial == 2 && PlayerPrefs.GetInt("ReadyTutorial") == 1)
            {
                playerData.Tutorial += 1;
                PlayerManager.GetInstance().SavePlayerData();
                PlayerPrefs.SetInt("ReadyTutorial", 0);
                PlayerPrefs.Save();
            }
        }

        public void SelectSkillInfo()
        {
            btnUpgrade.SetActive(false);
            handObj.SetActive(false);
            // handUpgradeSkill has no null check here, although Start allows it to be unassigned.
            handUpgradeSkill.SetActive(true);
            LeanTween.scale(handUpgradeSkill.gameObject, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
        }

        public void FinishUpgradeSkill()
        {
            // The first call deactivates this object, so the activeSelf check turns any later call
            // into a no-op. This path leaves Tutorial unchanged.
            if (this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(false);
                PlayerPrefs.SetInt("ReadyTutorial", 0);
                GamePopupController.GetInstance().ShowPopupTutorialFight();
                handUpgradeSkill.SetActive(false);
                PlayerPrefs.Save();
            }
        }

        public void EquipHero()
        {
            // Uses the same one-shot guard as FinishUpgradeSkill, but this path raises the stage
            // by one and saves player data before it clears the flag and opens the fight popup.
            if (this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(false);

                GameDataManager.GetInstance().playerData._playerdata.Tutorial += 1;
                PlayerManager.GetInstance().SavePlayerData();
                PlayerPrefs.SetInt("ReadyTutorial", 0);
                GamePopupController.GetInstance().ShowPopupTutorialFight();
                handObj.SetActive(false);
                PlayerPrefs.Save();
            }
        }
    }
}
