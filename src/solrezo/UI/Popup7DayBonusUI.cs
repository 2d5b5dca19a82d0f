/*
 * Drives the seven-day login gift popup. Start marks which day item is claimable, sets the button
 * text and starts a coroutine that scrolls to the current day. ClaimAction asks the current day
 * item to collect its gift, or closes the popup when the "Gift7DayLogin" flag is 0 or the day
 * index is past the list. ShowListItemBonus grants and displays the reward items, then opens the
 * claim panel.
 */
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.model;
using solrezo.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.ui
{
	public class Popup7DayBonusUI : MonoBehaviour
	{
		[SerializeField]
		private DailyBonusItemUI[] listDailyBonus;

		[SerializeField]
		private GameObject popupClaim;

		[SerializeField]
		private ItemBonusPackUI[] listITemBonusUI;

		[SerializeField]
		protected ScrollRect scrollRect;

		[SerializeField]
		protected RectTransform contentPanel;

		[SerializeField]
		private TMPro.TMP_Text lblClaim;

		private bool isCollect;

		private void Start()
		{
			PlayerDataModel dataModel = GameDataManager.GetInstance().playerData._playerdata;
			// Day items are set up only while gift7day is a valid index into the list.
			if (dataModel.gift7day < listDailyBonus.Length)
			{
				for(int i=0;i< listDailyBonus.Length;i++)
                {
					// At most one item is marked claimable: the one whose index equals gift7day,
					// and only when the "Gift7DayLogin" flag is 1 (a missing key reads as 0).
					listDailyBonus[i].SeBonusGift7Day(i == dataModel.gift7day && PlayerPrefs.GetInt("Gift7DayLogin")==1, i,this);

				}
			}
			StartCoroutine(ScrollToItem());

			if(PlayerPrefs.GetInt("Gift7DayLogin")==1)
            {
				lblClaim.text = "Claim";
			}
            else
            {
				lblClaim.text = "Close";
            }
		}

		private IEnumerator ScrollToItem()
        {
			// The waits give the layout time to settle before scrolling is turned on and the snap
			// is measured.
			yield return new WaitForSeconds(.25f);
			scrollRect.enabled = true;
			yield return new WaitForSeconds(.5f);
			PlayerDataModel dataModel = GameDataManager.GetInstance().playerData._playerdata;
			// The modulo keeps the index in range. With 7 items, a gift7day of 7 snaps to item 0.
			SnapTo(listDailyBonus[dataModel.gift7day % listDailyBonus.Length].GetComponent<RectTransform>());
		}

		public void ShowListItemBonus(List<BonusItems> listBonusItems)
        {
			for(int i=0; i<listBonusItems.Count;i++)
            {
				if(i< listITemBonusUI.Length)
                {
					// Each displayed item is also granted. Items beyond the number of UI slots are
					// neither shown nor granted.
					GameItemManager.GetInstance().ClaimBonusItem(listBonusItems[i],false);
					listITemBonusUI[i].SetItemBonus(listBonusItems[i], 0);
					listITemBonusUI[i].gameObject.SetActive(true);
				}
            }
			// Hides leftover slots from a longer earlier list.
			for (int i = listBonusItems.Count; i < listITemBonusUI.Length; i++)
			{
				listITemBonusUI[i].gameObject.SetActive(false);
			}
			popupClaim.SetActive(true);
		}

		public void ClaimAction()
        {
            if (PlayerPrefs.GetInt("Gift7DayLogin") == 0)
            {
				gameObject.GetComponent<PopupController>().ClosePopup();
				return;
            }
			if(isCollect)
            {
				return;
            }
			isCollect = true;
			PlayerDataModel dataModel = GameDataManager.GetInstance().playerData._playerdata;
			if (listDailyBonus.Length > dataModel.gift7day)
			{
				listDailyBonus[dataModel.gift7day].CollectGift7Day();
            }
            else
            {
				gameObject.GetComponent<PopupController>().ClosePopup();
			}
		}

		public void SnapTo(RectTransform target)
		{
			Canvas.ForceUpdateCanvases();

			// The offset that moves the target to the content's origin, measured in the scroll
			// view's local space.
			Vector2 v = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position)
				- (Vector2)scrollRect.transform.InverseTransformPoint(target.position);

			// Adds a fixed 550 units horizontally and resets the vertical position to 0.
			contentPanel.anchoredPosition = new Vector2(v.x + 550f, 0f);

		}
	}
}
