/*
 * Guides the player to the quest menu on the map: Start slides in a chat box, then pulses a hand
 * and calls the map's HideAllTutorial, ShowMenu moves the hand to a second position and reveals
 * the quest button, and FinishShowQuest records the step as done.
 */
using Solrezo.Base;
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;

public class TutorialUnlockQuest : MonoBehaviour
{
    [SerializeField] private GameObject chatBox;
    [SerializeField] private RectTransform chatPos;
    [SerializeField] private GameObject handObj;
    [SerializeField] private GameObject btnQuest;
    [SerializeField] private GameObject handObj2;
    [SerializeField] private Text lblChat;
    [SerializeField] private MapController mapController;
    
    // Start is called before the first frame update
    void Start()
    {
        handObj.SetActive(false);
        handObj2.SetActive(false);
        btnQuest.SetActive(false);

        LeanTween.moveLocal(chatBox, chatPos.localPosition, 0.4f)
            .setDelay(0.4f)
            .setOnComplete(() =>
            {
                handObj.SetActive(true);
                LeanTween.scale(handObj, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
                mapController.HideAllTutorial();
            });
    }

    public void ShowMenu()
    {
        LeanTween.moveLocal(handObj, handObj2.transform.localPosition, 0.4f)
            .setDelay(0.4f)
            .setOnComplete(() =>
            {
                btnQuest.SetActive(true);
                // Disables the first Text found on the quest button or its children.
                btnQuest.GetComponentInChildren<Text>().enabled = false;
                handObj2.SetActive(true);
                handObj.SetActive(false);
                
                LeanTween.scale(handObj2, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
            });
    }

    public void FinishShowQuest()
    {
        gameObject.SetActive(false);
        // The step is set to DONE_STEP_4 outright rather than incremented; after saving, both the
        // shared MapController and the serialized one reload their tutorial.
        GameDataManager.GetInstance().playerData._playerdata.Tutorial = (int)TutorialSeq.TutorialCondition.DONE_STEP_4;
        PlayerPrefs.SetInt("ReadyTutorial", (int)TutorialSeq.TutorialCondition.Start);
        PlayerPrefs.SetInt("ShowMapTutorial", 1);
        PlayerManager.GetInstance().SavePlayerData();
        if (MapController.Instance != null)
        {
            MapController.Instance.ReloadTutorial();
        }
        PlayerPrefs.Save();
        mapController.ReloadTutorial();
    }
}
