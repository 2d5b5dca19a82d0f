/*
 * Calls BlackMarketManager.GetInstance() on each enable, and at Start shows the treasure tutorial
 * when the ReadyTutorial preference is 1 and the player is at tutorial step 7.
 */
using solrezo;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Solrezo.DK.UI;
using solrezo.BaseController;
using solrezo.DataManager;

public class TabShopController : MonoBehaviour
{
    [SerializeField]
    private GameObject tutorialTreasure;

    private void OnEnable()
    {
        BlackMarketManager.GetInstance();
    }

    private void Start()
    {
        PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
        if (PlayerPrefs.GetInt("ReadyTutorial") == 1 && _playerdata.Tutorial == 7)
        {
            tutorialTreasure.SetActive(value: true);
        }
    }
}
