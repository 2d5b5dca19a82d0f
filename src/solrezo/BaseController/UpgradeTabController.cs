/*
 * Opens the matching tutorial overlay whenever the upgrade tab becomes active. OnEnable reads the
 * saved stage: stage 1 shows the TutorialEquipHero object, stage 8 shows the castle-upgrade
 * tutorial, and any other stage shows neither.
 */
using solrezo.model;
using solrezo.DataManager;
using UnityEngine;

namespace solrezo.BaseController
{
    public class UpgradeTabController : BaseGameController
    {
        [SerializeField] private TutorialEquipHero tutorialEquipHero;
        [SerializeField] private GameObject tutorialUpgradeCastle;
        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Runs on every activation, so reopening the tab while still at stage 1 or 8 shows the
        /// overlay again.
        /// </summary>
        void OnEnable()
        {
            PlayerDataModel playerData = GameDataManager.GetInstance().playerData._playerdata;
            if (playerData.Tutorial == 1)
            {
                ShowTutorialEquipHero();
            }
            else if (playerData.Tutorial == 8)
            {
                tutorialUpgradeCastle.SetActive(true);
            }
        }
        public void ShowTutorialEquipHero()
        {
            tutorialEquipHero.gameObject.SetActive(true);
        }
    }
}
