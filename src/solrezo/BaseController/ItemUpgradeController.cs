/*
 * Shows the gold and gem price of levelling an item and performs the upgrade. SetItemDetail must
 * be called first, because it stores the item and the detail panel that UpgradeAction later uses.
 * An upgrade checks the level cap and both balances, deducts both currencies, raises the level,
 * and saves the player and the item record. It then refreshes this panel, the detail panel, the
 * player and any equipped hero, and plays a sound and a particle.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using solrezo.Items;
using solrezo.DataManager;
using DG.Tweening;
using solrezo.model;
using solrezo.Character;
namespace solrezo.BaseController
{
    public class ItemUpgradeController : MonoBehaviour
    {
        [SerializeField] private GameObject btnUpgrade;
        [SerializeField] private GameObject goldUpgrade;
        [SerializeField] private GameObject gemUpgrade;
        [SerializeField] private GameObject upgradeParticle;
        ItemModel curItem;
        ItemDetailUIController _itemDetail;
        /// <summary>
        /// Each price is the base cost times the current level, so lvUpGold 100 at level 3 shows
        /// 300. UpgradeAction charges by the same formula, so the shown price matches what is
        /// taken. A currency with a zero base cost is hidden.
        /// </summary>
        public void SetItemDetail(ItemModel _items, ItemDetailUIController itemDetail)
        {
            curItem = _items;
            _itemDetail = itemDetail;
            goldUpgrade.SetActive(curItem.lvUpGold > 0);
            goldUpgrade.GetComponentInChildren<Text>(true).text = MPHelper.FormatGameMoney(curItem.lvUpGold * curItem.level);
            gemUpgrade.SetActive(curItem.lvUpGem > 0);
            gemUpgrade.GetComponentInChildren<Text>(true).text = MPHelper.FormatGameMoney(curItem.lvUpGem * curItem.level);
            if (btnUpgrade != null)
            {
                if (curItem.level >= curItem.maxLevelUpgrade)
                {
                    btnUpgrade.GetComponentInChildren<Text>().text = "Max Level";
                }
                else
                {
                    btnUpgrade.GetComponentInChildren<Text>().text = "Upgrade";
                }
            }
        }
        /// <summary>
        /// Every exit before the deductions leaves the balances and the item untouched, and shows
        /// an alert saying which check failed.
        /// </summary>
        public void UpgradeAction()
        {
            if (curItem.level >= curItem.maxLevelUpgrade)
            {
                MainController.GetInstance().ShowAlert("", "Max Level Upgrade");
                return;
            }
            PlayerDataModel _playerModel = GameDataManager.GetInstance().playerData._playerdata;
            // Both balances are checked before either is deducted, so a player short of gems does
            // not lose gold.
            if (_playerModel.money < curItem.lvUpGold * curItem.level)
            {
                MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
                return;
            }
            if (_playerModel.diamond < curItem.lvUpGem * curItem.level)
            {
                MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
                return;
            }
            // The cost is taken at the old level, before the increment below.
            _playerModel.DecreaseMoney(curItem.lvUpGold * curItem.level, Solrezo.DK.UI.CurrencyDestination.UpgradingItem);
            _playerModel.DecreaseDiamond(curItem.lvUpGem * curItem.level,Solrezo.DK.UI.CurrencyDestination.UpgradingItem);
            curItem.level++;
            if (curItem.level >= curItem.maxLevelUpgrade)
            {
                if (btnUpgrade != null)
                {
                    btnUpgrade.GetComponentInChildren<Text>().text = "Max Level";
                }
            }
            PlayerManager.GetInstance().SavePlayerData();
            // The saved item record is looked up by the item's counterID and given the new level,
            // so the stored copy matches the model.
            ItemsDBModel itemdb = GameDataManager.GetInstance().playerData.listAllItemsDB[curItem.counterID];
            itemdb.level = curItem.level;
            PlayerManager.GetInstance().SaveItems(itemdb);
            // Re-running SetItemDetail recomputes the prices for the next level, for example 400
            // gold once the level reaches 4 at a base of 100.
            SetItemDetail(curItem, _itemDetail);
            _itemDetail.ReloadItem();
            PlayerManager.GetInstance().SaveCurrentUpgradeQuest(solrezo.model.QuestModel.UpgradeQuestTarget.Items, 1);
            if (PlayerController.Instance != null)
            {
                PlayerController.Instance.UpdatePlayerData();
            }
            // Only an equipped item changes a hero's stats. The open hero list is preferred, and
            // the allies detail view is used otherwise.
            if (curItem.equip == 1)
            {
                if (ListHeroesController.Instance != null)
                {
                    ListHeroesController.Instance.GetCurrentHero().ReloadData();
                }
                else
                {
                    if (AlliesDetailControl.Instance != null)
                    {
                        AlliesDetailControl.Instance.heroDetailUI.ReloadData();
                    }
                }
            }
            SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem, 1f);
            if (upgradeParticle != null)
            {
                // The particle is placed under the marker's parent at the marker's local position
                // and scale 1. It is destroyed after 2 seconds.
                GameObject particle = Instantiate(GamePrefabsManager.GetInstance().leveUpPrefab, upgradeParticle.transform.position, Quaternion.identity);
                particle.SetActive(true);
                particle.transform.SetParent(upgradeParticle.transform.parent);
                particle.transform.localPosition = upgradeParticle.transform.localPosition;
                particle.transform.localScale = new Vector3(1, 1, 1);
                Destroy(particle, 2f);

            }
        }
    }
}
