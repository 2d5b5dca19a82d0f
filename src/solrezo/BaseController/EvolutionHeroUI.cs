/*
 * Shows a hero's next evolution and carries it out. SetHeroData builds two level-1 previews, one
 * at the current evolution and one a step above, and lists the stat gains and gold and gem costs
 * from the hero's evolution table. EvolutionHero charges that same next entry, raises the
 * evolution, sets the hero back to level 1, and saves both the player and the hero record. It then
 * refreshes the hero UI, castle CP and quests.
 */
using solrezo.Character;
using solrezo.DataManager;
using solrezo.model;
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.UI;

namespace solrezo.BaseController
{
    public class EvolutionHeroUI : MonoBehaviour
    {
        [SerializeField] private HeroUIController curEvolutionHero;
        [SerializeField] private HeroUIController nextEvolutionHero;

        [SerializeField] private Button btnEvolution;
        [SerializeField] private GameObject goldUpgrade;
        [SerializeField] private GameObject gemUpgrade;

        [SerializeField] private Text lblIncreaseDamage;
        [SerializeField] private Text lblIncreaseRate;
        [SerializeField] private Text lblIncreaseCrit;
        [SerializeField] private Text lblIncreaseArmor;
        [SerializeField] private Text lblIncreaseBlood;

        private CharacterModel curHero;
        private HeroUIController _heroUI;
        /// <summary>
        /// Given the hero on every SetHeroData call.
        /// </summary>
        private HeroData _heroData = new HeroData();

        public void SetHeroData(CharacterModel _hero, HeroUIController heroUI)
        {
            curHero = _hero;
            _heroData.SetHeroModel(curHero);
            _heroUI = heroUI;

            var curModel = new CharacterModel();
            curModel.CopyDataFromOtherChar(_hero);
            // The previews are shown at level 1 because evolving sets the hero back to level 1.
            curModel.level = 1;
            if (curEvolutionHero != null)
            {
                curEvolutionHero.SetHeroData(curModel);
            }

            var nextModel = new CharacterModel();
            nextModel.CopyDataFromOtherChar(curModel);
            nextModel.evolutionLevel++;
            nextEvolutionHero.SetHeroData(nextModel);

            // Evolution levels are 1-based in the table: entry evolutionLevel - 1 holds the
            // current stats and entry evolutionLevel the next. Example: at evolution 2, entries 1
            // and 2 are compared.
            var curEvolutionItem = curHero.evolutionList[curHero.evolutionLevel - 1];
            var nextEvolutionItem = curHero.evolutionList[curHero.evolutionLevel];

            if (lblIncreaseDamage != null)
            {
                lblIncreaseDamage.text = "+" + MPHelper.FormatGameMoney(nextEvolutionItem.damage - curEvolutionItem.damage);
            }

            if (lblIncreaseArmor != null)
            {
                lblIncreaseArmor.text = "+" + MPHelper.FormatGameMoney(nextEvolutionItem.armor - curEvolutionItem.armor);
            }

            if (lblIncreaseBlood != null)
            {
                lblIncreaseBlood.text = "+" + MPHelper.FormatGameMoney(nextEvolutionItem.blood - curEvolutionItem.blood);
            }

            if (lblIncreaseCrit != null)
            {
                lblIncreaseCrit.text = "+" + MPHelper.FormatGameMoney(nextEvolutionItem.crit - curEvolutionItem.crit);
            }
            
            if (lblIncreaseRate != null)
            {
                // The attack-rate gain is multiplied by 100 before formatting, so a change from
                // 0.80 to 0.85 shows as "+5".
                lblIncreaseRate.text = "+" + MPHelper.FormatGameMoney((nextEvolutionItem.atkRate - curEvolutionItem.atkRate) * 100);
            }

            // The button stays usable while the hero's evolution level is below the number of
            // table entries.
            if (_hero.evolutionLevel < _hero.evolutionList.Count)
            {
                btnEvolution.GetComponent<Button>().interactable = true;
                btnEvolution.GetComponentInChildren<Text>().text = "Evolution";
            }
            else
            {
                btnEvolution.GetComponent<Button>().interactable = false;
                btnEvolution.GetComponentInChildren<Text>().text = "Max Evolution";
            }

            if (goldUpgrade != null)
            {
                // Each cost widget is shown only when that cost is above 0. Its text is still set,
                // because GetComponentInChildren with true also finds inactive children.
                goldUpgrade.SetActive(nextEvolutionItem.goldEvolution > 0);
                goldUpgrade.GetComponentInChildren<Text>(true).text =
                    MPHelper.FormatGameMoney(nextEvolutionItem.goldEvolution);
            }

            if (gemUpgrade != null)
            {
                gemUpgrade.SetActive(nextEvolutionItem.gemEvolution > 0);
                gemUpgrade.GetComponentInChildren<Text>(true).text =
                    MPHelper.FormatGameMoney(nextEvolutionItem.gemEvolution);
            }
        }

        public void EvolutionHero()
        {
            PlayerDataModel playerData = GameDataManager.GetInstance().playerData._playerdata;

            // Uses the same next entry that SetHeroData showed as the cost.
            EvolutionLevel evolutionCur = curHero.evolutionList[curHero.evolutionLevel];
            if (playerData.money < evolutionCur.goldEvolution)
            {
                MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
                return;
            }

            if (playerData.diamond < evolutionCur.gemEvolution)
            {
                MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
                return;
            }

            // Both balances are checked before either is charged, so failing the gem check takes
            // no gold.
            playerData.DecreaseMoney(evolutionCur.goldEvolution, CurrencyDestination.Raid);
            playerData.DecreaseDiamond(evolutionCur.gemEvolution, CurrencyDestination.Raid);
            
            PlayerManager.GetInstance().SaveCurrentEvovleQuest(QuestModel.DevEvolveQuestTarget.Heroes, 1);

            curHero.evolutionLevel++;
            curHero.level = 1;
            PlayerManager.GetInstance().SavePlayerData();
            // The saved main-hero record is looked up by the hero's charID and gets the new level
            // and evolution before it is saved.
            MainHeroesDBModel heroDBModel = GameDataManager.GetInstance().playerData.listMainHeroesDB[curHero.charID];
            heroDBModel.level = curHero.level;
            heroDBModel.evolutionLevel = curHero.evolutionLevel;
            PlayerManager.GetInstance().SaveMainHeroes(heroDBModel);

            if (PlayerController.Instance != null)
            {
                PlayerController.Instance.UpdatePlayerData();
            }

            _heroUI.ReloadData();
            _heroUI.EvolutionSuccess();
            _heroUI.ReloadListSkill();

            GamePopupController.GetInstance().ClosePopup();

            SoundManager.GetInstance().PlaySound(SoundManager.EvolutionSound, 1f);
            if (SingletonClass<CastleSlotUI>.Instance != null)
            {
                // The CP total is refreshed because the hero's stats have changed.
                SingletonClass<CastleSlotUI>.Instance.ReloadCP();
            }
            
            if (QuestPanel.Instance != null)
            {
                QuestPanel.Instance.UpdateNewClaimable(model.QuestType.Developement);
            }
        }
    }
}
