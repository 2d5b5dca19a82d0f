/*
 * Shows the detail panel for one ally hero and runs its paid level-up. SetHeroData renders the
 * name, description, stats, level, equip labels, next-level stat gains and the gem or coin price.
 * It takes stats from the current evolution stage when the hero has an evolution list, and from
 * the model's flat fields otherwise. UpgradeHero checks the level cap and the balance using the
 * same price formula, spends one currency, raises curHero.level, and saves the player data and the
 * ally's database record. It then calls SetHeroData again and asks CastleSlotUI to recompute CP.
 */
using UnityEngine;
using UnityEngine.UI;
using Solrezo.DK.UI;
using solrezo.DataManager;
using solrezo.model;

namespace solrezo.BaseController
{
    public class HeroSupportDetailUI : MonoBehaviour
    {
        [SerializeField]
        private Image imgHero;
        private Character.CharacterModel curHero;
        [SerializeField]
        private Text lblHeroName;
        [SerializeField]
        private Text lblDes;
        [SerializeField]
        private Text lblBlood;
        [SerializeField]
        private Text lblDamage;
        [SerializeField]
        private Text lblAttachSpeed;
        [SerializeField]
        private Text lblCrit;
        [SerializeField]
        private Text lblAmor;
        [SerializeField]
        private Text lvlLevel;

        [SerializeField]
        private Text btnUsed;
        [SerializeField]
        private Text lblUpgrade;
        [SerializeField]
        private SkillAlliesUI allieSkillUI;

        [SerializeField]
        private GameObject lvUpObj;
        [SerializeField]
        private Text lblLvUpBlood;
        [SerializeField]
        private Text lblLvUpDamage;
        [SerializeField]
        private Text lblLvUpCrit;
        [SerializeField]
        private Text lblLvUpRate;

        [SerializeField]
        private Character.HeroOutGameUI _heroUI;

        [SerializeField]
        private GameObject gemUpgrade;
        [SerializeField]
        private GameObject coinUpgrade;
        [SerializeField]
        private Text lblCoinUpgrade;
        [SerializeField]
        private Text lblGemUpgrade;

        [SerializeField]
        private GameObject upgradeParticle;

        [SerializeField]
        private GameObject btnEquip;

        /// <summary>
        /// Looked up among the children on the first SetHeroData call only. Once it is found, later
        /// calls do not pass it the new hero.
        /// </summary>
        HeroDebugInfo heroDebugInfo;

     
        public Character.CharacterModel GetCurentHero()
        {
            return curHero;
        }
       
