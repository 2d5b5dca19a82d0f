/*
 * Runs the equip and upgrade steps of the tutorial over the item screen: it slides in a chat box,
 * then points hand markers at the first weapon or at the upgrade target depending on the player's
 * saved tutorial step. SelectITem moves the pointer to the equip control, and FinishEquipItem or
 * FinishUpgradeItems advance the step, save it, reset the ReadyTutorial preference, log an
 * analytics event and open the fight tutorial popup.
 */
using Firebase.Analytics;
using solrezo.BaseController;
using UnityEngine;
using UnityEngine.UI;

public class TutorialEquipItems : MonoBehaviour
{
    [SerializeField] private GameObject chatBox;
    [SerializeField] private RectTransform chatPos;
    [SerializeField] private GameObject handObj;
    [SerializeField] private ItemUI itemUI;
    [SerializeField] private ListItemUIController listItemWeapon;
    [SerializeField] private GameObject equipHand;
    [SerializeField] private GameObject upgradeHand;
    [SerializeField] private GameObject itemWeapon;
    [SerializeField] private GameObject handObj2;
    [SerializeField] private Button btnEquip;
    [SerializeField] private Button btnListItem;
    [SerializeField] private Toggle btnAllItems;

    void Start()
    {
        handObj.SetActive(false);
        itemUI.gameObject.SetActive(false);
        // The last sibling is drawn on top of its siblings in the UI.
        gameObject.transform.SetAsLastSibling();
        handObj2.SetActive(false);
        var _myplayer = solrezo.DataManager.GameDataManager.GetInstance().playerData._playerdata;

        // The callback runs after the 0.2 s delay plus the 0.4 s move; the list button click and
        // the All toggle below run in Start, before it.
        LeanTween.moveLocal(chatBox, chatPos.localPosition, 0.4f).setDelay(0.2f).setOnComplete(() =>
        {
            // At EQUIPITEM_DONE with no weapons listed the step cannot be shown, so it is skipped:
            // the step advances, is saved and the overlay closes.
            if (_myplayer.Tutorial == (int) TutorialSeq.TutorialCondition.EQUIPITEM_DONE && listItemWeapon.listItemUI.transform.childCount == 0)
            {
                PlayerPrefs.SetInt("ReadyTutorial", (int) TutorialSeq.TutorialCondition.Start);
                _myplayer.Tutorial++;
                solrezo.DataManager.PlayerManager.GetInstance().SavePlayerData();
                gameObject.SetActive(false);
                upgradeHand.SetActive(false);
                PlayerPrefs.Save();
            }
            else
            {
                handObj.SetActive(true);
                // Pulses between normal size and 1.15 every 0.3 s until stopped.
                LeanTween.scale(handObj, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
                // At SUCCESS_EQUIPITEM the second hand goes to the weapon slot and the upgrade
                // hand appears; otherwise a copy of the first listed weapon is laid over its list
                // entry.
                if (_myplayer.Tutorial == (int) TutorialSeq.TutorialCondition.SUCCESS_EQUIPITEM)
                {
                    itemUI.gameObject.SetActive(false);
                    handObj2.transform.position = itemWeapon.transform.position;
                    upgradeHand.SetActive(true);
                    handObj2.SetActive(true);
                }
                else
                {
                    if (listItemWeapon != null && listItemWeapon.GetListItem().Count > 0)
                    {
                        itemUI.gameObject.SetActive(true);
                        itemUI.GetComponent<ItemUI>().SetItemData(listItemWeapon.GetListItem()[0]);
                        itemUI.transform.position = listItemWeapon.listItemUI.transform.GetChild(0).position;
                    }
                }
            }
        });
        
        if (btnListItem != null)
        {
            btnListItem.onClick.Invoke();
        }

        if (btnAllItems != null)
        {
            btnAllItems.isOn = true;
        }
    }

    public void SelectITem()
    {
        // Does nothing while the overlay is hidden, so item selection outside the tutorial is not
        // affected.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        
        var playerdata = solrezo.DataManager.GameDataManager.GetInstance().playerData._playerdata;
        handObj.SetActive(false);
        // The equip hand shows unless the step is SUCCESS_EQUIPITEM, and btnEquip stays disabled
        // while it shows; FinishEquipItem re-enables it.
        equipHand.SetActive(playerdata.Tutorial != (int)TutorialSeq.TutorialCondition.SUCCESS_EQUIPITEM);
        btnEquip.interactable = !equipHand.activeSelf;
        
        handObj2.SetActive(false);
        
        
        LeanTween.scale(equipHand, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
    }

    public void FinishEquipItem()
    {
        solrezo.DataManager.GameDataManager.GetInstance().playerData._playerdata.Tutorial++;
        solrezo.DataManager.PlayerManager.GetInstance().SavePlayerData();
        PlayerPrefs.SetInt("ReadyTutorial", (int)TutorialSeq.TutorialCondition.Start);
        // Deactivating the object does not stop this method; the remaining lines still run.
        gameObject.SetActive(false);
        equipHand.SetActive(false);
        upgradeHand.SetActive(false);
        GamePopupController.GetInstance().ShowPopupTutorialFight();
        FirebaseAnalytics.LogEvent("Tutorial_EquipITem");
        PlayerPrefs.Save();
        btnEquip.interactable = true;
    }

    public void FinishUpgradeItems()
    {
        solrezo.DataManager.GameDataManager.GetInstance().playerData._playerdata.Tutorial++;
        solrezo.DataManager.PlayerManager.GetInstance().SavePlayerData();
        PlayerPrefs.SetInt("ReadyTutorial", (int)TutorialSeq.TutorialCondition.Start);
        gameObject.SetActive(false);
        upgradeHand.SetActive(false);
        GamePopupController.GetInstance().ShowPopupTutorialFight();
        FirebaseAnalytics.LogEvent("Tutorial_Upgrade_Item");
        PlayerPrefs.Save();
    }
}
