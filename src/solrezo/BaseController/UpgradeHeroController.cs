/*
 * Shows and performs a one-level hero upgrade. SetHeroData must run first. It stores the hero and
 * the UI to refresh, fills the stat-increase labels from the current evolution level, sets the
 * button to "Upgrade" or "Max level", and shows the gem and gold costs. UpgradeHero recomputes the
 * same costs and checks the balances. Only if both checks pass does it deduct them, raise the
 * level by one, persist the hero, refresh the dependent UI, play a sound and spawn a short-lived
 * particle copy.
 */
using DoozyUI;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.model;
using Solrezo.DK.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class UpgradeHeroController : MonoBehaviour
    {
        [SerializeField] private HeroUIController heroUIController;
        [SerializeField] private Text lblIncreaseDamage;
        [SerializeField] private Text lblIncreaseRate;
        [SerializeField] private Text lblIncreaseCrit;
        [SerializeField] private Text lblIncreaseArmor;
        [SerializeField] private Text lblIncreaseBlood;
        [SerializeField] private Button btnUpgrade;
        [SerializeField] private GameObject goldUpgrade;
        [SerializeField] private GameObject gemUpgrade;

        /// <summary>
        /// Stays null until SetHeroData runs; UpgradeHero dereferences it without a check.
        /// </summary>
        private CharacterModel curHero;
        private HeroData _heroData = new HeroData();
        /// <summary>
        /// Kept separate from the serialized heroUIController: this one is passed in by the caller
        /// and is the UI reloaded after an upgrade.
        /// </summary>
        private HeroUIController _heroUI;
        [SerializeField] private GameObject upgradeParticle;
        public void SetHeroData(CharacterModel _hero, HeroUIController heroUI)
        {
            curHero = _hero;
            _heroData.SetHeroModel(curHero);
            _heroUI = heroUI;
            if (heroUIController != null)
            {
                heroUIController.SetHeroData(_hero);
            }

            // evolutionLevel counts from 1, so level 1 reads evolutionList[0]; a value of 0 would
            // index out of range.
            EvolutionLevel _evolutionLevel = curHero.evolutionList[curHero.evolutionLevel - 1];
            if (lblIncreaseDamage != null)
            {
                lblIncreaseDamage.text = "+" + MPHelper.FormatGameMoney(_evolutionLevel._levelUpModel.damage);
            }
            if (lblIncreaseArmor != null)
            {
                lblIncreaseArmor.text = "+" + MPHelper.FormatGameMoney(_evolutionLevel._levelUpModel.armor);
            }
            if (lblIncreaseBlood != null)
            {
                lblIncreaseBlood.text = "+" + MPHelper.FormatGameMoney(_evolutionLevel._levelUpModel.blood);
            }
            if (lblIncreaseCrit != null)
            {
                lblIncreaseCrit.text = "+" + MPHelper.FormatGameMoney(_evolutionLevel._levelUpModel.crit);
            }
            if (lblIncreaseRate != null)
            {
                // The attack rate is multiplied by 100 before formatting, so 0.05 is passed to the
                // formatter as 5.
                lblIncreaseRate.text = "+" + MPHelper.FormatGameMoney(_evolutionLevel._levelUpModel.atkRate * 100);
            }
            // The button label uses a TextMeshProUGUI child if there is one, otherwise a legacy
            // Text child, so one of the two must exist.
            if (_hero.level < _evolutionLevel.maxLevel)
            {
                btnUpgrade.GetComponent<Button>().interactable = true;
                if (btnUpgrade.GetComponentInChildren<TextMeshProUGUI>() != null)
                {
                    btnUpgrade.GetComponentInChildren<TextMeshProUGUI>().text = "Upgrade";
                }
                else
                {
                    btnUpgrade.GetComponentInChildren<Text>().text = "Upgrade";
                }
            }
            else
            {
                btnUpgrade.GetComponent<Button>().interactable = false;
                if (btnUpgrade.GetComponentInChildren<TextMeshProUGUI>() != null)
                {
                    btnUpgrade.GetComponentInChildren<TextMeshProUGUI>().text = "Max level";
                }
                else
                {
                    btnUpgrade.GetComponentInChildren<Text>().text = "Max level";
                }
            }

            // Only goldUpgrade is null-checked here, but gemUpgrade is also used inside, so both
            // must be assigned for costs to show.
            if (goldUpgrade != null)
            {
                // Cost is the per-level price times the current level, plus a step for every full
                // 10 levels (integer division). With gemLvUp 2 at level 23: 46 + 2×5 = 56 gems.
                // With goldLvUp 100: 2300 + 2×1000 = 4300 gold. Below level 10 the step part is 0.
                int gemReq = _evolutionLevel.gemLvUp * curHero.level + (curHero.level / 10) * 5;
                int goldReq = _evolutionLevel.goldLvUp * curHero.level + (curHero.level / 10) * 1000;
                // A zero per-level price hides that currency's cost widget completely.
                if (_evolutionLevel.gemLvUp > 0)
                {
                    gemUpgrade.SetActive(true);
                    if (gemUpgrade.GetComponentInChildren<TextMeshProUGUI>() != null)
                    {
                        gemUpgrade.GetComponentInChildren<TextMeshProUGUI>().text = MPHelper.FormatGameMoney(gemReq);
                    }
                    else
                    {
                        gemUpgrade.GetComponentInChildren<Text>().text = MPHelper.FormatGameMoney(gemReq);
                    }
                }
                else
                {
                    gemUpgrade.SetActive(false);
                }
                if (_evolutionLevel.goldLvUp > 0)
                {
                    goldUpgrade.SetActive(true);
                    if (goldUpgrade.GetComponentInChildren<TextMeshProUGUI>() != null)
                    {
                        goldUpgrade.GetComponentInChildren<TextMeshProUGUI>().text = MPHelper.FormatGameMoney(goldReq);
                    }
                    else
                    {
                        goldUpgrade.GetComponentInChildren<Text>().text = MPHelper.FormatGameMoney(goldReq);
                    }
                }
                else
                {
                    goldUpgrade.SetActive(false);
                }
            }

        }

        public void UpgradeHero()
        {
            PlayerDataModel playerData = GameDataManager.GetInstance().playerData._playerdata;
            EvolutionLevel _evolutionLevel = curHero.evolutionList[curHero.evolutionLevel - 1];

            // At max level the method returns silently, matching the disabled button.
            if (curHero.level >= _evolutionLevel.maxLevel)
                return;

            // Uses the same formula as SetHeroData, so the displayed cost and the charged cost
            // match.
            int gemReq = _evolutionLevel.gemLvUp * curHero.level + (curHero.level / 10) * 5;
            int goldReq = _evolutionLevel.goldLvUp * curHero.level + (curHero.level / 10) * 1000;

            if (_evolutionLevel.gemLvUp > 0)
            {
                if (playerData.diamond < gemReq)
                {
                    MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
                    return;
                }
            }
            else
            {
                // Without a gem price, the 5-per-10-levels part must not be charged, so the cost
                // drops to 0.
                gemReq = 0;

            }
            // goldReq is set to 0 when goldLvUp is 0, so the 1000-per-10-levels gold part is not
            // charged when the level has no gold cost.
            if (_evolutionLevel.goldLvUp <= 0)
                goldReq = 0;
            if (_evolutionLevel.goldLvUp > 0 && playerData.money < goldReq)
            {
                MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
                return;
            }

            // Both balances were checked first, so a failed check charges nothing. A zero cost is
            // still passed to the decrease calls.
            playerData.DecreaseMoney(goldReq, CurrencyDestination.UpgradingHero);
            playerData.DecreaseDiamond(gemReq, CurrencyDestination.UpgradingHero);


            // The level is raised on the shared model first, so the quest progress, player save
            // and per-hero records below all see the new level.
            curHero.level += 1;

            PlayerManager.GetInstance().SaveCurrentUpgradeQuest(QuestModel.UpgradeQuestTarget.Heroes, 1);
            PlayerManager.GetInstance().SavePlayerData();

            if (curHero.isSupport)
            {
                // Support heroes are stored in the ally list, looked up by index; main heroes are
                // looked up by charID.
                AllyHeroesDBModel allyHeroesDBModel = GameDataManager.GetInstance().playerData.listAllyHeroesDB[curHero.index];
                allyHeroesDBModel.level = curHero.level;
                PlayerManager.GetInstance().SaveAllyHeroes(allyHeroesDBModel);
            }
            else
            {
                MainHeroesDBModel mainHeroesDBModel = GameDataManager.GetInstance().playerData.listMainHeroesDB[curHero.charID];
                mainHeroesDBModel.level = curHero.level;
                PlayerManager.GetInstance().SaveMainHeroes(mainHeroesDBModel);

            }

            // Player and castle-slot refreshes happen only if those singletons currently exist.
            if (PlayerController.Instance != null)
            {
                PlayerController.Instance.UpdatePlayerData();
            }

            if (CastleSlotUI.Instance != null)
            {
                CastleSlotUI.Instance.ReloadCP();
            }


            // _heroUI has no null check, so SetHeroData must have received a non-null UI.
            _heroUI.ReloadData();
            SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem, 1);

            // The particle is optional. The template is only copied: the copy is placed under the
            // same parent at the same local position, activated and destroyed after two seconds.
            if(upgradeParticle == null)
            {
                return;
            }
            var item = Instantiate(upgradeParticle, upgradeParticle.transform.position, Quaternion.identity);
            item.transform.SetParent(upgradeParticle.transform.parent);
            item.transform.localPosition = upgradeParticle.transform.localPosition;
            item.SetActive(true);
            Destroy(item, 2f);
        }
    }
}