        public void SetHeroData(Character.CharacterModel _hero)
        {
            this.curHero = _hero;
            if (heroDebugInfo == null)
            {
                heroDebugInfo = this.gameObject.GetComponentInChildren<HeroDebugInfo>();
                if (heroDebugInfo != null)
                {
                    heroDebugInfo.SetHeroData(_hero);
                }
            }

            if (lblDes != null)
            {
                lblDes.text = curHero.description;
            }
          
            // evolutionLevel is clamped to 1 only in this branch, and the clamp writes back onto
            // the model. The price block further down indexes the list with the same value under
            // the same condition.
            if (curHero.evolutionList != null && curHero.evolutionList.Count > 0)
            {
                if (curHero.evolutionLevel < 1)
                {
                    curHero.evolutionLevel = 1;
                }
                Character.EvolutionLevel ev = curHero.evolutionList[curHero.evolutionLevel - 1];
                if (lblHeroName != null)
                {
                    lblHeroName.text = curHero.name;
                }
                if(lblDamage != null)
                {
                    // Each stat is the stage's base value plus the per-level gain times the number
                    // of levels above 1. For example, damage 50 with a gain of 5 at level 4 shows
                    // 50 + 5 × 3 = 65.
                    lblDamage.text = MPHelper.FormatGameMoney(ev.damage + (ev._levelUpModel.damage * (curHero.level - 1)));
                }
                if(lblAttachSpeed != null)
                {
                    // Attack rate is shown multiplied by 100, so 0.8 displays as 80.
                    lblAttachSpeed.text = MPHelper.FormatGameMoney((ev.atkRate + (ev._levelUpModel.atkRate * (curHero.level - 1))) * 100);
                }
                if(lblCrit != null)
                {
                    lblCrit.text = MPHelper.FormatGameMoney(ev.crit + ev._levelUpModel.crit * (curHero.level - 1));
                }
                if(lblBlood != null)
                {
                    lblBlood.text = MPHelper.FormatGameMoney(ev.blood + ev._levelUpModel.blood * (curHero.level - 1));
                }
            }
            else
            {
                // Without an evolution list, the flat model values are shown, the blood label is
                // left unchanged and the level-up preview is hidden.
                if (lblHeroName != null)
                {
                    lblHeroName.text = curHero.name;
                }
                if (lblDamage != null)
                {
                    lblDamage.text = MPHelper.FormatGameMoney(curHero.damage);
                }
                if (lblAttachSpeed != null)
                {
                    lblAttachSpeed.text = MPHelper.FormatGameMoney(curHero.atkRate * 100);
                }
                if (lblCrit != null)
                {
                    lblCrit.text = MPHelper.FormatGameMoney(curHero.crit);
                }
                lvUpObj.SetActive(false);
            }
            if (lvlLevel != null)
            {
                lvlLevel.text = curHero.level.ToString();
            }
            if (curHero.equip)
            {
                btnUsed.text = "UnSelect";

            }
            else
            {
                btnUsed.text = "Select";

            }
            if(curHero.evolutionList != null && curHero.evolutionList.Count > 0)
            {
                Character.EvolutionLevel ev1 = curHero.evolutionList[curHero.evolutionLevel - 1];
                // Shows gemLvUp × level; at max level, the max marker below overwrites it.
                lblUpgrade.text = MPHelper.FormatGameMoney(ev1.gemLvUp * curHero.level);
                // The preview appears only while one more level fits under the stage's maxLevel.
                // With maxLevel 10, it shows at level 9 and hides at level 10.
                if (curHero.level + 1 <= ev1.maxLevel)
                {
                    lvUpObj.SetActive(true);
                    lblLvUpDamage.text = "+" + ev1._levelUpModel.damage;
                    lblLvUpRate.text = "+" + ev1._levelUpModel.atkRate *100;
                    lblLvUpCrit.text = "+" + ev1._levelUpModel.crit;
                    if (lblLvUpBlood)
                    {
                        lblLvUpBlood.text = "+" + ev1._levelUpModel.blood;
                    }
                }
                else
                {
                    lvUpObj.SetActive(false);
                    lblUpgrade.text = "MAx";
                }

                if(gemUpgrade != null)
                {
                    // Cost grows linearly with level, plus a step every 10 levels through integer
                    // division. For example, gemLvUp 2 at level 23 costs 46 + 2 × 5 = 56 gems, and
                    // goldLvUp 100 at level 23 costs 2300 + 2 × 1000 = 4300 coins. UpgradeHero
                    // recomputes the same figures.
                    int gem = ev1.gemLvUp * curHero.level + (curHero.level/10 *5);
                    int gold = ev1.goldLvUp * curHero.level + (curHero.level / 10 * 1000);
                    // A stage charges gems whenever gemLvUp is positive and coins otherwise, never
                    // both.
                    if (ev1.gemLvUp > 0)
                    {
                        gemUpgrade.SetActive(true);
                        coinUpgrade.SetActive(false);
                        lblGemUpgrade.text = MPHelper.FormatGameMoney(gem);
                    }
                    else
                    {
                        gemUpgrade.SetActive(false);
                        coinUpgrade.SetActive(true);
                        lblCoinUpgrade.text = MPHelper.FormatGameMoney(gold);
                    }
                }
            }
           
          
           

            if(allieSkillUI != null)
            {
                allieSkillUI.SetSkillDetail(curHero);
            }
            if(_heroUI != null)
            {
                _heroUI.setHeroData(curHero);
            }

            
            if(btnEquip != null)
            {
                btnEquip.SetActive(true);
                // The label is written to the first Text component among btnEquip's children.
                btnEquip.GetComponentInChildren<Text>().text = curHero.equip ? "Un Equip" : "Equip";
            }
        }

        public void UsedHero()
        {
            if (curHero== null)
            {
                return;
            }
        }
        public void UpgradeSkill()
        {
            
        }

