/*
 * Scrolls the level map to the player's current stage and, on early stages of the first zone,
 * shows a pulsing hand hint. Start reads the saved zone and stage, picks a stage object and snaps
 * the scroll view to it. Each enable re-checks the tutorial state and may set a stored flag. Half
 * a second later it shows the hint for the current stage and locks both tab changes and scrolling.
 */
using System.Collections;
using solrezo.DataManager;
using solrezo.model;
using Solrezo.DK.UI;
using UnityEngine;
using UnityEngine.UI;

public class MapController : SingletonClass<MapController>
{
    private ListLevelSave _listLevelSave = new ListLevelSave();
    [SerializeField] protected ScrollRect scrollRect;
    [SerializeField] protected RectTransform contentPanel;
    [SerializeField] private GameObject[] listStageMap;
    [SerializeField] private GameObject[] listHandTutorial;
    [SerializeField] private GameTabbar gameTabbar;

    void Start()
    {
        var playerData = GameDataManager.GetInstance().playerData._playerdata;

        // zoneID counts from 1: zone 1 uses listStageMap[0]. A zone past the end of the list skips
        // snapping.
        if (playerData.zoneID <= listStageMap.Length)
        {
            var stage = listStageMap[playerData.zoneID - 1];

            GameObject curStage;
            // The child index is stageID, except that 10 uses index 9. So stageID 3 picks the
            // fourth child, and stageID 9 and 10 both pick the tenth.
            if (playerData.stageID == 10)
            {
                curStage = stage.transform.GetChild(playerData.stageID - 1).gameObject;
            }
            else
            {
                curStage = stage.transform.GetChild(playerData.stageID).gameObject;
            }

            SnapTo(curStage.GetComponent<RectTransform>());
        }
    }

    public void ReloadTutorial()
    {
        var playerData = GameDataManager.GetInstance().playerData._playerdata;

        // Tutorial step 3, or step 7 while ReadyTutorial is 0 or unset, turns the stored
        // map-tutorial flag on. Nothing in this class turns it off again.
        if (playerData.Tutorial == 3 || (playerData.Tutorial == 7 && PlayerPrefs.GetInt("ReadyTutorial") == 0))
        {
            PlayerPrefs.SetInt("ShowMapTutorial", 1);
        }

        if (PlayerPrefs.GetInt("ShowMapTutorial", 0) == 1)
        {
            StartCoroutine(ShowTutorial());
        }
        else
        {
            for (int i = 0; i < listHandTutorial.Length; i++)
            {
                listHandTutorial[i].SetActive(false);
            }
        }
    }

    public void HideAllTutorial()
    {
        for (int i = 0; i < listHandTutorial.Length; i++)
        {
            listHandTutorial[i].SetActive(false);
        }
    }

    void OnEnable()
    {
        ReloadTutorial();
    }

    IEnumerator ShowTutorial()
    {
        yield return new WaitForSeconds(.5f);
        var playerData = GameDataManager.GetInstance().playerData._playerdata;
        if (playerData.zoneID == 1 && playerData.stageID < 5)
        {
            for (int i = 0; i < listHandTutorial.Length; i++)
            {
                // Only the hint whose index equals stageID stays active; stageID 2 shows
                // listHandTutorial[2].
                listHandTutorial[i].SetActive(i == playerData.stageID);
                if (i == playerData.stageID)
                {
                    // The hint scales to 0.7 and back in a loop, starting after a one-second
                    // delay.
                    LeanTween.scale(listHandTutorial[i], new Vector3(0.7f, 0.7f, 0.7f), 0.3f)
                        .setDelay(1)
                        .setLoopPingPong();
                    // Locking the tab bar and the scroll view keeps the player on the hinted
                    // stage. Nothing in this class unlocks them.
                    gameTabbar.canChangeTab = false;
                    scrollRect.enabled = false;
                }
            }
        }
    }

    public void SnapTo(RectTransform target)
    {
        // Forcing a canvas update first means the layout positions read below are current, even
        // when this is called from Start.
        Canvas.ForceUpdateCanvases();

        // Both points are converted into the scroll view's local space. Their difference is how
        // far the content must move so the target sits at the scroll view's origin.
        Vector2 newPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position)
                              - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
        // Only the vertical offset is used, moved a further 600 units, and x is forced to 0.
        newPosition.y += 600;
        contentPanel.anchoredPosition = new Vector2(0, newPosition.y);
    }
}
