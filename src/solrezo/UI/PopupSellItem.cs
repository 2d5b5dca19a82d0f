/*
 * Runs the sell dialog for one inventory stack. SetItemDetail stores the item and its per-unit gem
 * and coin prices, resets the quantity to 1, and fills the labels and rarity art indexed by
 * gameItemType. ChangeAmount moves the quantity up or down and reprices it. SellItem credits the
 * currency for the chosen quantity, removes the items, saves, refreshes the material list, and
 * closes the popups. Currency is gems whenever the coin price is zero or less, and coins
 * otherwise.
 */
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;
using Solrezo.DK.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace solrezo.UI
{
	public class PopupSellItem : MonoBehaviour
	{

		[SerializeField]
		private TextMeshProUGUI lblName;
		[SerializeField]
		private TextMeshProUGUI lvlLevel;

		[SerializeField]
		private TextMeshProUGUI lblHeroType;

		[SerializeField]
		private TextMeshProUGUI lblRare;

		[SerializeField]
		private TextMeshProUGUI lblAmount;

		[SerializeField]
		private TextMeshProUGUI lblMoney;

		[SerializeField]
		private TextMeshProUGUI lblMaxAmount;

		[SerializeField]
		private Image imgCenter;

		[SerializeField]
		private Image imgBoder;

		[SerializeField]
		private Image imgItems;


		[SerializeField]
		private Image imgCoinsGems;

		[SerializeField]
		private Sprite[] sprCoinsGem;

		private ItemModel curItem;

		[Header("Title")]
		[SerializeField]
		private TextMeshProUGUI titleAmount;
		[SerializeField]
		private TextMeshProUGUI titleMoney;


		/// <summary>
		/// The quantity to sell, kept in the range 1 to the item's stack count by ChangeAmount.
		/// </summary>
		private int numbItem;

		/// <summary>
		/// Per-unit prices. The coin price decides the currency: zero or less means the sale pays
		/// in gems.
		/// </summary>
		private int sellGems;



		private int sellCoins;

		public void SetItemDetail(ItemModel _items, int _sellGems, int _sellCoins)
		{
			curItem = _items;
			numbItem = 1;
			sellGems = _sellGems;
			sellCoins = _sellCoins;
			if (_items != null)
			{
				imgItems.sprite = GamePrefabsManager.GetInstance().GetItemSprite(_items);
			}
			if (imgCenter != null)
			{
				imgCenter.sprite = GamePrefabsManager.GetInstance().GetListImgRareBg()[(int)_items.gameItemType];
				imgCenter.color = Color.white;
			}
			if (imgBoder != null)
			{
				imgBoder.sprite = GamePrefabsManager.GetInstance().GetListImgRareBoder()[(int)_items.gameItemType];
				imgBoder.color = Color.white;
			}
			Color color;
			// The label colour comes from a table of HTML colour strings indexed by the same
			// gameItemType value as the rarity sprites.
			ColorUtility.TryParseHtmlString(GameConstant.colorItemBoder[(int)_items.gameItemType], out color);
			if (lblRare != null)
			{
				lblRare.text = _items.gameItemType.ToString();
				lblRare.color = color;
			}
			if (lblName != null)
			{
				lblName.text = curItem.name;
			}
			if (lvlLevel != null)
			{
				lvlLevel.text = "Lv " + MPHelper.FormatGameMoney(curItem.level);
			}
			// Materials show their item type in this label. Every other item shows its character
			// type.
			if (_items.itemType == ItemType.Material)
			{
				if (lblHeroType != null)
				{
					lblHeroType.text = curItem.itemType.ToString();
				}
			}
			else if (lblHeroType != null)
			{
				lblHeroType.text = curItem.characterType.ToString();
			}
			if (lblMaxAmount != null)
			{
				lblMaxAmount.text = "Max " + curItem.numb;
			}
			if (lblAmount != null)
			{
				lblAmount.text = numbItem.ToString();
			}
			// The total shown is the unit price times the quantity. For example, 5 gems with a
			// quantity of 1 shows 5.
			if (_sellCoins <= 0)//Sell for gem
			{
				titleMoney.text = "Gem";
				imgCoinsGems.sprite = sprCoinsGem[1];
				lblMoney.text = MPHelper.FormatGameMoney(sellGems * numbItem);
			}
			else
			{
				titleMoney.text = "Coins";
				imgCoinsGems.sprite = sprCoinsGem[0];
				lblMoney.text = MPHelper.FormatGameMoney(sellCoins * numbItem);
			}

		}

		/// <summary>
		/// Adds a signed step to the quantity, then clamps it. For example, a stack of 7 at
		/// quantity 6 stepped by +3 gives 9, clamped to 7. Because the upper check runs second, a
		/// stack of 0 ends at 0.
		/// </summary>
		public void ChangeAmount(int _amount)
		{
			numbItem += _amount;
			if (numbItem < 1)
			{
				numbItem = 1;
			}
			else if (numbItem > curItem.numb)
			{
				numbItem = curItem.numb;
			}

			if (lblAmount != null)
			{
				lblAmount.text = numbItem.ToString();
			}
			// Repeats the pricing from SetItemDetail, so the total follows each quantity change.
			if (sellCoins <= 0)//Sell for gem
			{
				titleMoney.text = "Gem";
				imgCoinsGems.sprite = sprCoinsGem[1];
				lblMoney.text = MPHelper.FormatGameMoney(sellGems * numbItem);
			}
			else
			{
				titleMoney.text = "Coins";
				imgCoinsGems.sprite = sprCoinsGem[0];
				lblMoney.text = MPHelper.FormatGameMoney(sellCoins * numbItem);
			}		
		}


		public void SellItem()
		{
			// If the item is no longer in the player's inventory, or its count is zero, the
			// dialogs close without paying anything. The material list is refreshed to match.
			if (GameDataManager.GetInstance().playerData.GetItemModelWithID(this.curItem.itemID) == null || this.curItem.numb == 0)
			{
				base.gameObject.GetComponent<PopupController>().ClosePopup();
				this.curItem.numb = 0;
				MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
				if (ListMaterialCraftUI.Instance != null)
				{
					ListMaterialCraftUI.Instance.ReLoadItem();
				}
				return;
			}
			PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
			if (sellCoins <= 0)//Sell for gem
			{
				// The payout equals the unit price times the quantity, credited before the items
				// are removed.
				_playerdata.IncreaseDiamond(sellGems * numbItem, CurrencyDestination.SellItem);
			}
			else
			{
				_playerdata.IncreaseMoney(sellCoins * numbItem, CurrencyDestination.SellItem);
			}
			GameItemManager.GetInstance().SellItem(curItem, this.numbItem);
			MainController.GetInstance().popupConfirm.GetComponent<PopupController>().ClosePopup();
			// The save runs after both the currency credit and the item removal, so both are
			// stored together.
			PlayerManager.GetInstance().SavePlayerData();
			if (PlayerController.Instance != null)
			{
				PlayerController.Instance.UpdatePlayerData();
			}
			if (ListMaterialCraftUI.Instance != null)
			{
				ListMaterialCraftUI.Instance.ReLoadItem();
			}
			SoundManager.GetInstance().PlaySound(SoundManager.Sell, 1f);
			// Both the confirm popup and this dialog close after a successful sale.
			GamePopupController.GetInstance().ClosePopup();
			base.gameObject.GetComponent<PopupController>().ClosePopup();
		}

		public void MaxItemSellAction()
		{
			// Adds the full stack count to the current quantity and relies on the clamp in
			// ChangeAmount. For example, quantity 2 with a stack of 7 becomes 9, clamped to 7.
			ChangeAmount((int)curItem.numb);
		}


	}
}
