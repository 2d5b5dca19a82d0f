/*
 * Shows the star-milestone loot box. The player's starBonus counter indexes the numbStar
 * thresholds, and when the total stars earned reach the current threshold, claiming is enabled. A
 * claim grants coins and gems computed from the counter, increments it, and saves the player data.
 * It then reloads this panel and the home screen's panel 2.5 seconds later. If itemBonusCoins is
 * assigned, the panel previews the prizes and claims directly. Otherwise ClaimBonus opens a popup
 * for every tier except the first. The panel hides itself once every tier is claimed or while the
 * tutorial step is below 9.
 */
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.Items;
using solrezo.model;
using solrezo.ui;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Solrezo.DK.UI;

namespace solrezo.UI
{
    public class BonusStarUI : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text lblNumbStar;

        [SerializeField]
        private Image imgLooBox;

        [SerializeField]
        private Sprite[] sprLootBox;

        [SerializeField]
        private GameObject btnHand;

        /// <summary>
        /// Star thresholds, indexed by the player's starBonus counter. There are 31 tiers, so
        /// counter values 0 to 30 are valid.
        /// </summary>
        int[] numbStar = new int[] { 5, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300 };

        /// <summary>
        /// Set by ReloadBonusUI when the star total reaches the current threshold. Cleared after a
        /// claim so that a second tap does nothing until the delayed reload runs.
        /// </summary>
        private bool canBonus = false;

        [SerializeField]
        private ItemBonusPackUI itemBonusCoins;

        [SerializeField]
        private ItemBonusPackUI itemBonusGem;

        [SerializeField]
        private ItemBonusPackUI itemBonus;

        [SerializeField]
        private Button btnClaim;
        private void Start()
        {
            ReloadBonusUI();
        }

        /// <summary>
        /// Load giao diện
        /// </summary>
        private void ReloadBonusUI()
        {
            PlayerDataModel _mPlayerData = GameDataManager.GetInstance().playerData._playerdata;
            // This early exit keeps every later numbStar[starBonus] lookup in range. Once the
            // counter reaches 31, the panel disappears instead of indexing past the end.
            if (_mPlayerData.starBonus >= this.numbStar.Length || _mPlayerData.Tutorial < 9)
            {
                this.gameObject.SetActive(false);
                return;
            }
            if (btnHand != null)
            {
                // The pointing hand pulses only before the first claim, using a looping ping-pong
                // scale to 1.15.
                if (_mPlayerData.starBonus == 0)
                {
                    btnHand.SetActive(true);
                    LeanTween.scale(btnHand, new Vector3(1.15f, 1.15f, 1.15f), 0.3f).setLoopPingPong();
                }
                else
                {
                    btnHand.SetActive(false);
                }
            }
            // After the first claim, every reload unlocks hero 2 again, so the reward persists
            // even if that unlock was not kept earlier.
            if (_mPlayerData.starBonus >= 1)
            {
                GameItemManager.GetInstance().UnlockMainHero(2);
            }
            int numbStar = GameStageManager.GetInstance().GetTotalStar();
            // Shows progress toward the current tier. For example, with 12 stars and starBonus 2,
            // the label reads "12/20".
            lblNumbStar.text = numbStar + "/" + this.numbStar[_mPlayerData.starBonus];
            int starBonus = _mPlayerData.starBonus;
            // There may be fewer sprites than tiers, so the index is clamped to the last sprite
            // for the higher tiers.
            if(_mPlayerData.starBonus >= this.sprLootBox.Length)
            {
                starBonus = this.sprLootBox.Length - 1;
            }
            if (imgLooBox != null)
            {
                imgLooBox.sprite = this.sprLootBox[starBonus];
                // The box is tinted white when claimable and gray when not. The canBonus flag
                // drives the actual claim.
                if (numbStar >= this.numbStar[_mPlayerData.starBonus])
                {
                    this.canBonus = true;
                    imgLooBox.color = Color.white;
                }
                else
                {
                    this.canBonus = false;
                    imgLooBox.color = Color.gray;
                }
            }
            else
            {
                if (numbStar >= this.numbStar[_mPlayerData.starBonus])
                {
                    this.canBonus = true;
                }
                else
                {
                    this.canBonus = false;
                }
            }
            // Only the layout with prize previews has btnClaim wired up, so the button is updated
            // only in this branch.
            if (itemBonusCoins != null)
            {
                LoadListPrize();
                btnClaim.interactable = this.canBonus;
            }
        }