        /// <summary>
        /// Returns without any change when there is no hero, no evolution list, or the hero is at
        /// max level. When the balance is too low, it shows the matching alert and returns before
        /// anything is spent.
        /// </summary>
        public void UpgradeHero()
        {
            if(curHero == null)
            {
                return;
            }
            if(curHero.evolutionList == null || curHero.evolutionList.Count == 0)
            {
                return;
            }

            PlayerDataModel _playerdata = GameDataManager.GetInstance().playerData._playerdata;
            Character.EvolutionLevel ev1 = curHero.evolutionList[curHero.evolutionLevel - 1];
            if (curHero.level + 1 > ev1.maxLevel)
            {
                return;
            }
            int gem = ev1.gemLvUp * curHero.level + (curHero.level / 10 * 5);
            int gold = ev1.goldLvUp * curHero.level + (curHero.level / 10 * 1000);
            if (ev1.gemLvUp > 0)
            {
                if (_playerdata.diamond < gem)
                {
                    MainController.GetInstance().ShowAlertNoGem("","Not enough gem to upgrade");
                    return;
                }
                else
                {
                    // The currency is spent before the level rises and before anything is saved.
                    _playerdata.DecreaseDiamond(gem, CurrencyDestination.UpgradingHero);
                    gold = 0;
                }
            }
            else
            {
                if (_playerdata.money < gold)
                {
                    MainController.GetInstance().ShowAlertNoCoins("","Not enough coin to upgrade");
                    return;
                }
                else
                {
                    gem = 0;
                    _playerdata.DecreaseMoney(gold, CurrencyDestination.UpgradingHero);
                }

            }

            
            curHero.level++;
            // Counts one ally upgrade toward the upgrade quest, then saves the player data.
            PlayerManager.GetInstance().SaveCurrentUpgradeQuest(QuestModel.UpgradeQuestTarget.Allies, 1);

            PlayerManager.GetInstance().SavePlayerData();

            AllyHeroesDBModel _heroDB;
            // Heroes are matched to their database record by curHero.index. If no record exists, a
            // new one is created with a fresh index from listSupportCharacter. That index is
            // written back to curHero, and the record is added to both the map and the ally list,
            // then saved.
            if (GameDataManager.GetInstance().playerData.listAllyHeroesDB.ContainsKey(curHero.index))
            {
                _heroDB = GameDataManager.GetInstance().playerData.listAllyHeroesDB[curHero.index];
                
            }
            else
            {
                _heroDB = new AllyHeroesDBModel();
                _heroDB.charID = curHero.charID;
                _heroDB.level = curHero.level;
                _heroDB.items = "";
                _heroDB.skillLevel = "1";
                _heroDB.indexHero = GameDataManager.GetInstance().playerData.listSupportCharacter.GetNewHeroIndex();
                curHero.index = _heroDB.indexHero;
                GameDataManager.GetInstance().playerData.listAllyHeroesDB[_heroDB.indexHero] = _heroDB;
                GameDataManager.GetInstance().playerData.AddNewAllies(_heroDB);
                PlayerManager.GetInstance().SaveAllyHeroes(_heroDB);

            }
            // The level is copied to the record and saved again, whether the record was found or
            // newly created.
            _heroDB.level = curHero.level; 
            PlayerManager.GetInstance().SaveAllyHeroes(_heroDB);

            if(PlayerController.Instance != null)
            {
                PlayerController.Instance.UpdatePlayerData();
            }

            // Redrawing refreshes the labels, preview, skills and price for the new level.
            SetHeroData(curHero);
           
            SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem,1);
            if(upgradeParticle != null)
            {
                // The particle template is cloned under the same parent at the same local
                // position, and the clone is destroyed after 2 seconds. The template itself is
                // left as it is.
                GameObject clone =  Instantiate(upgradeParticle, upgradeParticle.transform.position, Quaternion.identity);
                clone.transform.SetParent(upgradeParticle.transform.parent);
                clone.transform.localPosition = upgradeParticle.transform.localPosition;
                clone.SetActive(true);
                Destroy(clone, 2);
            }
            if(CastleSlotUI.Instance != null)
            {
                // Asks the castle slots to recompute CP after the level change.
                CastleSlotUI.Instance.ReloadCP();
            }
          
        }
    }
}
