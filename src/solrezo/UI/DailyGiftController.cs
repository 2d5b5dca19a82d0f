/*
 * Drives the daily-login calendar screen. On Start it loads the reward list from the "DailyGift"
 * JSON file and fills each child slot of listItemUIObj through DailyBonusItemUI. It enables the
 * claim button only while the PlayerPrefs flag "DailyGiftLogin" is 1. ClaimAction passes the claim
 * to the slot for the player's current loginDay, and that slot calls back into ShowBonusItem,
 * which flies a copy of the reward toward boxPos and then closes the popup.
 */
using System;
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using FullSerializer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace solrezo.UI
{
    public class DailyGiftController : MonoBehaviour
    {
        [SerializeField] private GameObject listItemUIObj;
        [SerializeField] private GameObject bonusItemObj;
        [SerializeField] private GameObject boxPos;
        [SerializeField] private Button btnClaim;

        private ListDailyGiftModel listDailyGiftSave;

        void Start()
        {
            fsSerializer serializer = new fsSerializer();
            listDailyGiftSave = FileUtils.LoadJsonFile<ListDailyGiftModel>(serializer, "DailyGift");
            // If the file can't be loaded, a new empty model is used so the slots can still be
            // laid out.
            if (listDailyGiftSave == null)
            {
                listDailyGiftSave = new ListDailyGiftModel();
            }            
            LoadListItem();
            if (btnClaim != null)
            {
                btnClaim.interactable = PlayerPrefs.GetInt("DailyGiftLogin") == 1;
            }            
        }

        private void LoadListItem()
        {            
            // Child i shows day i + 1. Children beyond the number of saved rewards are hidden:
            // with 30 children and 7 rewards, days 1–7 show and the other 23 slots are hidden.
            for(int i = 0; i < listItemUIObj.transform.childCount; i++)
            {
                GameObject itemUIObj = listItemUIObj.transform.GetChild(i).gameObject;
                if(i < listDailyGiftSave.listDailyBonusModel.Count)
                {
                    itemUIObj.SetActive(true);
                    itemUIObj.GetComponent<DailyBonusItemUI>().SetDailyBonusItem(listDailyGiftSave.listDailyBonusModel[i].bonusItem,i + 1);
                }
                else
                {
                    itemUIObj.SetActive(false);
                }
            }
        }

        public void ShowBonusItem(BonusItems _item,GameObject itemObj)
        {
            // A single bonusItemObj is reused for each claim, so its scale is reset before it
            // starts from the clicked slot's position.
            bonusItemObj.gameObject.SetActive(true);
            bonusItemObj.transform.localScale = new Vector3(1f, 1f, 1f);
            bonusItemObj.transform.position = itemObj.transform.position;
            // Day 0 makes the copy read "Day 0", and any positive loginDay makes it show the
            // collected marker.
            bonusItemObj.GetComponent<DailyBonusItemUI>().SetDailyBonusItem(_item,0);
            // scale to 2
                LeanTween.scale(bonusItemObj, new Vector3(2f, 2f, 2f), 0.5f);
                // move to center to show
                LeanTween.move(bonusItemObj, new Vector3(0f, 0f, 0f), 0.5f).setOnComplete(()=>{

                    // shrink away
                    LeanTween.scale(bonusItemObj, new Vector3(0f, 0f, 0f), 0.4f).setDelay(1f);
                    // move to box item
                    LeanTween.move(bonusItemObj, boxPos.transform.position, 0.4f).setDelay(1f).setOnComplete(() =>
                    {
                        // The popup closes only after both tween stages finish, about 0.5 + 1 +
                        // 0.4 = 1.9 seconds after ShowBonusItem is called.
                        GamePopupController.GetInstance().ClosePopup();
                    });
                    
                });
        }

        public void ClaimAction()
        {
            // loginDay is 1-based while child indices are 0-based, so day 5 maps to child 4.
            // loginDay must lie between 1 and the number of child slots.
            PlayerDataModel _myplayer = GameDataManager.GetInstance().playerData._playerdata;
            int loginDaily = PlayerPrefs.GetInt("DailyGiftLogin");
                // reward item.  
                listItemUIObj.transform.GetChild(_myplayer.loginDay-1).gameObject.GetComponent<DailyBonusItemUI>().CollectDailyGift();
            // The button is disabled after every call, whether or not the slot actually granted a
            // reward.
            if (btnClaim != null) btnClaim.interactable = false;
           
        }
    }


}
