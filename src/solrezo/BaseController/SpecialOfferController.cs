/*
 * Shows a rotating set of special offers whose contents are kept between sessions. OnEnable reads
 * the offer catalog and the saved state from SpecialOfferManager. It works out how much of the
 * reset period is left from the saved creation time. If the period has run out, or there is no
 * saved time, it draws a new random set. Otherwise it rebuilds the saved set from its "#"-joined
 * ID string. A one-second coroutine counts down, shows the time left, and draws a new set each
 * time the count reaches zero. listItemsRemain holds the catalog offers not currently on show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using solrezo.DataManager;
using solrezo.model;
using solrezo.UI;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
	public class SpecialOfferController : MonoBehaviour
	{
		/// <summary>
		/// UI slots for offers; element 0 is the template cloned when more slots are needed, so the
		/// list must hold at least one slot.
		/// </summary>
		[SerializeField]
		private List<SpecialOfferItemUI> listSpecialOfflerUI = new List<SpecialOfferItemUI>();

		[SerializeField]
		private Text lblResetTime;

		/// <summary>
		/// Seconds left until the offer set is redrawn; the value set in the Inspector is
		/// overwritten in OnEnable.
		/// </summary>
		[SerializeField]
		private float _timeCounterReset = -1f;

		private ListSpecialOfferModel _listSpecialOfferModel;

		private SpecialOfferDBModel _specialOfferDBModel;

		/// <summary>
		/// Stops a later OnEnable from rebuilding the saved set again while the same period is
		/// still running.
		/// </summary>
		private bool isLoadListItem;

		/// <summary>
		/// Filled with the whole catalog, then each offer put on show is removed from it.
		/// </summary>
		private List<SpecialOfferModel> listItemsRemain = new List<SpecialOfferModel>();

		private IEnumerator _counterTimer;

		private void OnEnable()
		{
			this._listSpecialOfferModel = SpecialOfferManager.GetInstance().listSpecialOfferModel;
			this._specialOfferDBModel = SpecialOfferManager.GetInstance().specialOfferDBModel;
			if (this._specialOfferDBModel.timeCreate == null || this._specialOfferDBModel.timeCreate.Length == 0)
			{
				this._specialOfferDBModel.timeCreate = DateTime.Now.ToString();
				this._timeCounterReset = this._listSpecialOfferModel.timeReset;
				this.loadListNewSepcialOfferItem();
				SpecialOfferManager.GetInstance().SaveSpecialDBModel(this._specialOfferDBModel);
			}
			else
			{
				// Time left is the reset period minus the seconds since creation, e.g. timeReset
				// 3600 with creation 600 s ago gives 3000.
				this._timeCounterReset = (float)this._listSpecialOfferModel.timeReset - (float)(DateTime.Now - DateTime.Parse(this._specialOfferDBModel.timeCreate)).TotalSeconds;
				if (this._timeCounterReset <= 0f)
				{
					this._timeCounterReset = (float)this._listSpecialOfferModel.timeReset;
					this._specialOfferDBModel.timeCreate = DateTime.Now.ToString();
					SpecialOfferManager.GetInstance().SaveSpecialDBModel(this._specialOfferDBModel);
					this.loadListNewSepcialOfferItem();
				}
				else if (!this.isLoadListItem)
				{
					this.isLoadListItem = true;
					this.loadListSaveSepcialOfferItem();
				}
			}
			// Stops any countdown from an earlier enable so that only one coroutine ticks at a
			// time.
			if (this._counterTimer != null)
			{
				base.StopCoroutine(this._counterTimer);
			}
			this._counterTimer = this.CounterTimerReset();
			base.StartCoroutine(this._counterTimer);
		}

		/// <summary>
		/// Ticks once a second and updates the label; on reaching zero it resets the period, draws
		/// and saves a new set, then replaces itself with a fresh countdown.
		/// </summary>
		private IEnumerator CounterTimerReset()
		{
			yield return new WaitForSeconds(1f);
			while (this._timeCounterReset > 0f)
			{
				yield return new WaitForSeconds(1f);
				this._timeCounterReset -= 1f;
				this.lblResetTime.text = "End in " + MPHelper.ForMatTimeCounter((int)this._timeCounterReset) + "s";
				if (this._timeCounterReset <= 0f)
				{
					this._timeCounterReset = (float)this._listSpecialOfferModel.timeReset;
					this._specialOfferDBModel.timeCreate = DateTime.Now.ToString();
					this.loadListNewSepcialOfferItem();
					SpecialOfferManager.GetInstance().SaveSpecialDBModel(this._specialOfferDBModel);
					if (this._counterTimer != null)
					{
						base.StopCoroutine(this._counterTimer);
					}
					this._counterTimer = this.CounterTimerReset();
					base.StartCoroutine(this._counterTimer);
				}
			}
			yield return null;
		}

		/// <summary>
		/// Picks min(numbItem, catalog size) distinct random offers, e.g. ids 4, 7 and 2 give
		/// listItem "4#7#2". Each pick is removed from listItemsRemain so it cannot repeat.
		/// </summary>
		private void loadListNewSepcialOfferItem()
		{
			int num = this._listSpecialOfferModel.numbItem;
			this.listItemsRemain.Clear();
			this.listItemsRemain.AddRange(this._listSpecialOfferModel.listSpecialModel);
			this._specialOfferDBModel.listItem = "";
			if (num > this._listSpecialOfferModel.listSpecialModel.Count)
			{
				num = this._listSpecialOfferModel.listSpecialModel.Count;
			}
			for (int i = 0; i < num; i++)
			{
				SpecialOfferModel specialOfferModel = this.listItemsRemain[UnityEngine.Random.Range(0, this.listItemsRemain.Count)];
				if (this._specialOfferDBModel.listItem.Length == 0)
				{
					this._specialOfferDBModel.listItem = specialOfferModel.id.ToString();
				}
				else
				{
					SpecialOfferDBModel specialOfferDBModel = this._specialOfferDBModel;
					specialOfferDBModel.listItem = specialOfferDBModel.listItem + "#" + specialOfferModel.id.ToString();
				}
				this.listItemsRemain.Remove(specialOfferModel);
				if (i < this.listSpecialOfflerUI.Count)
				{
					this.listSpecialOfflerUI[i].gameObject.SetActive(true);
					this.listSpecialOfflerUI[i].SetSpecialOfferData(specialOfferModel);
				}
				else
				{
					// Extra slots are clones of the first slot, placed under the same parent with
					// unit scale.
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.listSpecialOfflerUI[0].gameObject);
					gameObject.transform.SetParent(this.listSpecialOfflerUI[0].transform.parent);
					gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
					this.listSpecialOfflerUI.Add(gameObject.GetComponent<SpecialOfferItemUI>());
					this.listSpecialOfflerUI[i].gameObject.SetActive(true);
					this.listSpecialOfflerUI[i].SetSpecialOfferData(specialOfferModel);
				}
			}
			// Slots beyond the number drawn are hidden.
			for (int j = num; j < this.listSpecialOfflerUI.Count; j++)
			{
				this.listSpecialOfflerUI[j].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Searches only listItemsRemain and returns null when no offer there has the ID.
		/// </summary>
		public SpecialOfferModel GetSpecialOfferItemWithID(int itemID)
		{
			for (int i = 0; i < this.listItemsRemain.Count; i++)
			{
				if (this.listItemsRemain[i].id == itemID)
				{
					return this.listItemsRemain[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the saved set by splitting listItem on '#'. Each piece must parse as an int. A
		/// piece whose ID was already removed earlier in the loop finds nothing and gets null.
		/// </summary>
		private void loadListSaveSepcialOfferItem()
		{
			int num = this._listSpecialOfferModel.numbItem;
			this.listItemsRemain.Clear();
			this.listItemsRemain.AddRange(this._listSpecialOfferModel.listSpecialModel);
			string[] array = this._specialOfferDBModel.listItem.Split(new char[]
			{
				'#'
			});
			for (int i = 0; i < array.Length; i++)
			{
				SpecialOfferModel specialOfferItemWithID = this.GetSpecialOfferItemWithID(int.Parse(array[i]));
				this.listItemsRemain.Remove(specialOfferItemWithID);
				if (i < this.listSpecialOfflerUI.Count)
				{
					this.listSpecialOfflerUI[i].gameObject.SetActive(true);
					this.listSpecialOfflerUI[i].SetSpecialOfferData(specialOfferItemWithID);
					this.listItemsRemain.Remove(specialOfferItemWithID);
				}
				else
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.listSpecialOfflerUI[0].gameObject);
					gameObject.transform.SetParent(this.listSpecialOfflerUI[0].transform.parent);
					gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
					this.listSpecialOfflerUI.Add(gameObject.GetComponent<SpecialOfferItemUI>());
					this.listSpecialOfflerUI[i].gameObject.SetActive(true);
					this.listSpecialOfflerUI[i].SetSpecialOfferData(specialOfferItemWithID);
				}
			}
			// Hides slots from numbItem onward, whatever number of IDs was restored.
			for (int j = num; j < this.listSpecialOfflerUI.Count; j++)
			{
				this.listSpecialOfflerUI[j].gameObject.SetActive(false);
			}
		}
	}
}
