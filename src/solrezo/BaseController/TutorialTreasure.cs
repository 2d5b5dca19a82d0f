/*
 * Guides the player through opening a free loot box. Start hides the hand and the open-box copy.
 * After the chat box slides in, it shows a pulsing hand and places the copy over itemTreasure
 * using that box's data. showLootBoxInfo moves the emphasis to the open step and locks
 * btnOpenFree. OpenLootBox ends this overlay, raises the Tutorial stage by one and sets
 * ReadyTutorial to 1, which TutorialEquipHero.UpgradeHero requires.
 */
using solrezo.DataManager;
using solrezo.UI;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class TutorialTreasure : MonoBehaviour
    {
        [SerializeField] private GameObject chatBox;
        [SerializeField] private RectTransform chatPos;
        [SerializeField] private GameObject handObj;

        [SerializeField] private LootBoxFreeUI itemTreasure;
        [SerializeField] private LootBoxFreeUI itemTreasureOpen;
        [SerializeField] private GameObject handOpenLootBox;
        [SerializeField] private Button btnOpenFree;

        void Start()
        {
            handObj.SetActive(false);
            itemTreasureOpen.gameObject.SetActive(false);
            LeanTween.moveLocal(chatBox, chatPos.localPosition, 0.4f).setDelay(0.2f).setOnComplete(() =>
            {
                handObj.SetActive(true);
                LeanTween.scale(handObj, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();

                itemTreasureOpen.gameObject.SetActive(true);
                // The treasure model is read inside the callback, about 0.6 s after Start, not at
                // Start.
                itemTreasureOpen.SetLootBoxData(itemTreasure.GetCurrentTreasureModel());
                itemTreasureOpen.transform.position = itemTreasure.transform.position;
            });
        }

        public void showLootBoxInfo()
        {
            handObj.SetActive(false);
            handOpenLootBox.SetActive(true);
            LeanTween.scale(handOpenLootBox, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
            if (btnOpenFree != null)
            {
                // The button stays locked while the hand marks the open step and is unlocked only
                // in OpenLootBox.
                btnOpenFree.interactable = false;
            }
        }

        public void OpenLootBox()
        {
            handOpenLootBox.SetActive(false);
            this.gameObject.SetActive(false);
            // There is no stage check, so each call raises the stage by exactly one.
            GameDataManager.GetInstance().playerData._playerdata.Tutorial += 1;
            PlayerManager.GetInstance().SavePlayerData();

            PlayerPrefs.SetInt("ReadyTutorial", 1);
            PlayerPrefs.Save();
            if (btnOpenFree != null)
            {
                btnOpenFree.interactable = true;
            }
        }
    }
}