        #region Item Bonus Support
        /// <summary>
        /// Fills the prize preview using the same formulas as ClaimStarBonus. Both must change
        /// together, or the preview will not match the payout.
        /// </summary>
        private void LoadListPrize()
        {
            PlayerDataModel _mPlayerData = GameDataManager.GetInstance().playerData._playerdata;
            int money = 0;
            int diamond = 0;
            // Nothing assigns bonusItems here, so the item slot stays hidden.
            BonusItems bonusItems = null;

            int starBonus = _mPlayerData.starBonus;
            if (starBonus == 0)
            {
                money = 2000;
                diamond = 0;
                // The preview for the first tier also unlocks hero 2, even before any claim.
                GameItemManager.GetInstance().UnlockMainHero(2);
                GameDataManager.GetInstance().GetMainHeroWithId(2);
            }
            else
            {
                // For example, at starBonus 3 the preview shows 10000 × 5 = 50000 coins and 30
                // gems.
                money = 10000 * (_mPlayerData.starBonus + 2);
                diamond = _mPlayerData.starBonus * 10;
            }
            itemBonusCoins.SetBonusCoins(money);
            itemBonusGem.SetBonusCoins(diamond);
            if (bonusItems != null)
            {
                itemBonus.SetItemBonus(bonusItems, 0);
                itemBonus.gameObject.SetActive(true);
            }
            else
            {
                itemBonus.gameObject.SetActive(false);
            }
        }
        #endregion

        private void ClaimStarBonus()
        {
            // Without this guard, repeated taps before the reload would pay out again and advance
            // the counter past tiers that were not earned.
            if (!this.canBonus)
                return;
            PlayerDataModel _mPlayerData = GameDataManager.GetInstance().playerData._playerdata;

            int money = 0;
            int diamond = 0;
            int energy = 0;
            ItemModel itemUnlock = null;
            CharacterModel heroUnlock = null;

            int starBonus = _mPlayerData.starBonus;
            if (starBonus == 0)
            {
                money = 2000;
                diamond = 0;
                solrezo.DataManager.GameItemManager.GetInstance().UnlockMainHero(2);
                heroUnlock = GameDataManager.GetInstance().GetMainHeroWithId(2);
            }
            else
            {
                // Same payout rule as the preview. For example, starBonus 1 gives 30000 coins and
                // 10 gems.
                money = 10000 * (_mPlayerData.starBonus + 2);
                diamond = _mPlayerData.starBonus * 10;
            }

            if (itemUnlock != null)
            {
                itemUnlock.equip = 0;
                GameDataManager.GetInstance().playerData.AddNewItems(itemUnlock);
                if (ListItemTabController.instance != null)
                {
                    ListItemTabController.instance.ReloadItemList();
                }
                StartCoroutine(ShowPopupItemClaim(itemUnlock));
            }
            else if (heroUnlock != null)
            {
                StartCoroutine(ShowPopupHeroClaimClaim(heroUnlock));
            }

            // The counter advances before the currency is credited and saved, so the new tier is
            // stored in the same save.
            _mPlayerData.starBonus++;
            GameDataManager.GetInstance().playerData._playerdata.IncreaseMoney(money, CurrencyDestination.Lootbox);
            GameDataManager.GetInstance().playerData._playerdata.IncreaseDiamond(diamond, CurrencyDestination.IAP);
            GameDataManager.GetInstance().playerData._playerdata.stamina += energy;

            if (PlayerController.Instance != null)
            {
                PlayerController.Instance.UpdatePlayerData();
            }
            // Everything granted above is persisted in this one save call after the counter and
            // balances have been updated.
            PlayerManager.GetInstance().SavePlayerData();
            MainController.GetInstance().ShowPopupAddMoney(money, diamond, energy, 0);
            this.canBonus = false;
            // Invoke looks the method up by its string name, so renaming ReloadStar would silently
            // stop the refresh. The 2.5 second delay matches the reward popups.
            Invoke("ReloadStar", 2.5f);
            SoundManager.GetInstance().PlaySound(SoundManager.OpenBox, 1f);

        }

        private void ReloadStar()
        {
            ReloadBonusUI();
            // Refreshes the home screen's copy of the panel as well, so both show the new tier.
            HomeController.GetInstance()._bonusStar.ReloadBonusUI();
        }

        /// <summary>
        /// In the compact layout without prize previews, only the first tier is claimed in place.
        /// Later tiers go through the star bonus popup.
        /// </summary>
        public void ClaimBonus()
        {
            if (itemBonusCoins == null)
            {
                if (GameDataManager.GetInstance().playerData._playerdata.starBonus == 0)
                {
                    ClaimStarBonus();
                }
                else
                {
                    BaseController.GamePopupController.GetInstance().ShowPopupStarBonus();
                }
                return;
            }
            ClaimStarBonus();
        }

        /// <summary>
        /// Waits the same 2.5 seconds as the delayed reload, so the hero reward popup appears after
        /// the currency popup.
        /// </summary>
        private IEnumerator ShowPopupHeroClaimClaim(CharacterModel heroUnlock)
        {
            yield return new WaitForSeconds(2.5f);
            BaseController.GamePopupController.GetInstance().ShowPopupAlliesReward(heroUnlock, true);
        }
        private IEnumerator ShowPopupItemClaim(ItemModel curItems)
        {
            yield return new WaitForSeconds(2.5f);
            BaseController.GamePopupController.GetInstance().ShowPopupCraftReward(curItems, true);
        }

        public void ClosePopup()
        {
            BaseController.GamePopupController.GetInstance().ClosePopup();
        }
    }
}
