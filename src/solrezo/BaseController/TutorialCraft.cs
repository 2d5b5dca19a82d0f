/*
 * Guides the player through crafting their first item. When enabled it moves itself to the top of
 * the UI order and opens the recipe list. Start slides in the chat box. A copy of the current
 * recipe is then placed over the list item, with a pulsing hand pointing at it. SelectRecipe moves
 * the hand to the craft button. CraftAction advances the tutorial counter and saves. It then opens
 * the equip-items tutorial four seconds later.
 */
using solrezo.BaseController;
using solrezo.DataManager;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
	public class TutorialCraft : MonoBehaviour
	{
		private void OnEnable()
		{
			base.gameObject.transform.SetAsLastSibling();
			if (this.btnListRecipe != null)
			{
				this.btnListRecipe.onClick.Invoke();
			}
		}

		private void Start()
		{
			this.handObj.SetActive(false);
			this.itemRecipe.gameObject.SetActive(false);
			this.btnCraftGuide.SetActive(false);
			LeanTween.moveLocal(this.chatBox, this.chatPos.localPosition, 0.4f).setDelay(0.2f).setOnComplete(delegate()
			{
				// With no current recipe in the list, the tutorial object is deactivated.
				if (this.itemRecipeInListItem.GetCurRecipe() == null)
				{
					base.gameObject.SetActive(false);
				}
				this.handObj.SetActive(true);
				this.itemRecipe.SetRecipeData(this.itemRecipeInListItem.GetCurRecipe());
				this.itemRecipe.gameObject.SetActive(true);
				this.itemRecipe.transform.position = this.itemRecipeInListItem.transform.position;
				this.handObj.transform.position = this.itemRecipeInListItem.transform.position;
				LeanTween.scale(this.handObj, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
			});
		}

		public void SelectRecipe()
		{
			this.btnCraftGuide.SetActive(true);
			this.btnCraftGuide.transform.position = this.btnCraft.transform.position;
			LeanTween.move(this.handObj, this.btnCraftGuide.transform.position, 0.5f);
		}

		/// <summary>
		/// Raises the saved Tutorial counter by one and sets ReadyTutorial before hiding this
		/// object.
		/// </summary>
		public void CraftAction()
		{
			GameDataManager.GetInstance().playerData._playerdata.Tutorial++;
			PlayerManager.GetInstance().SavePlayerData();
			PlayerPrefs.SetInt("ReadyTutorial", 1);
			PlayerPrefs.Save();
			base.gameObject.SetActive(false);
			base.Invoke("ShowTabHero", 4f);
			PlayerPrefs.Save();
		}

		private void ShowTabHero()
		{
			GamePopupController.GetInstance().ShowPopupTutorialEquipItems();
		}

		[SerializeField]
		private GameObject chatBox;

		[SerializeField]
		private RectTransform chatPos;

		[SerializeField]
		private GameObject handObj;

		[SerializeField]
		private ItemRecipeUI itemRecipe;

		[SerializeField]
		private ItemRecipeUI itemRecipeInListItem;

		[SerializeField]
		private GameObject btnCraftGuide;

		[SerializeField]
		private GameObject btnCraft;

		[SerializeField]
		private Button btnListRecipe;
	}
}
