/*
 * Shows at most one tutorial popup out of a fixed array of GameObjects, because every method hides
 * all entries before it activates one. ShowPopupTutorial picks the entry from the saved Tutorial
 * stage. The other three methods always pick a fixed index.
 */
using solrezo.DataManager;
using solrezo.model;
using UnityEngine;

namespace solrezo.BaseController
{
    public class TutorialHomeUI : MonoBehaviour
    {
        [SerializeField] private GameObject[] listTutorialObj;

        public void ShowPopupTutorial()
        {
            var playerData = GameDataManager.GetInstance().playerData._playerdata;


            for (int i = 0; i < listTutorialObj.Length; i++)
            {
                listTutorialObj[i].SetActive(false);
            }

            // Stage-to-index mapping: 1→0, 2→1, 4→2, 5 and 6→4, 7→5. Stage 3, stage 8 or any other
            // value leaves every popup hidden. Stage 7 needs at least six entries.
            switch (playerData.Tutorial)
            {
                case 1:
                case 2:
                    listTutorialObj[playerData.Tutorial - 1].SetActive(true);
                    break;
                case 4:
                    listTutorialObj[2].SetActive(true);
                    break;
                case 5:
                    listTutorialObj[4].SetActive(true);
                    break;
                case 6:
                    listTutorialObj[4].SetActive(true);
                    break;
                case 7:
                    listTutorialObj[5].SetActive(true);
                    break;

            }
        }

        public void ShowPopupFight()
        {
            for (int i = 0; i < listTutorialObj.Length; i++)
            {
                listTutorialObj[i].SetActive(false);
            }

            // Index 3 can only be shown from here. The ShowMapTutorial flag is set to 1 without a
            // call to PlayerPrefs.Save.
            listTutorialObj[3].SetActive(true);
            PlayerPrefs.SetInt("ShowMapTutorial", 1);

        }

        public void ShowPopupEquipAllies()
        {
            for (int i = 0; i < listTutorialObj.Length; i++)
            {
                listTutorialObj[i].SetActive(false);
            }

            listTutorialObj[0].SetActive(true);
        }

        public void ShowPopupEquipItems()
        {
            for (int i = 0; i < listTutorialObj.Length; i++)
            {
                listTutorialObj[i].SetActive(false);
            }

            listTutorialObj[4].SetActive(true);
        }
    }
}
