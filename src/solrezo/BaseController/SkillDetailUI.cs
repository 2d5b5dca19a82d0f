/*
 * Fills the skill detail popup with one skill's stats for one hero and runs the upgrade purchase
 * for that skill. SetSkillDetail stores the skill, the hero and the calling slot, then updates
 * every stat row, the lock state and the upgrade cost. SetSkillDetail must run before
 * UpgradeSkill, because UpgradeSkill reads the three stored references. After a purchase,
 * UpgradeSkill charges gold and gems scaled by the current skill level, raises the level, saves
 * the player and hero data, redraws this popup and asks the originating SkillUIController to
 * redraw its slot.
 */
using UnityEngine;
using UnityEngine.UI;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.model;

namespace solrezo.BaseController
{
    /// <summary>
    /// Popup component whose stat rows are switched on only when the skill has a positive value for
    /// that stat.
    /// </summary>
    public class SkillDetailUI : MonoBehaviour
    {
        /// <summary>
        /// Row containers; a null row is skipped, so a popup prefab can leave out any row, but a
        /// label is used only when its row is assigned.
        /// </summary>
        [SerializeField] GameObject damageObj;
        [SerializeField] GameObject slowObj;
        [SerializeField] GameObject slowDurationObj;
        [SerializeField] GameObject stunObj;
        [SerializeField] GameObject repelObj;
        [SerializeField] GameObject rangeObj;
        [SerializeField] GameObject coolDownObj;
        [SerializeField] GameObject damageBulfObj;
        [SerializeField] GameObject rateBulfObj;
        [SerializeField] GameObject armorBulfObj;
        [SerializeField] GameObject bloodBulfObj;
        [SerializeField] GameObject regainBulfObj;
        [SerializeField] GameObject regainBulfPercentObj;
        [SerializeField] GameObject critBulfObj;
        [SerializeField] GameObject duarationBulfObj;


        [SerializeField] Text lblDamage;
        [SerializeField] Text lblSlow;
        [SerializeField] Text lblSlowDuration;
        [SerializeField] Text lblStun;
        [SerializeField] Text lblRepel;
        [SerializeField] Text lblRange;
        [SerializeField] Text lblCoolDown;
        [SerializeField] Text lblDamgeBulf;
        [SerializeField] Text lblRateBulf;
        [SerializeField] Text lblArmorBulf;
        [SerializeField] Text lblBloodBulf;
        [SerializeField] Text lblRegainBulf;
        [SerializeField] Text lblRegainBulfPecent;
        [SerializeField] Text lblCritBullf;
        [SerializeField] Text lblDurationBulf;
        [SerializeField] Text lblName;
        [SerializeField] Text lblDes;
        [SerializeField] Text lblLevel;
        [SerializeField] Image imgSkill;
        [SerializeField] GameObject upgradeObj;
        [SerializeField] Button btnUpgrade;
        [SerializeField] Text lblRequest;

        [SerializeField] GameObject goldUpgrade;
        [SerializeField] GameObject gemUpgrade;
        [SerializeField] Text lblUpgradeDetail;

        /// <summary>
        /// arroPos holds one anchor per skill slot, indexed by skillID - 1.
        /// </summary>
        [SerializeField] GameObject iconArrow;
        [SerializeField] Transform[] arroPos;

        /// <summary>
        /// Set by SetSkillDetail and reused by UpgradeSkill, which has no parameters of its own.
        /// </summary>
        private SkillModel curSkill;
        private CharacterModel curHero;
        /// <summary>
        /// The slot that opened the popup; UpgradeSkill calls its ReloadSkill so the slot's level
        /// text matches the new level.
        /// </summary>
        private SkillUIController skillUI;

        /// <summary>
        /// skillID 1 moves the arrow to arroPos[0]; zero or a negative id, such as the -1 passed
        /// after an upgrade, leaves the arrow where it is. A null sprite keeps the current image.
        /// </summary>
        public void SetSkillDetail(SkillModel _skillModel, CharacterModel _hero,SkillUIController _skillUI, int skillID, Sprite skillSprite = null)
        {
            curSkill = _skillModel;
            curHero = _hero;
            skillUI = _skillUI;
            if (skillSprite)
            {
                imgSkill.sprite = skillSprite;
            }
            if(skillID>0)
            {
                Transform curPos = arroPos[skillID - 1];
                // Moves the arrow's grandparent rather than the arrow itself, so the whole arrow
                // group slides to the slot's anchor.
                iconArrow.transform.parent.parent.position = curPos.position;
            }
            if (curSkill != null)
            {
                // In each row the label text is written even when the row is hidden. The color is
                // changed only for positive values, so a label that is not recolored keeps the
                // color from the previous skill shown in this reused popup.
                if (damageObj != null)
                {
                    damageObj.SetActive(curSkill.GetSkillDamage() > 0);
                    lblDamage.text = curSkill.GetSkillDamage() + "%";;
                    if(curSkill.GetSkillDamage() > 0) {
                        lblDamage.color = MainController.GetInstance().GetDamageColor(curSkill.GetSkillDamage());
                    }
                }
                if (slowObj != null)
                {
                    slowObj.SetActive(curSkill.GetSkillSlow() > 0);
                    lblSlow.text = curSkill.GetSkillSlow() + "%";
                    // The duration row shares the slow row's null check, so slowDurationObj and
                    // both labels must be assigned whenever slowObj is.
                    slowDurationObj.SetActive(curSkill.slow > 0);
                    lblSlowDuration.text = curSkill.duaration.ToString();
                    if(curSkill.GetSkillSlow() > 0) {
                        lblSlow.color = MainController.GetInstance().GetSlowAtkRateColor(curSkill.GetSkillSlow());
                        lblSlowDuration.color = MainController.GetInstance().GetTimeColor(curSkill.GetSkillDuration());
                    }
                }
                if (stunObj != null)
                {
                    stunObj.SetActive(curSkill.GetSkillStun() > 0);
                    lblStun.text = curSkill.GetSkillStun().ToString() + "s";
                    if(curSkill.GetSkillStun() > 0) {
                        lblStun.color = MainController.GetInstance().GetTimeColor(curSkill.GetSkillStun());
                    }
                }
                if (repelObj != null)
                {
                    repelObj.SetActive(curSkill.GetSkillRepel() > 0);
                    lblRepel.text = curSkill.GetSkillRepel().ToString();
                }
                if (rangeObj != null)
                {
                    rangeObj.SetActive(curSkill.GetSkillRange() > 0);
                    lblRange.text = curSkill.GetSkillRange().ToString();
                }
                if (coolDownObj != null)
                {
                    coolDownObj.SetActive(curSkill.GetSkillCoolDown() > 0);
                    lblCoolDown.text = curSkill.GetSkillCoolDown().ToString() + "s";
                }

                if (damageBulfObj != null)
                {    
                    damageBulfObj.SetActive(curSkill.GetSkillDamageBulf() > 0);
                    lblDamgeBulf.text = curSkill.GetSkillDamageBulf().ToString() + "%";
                    if(curSkill.GetSkillDamageBulf() > 0) {
                        lblDamgeBulf.color = MainController.GetInstance().GetDamageBulfColr(curSkill.GetSkillDamageBulf());
                    }
                }
                if (rateBulfObj != null)
                {
                    rateBulfObj.SetActive(curSkill.GetSkillRateBulf()> 0);
                    lblRateBulf.text = curSkill.GetSkillRateBulf() + "%";
                    if(curSkill.GetSkillRateBulf() > 0) {
                        lblRateBulf.color = MainController.GetInstance().GetSlowAtkRateColor(curSkill.GetSkillRateBulf());
                    }
                }
                if (armorBulfObj != null)
                {
                    armorBulfObj.SetActive(curSkill.GetSkillArmorBulf() > 0);
                    lblArmorBulf.text = curSkill.GetSkillArmorBulf().ToString();
                }
                if (bloodBulfObj != null)
                {
                    bloodBulfObj.SetActive(curSkill.GetSkillBloodBulf() > 0);
                    lblBloodBulf.text = curSkill.GetSkillBloodBulf().ToString();
                }
                if (regainBulfObj != null)
                {
                    regainBulfObj.SetActive(curSkill.GetSkillRegainBulf() > 0);
                    lblRegainBulf.text = curSkill.GetSkillRegainBulf().ToString() + "/s";
                }
                if (regainBulfPercentObj != null)
                {
                    regainBulfPercentObj.SetActive(curSkill.GetSkillRegainBulfPecent() > 0);
                    lblRegainBulfPecent.text = curSkill.GetSkillRegainBulfPecent().ToString() + "%";
                }
                if (critBulfObj != null)
                {
                    critBulfObj.SetActive(curSkill.GetSkillCritBulf()> 0);
                    lblCritBullf.text = curSkill.GetSkillCritBulf().ToString() + "%";
                    if(curSkill.GetSkillCritBulf() > 0) {
                        lblCritBullf.color = MainController.GetInstance().GetSlowAtkRateColor(curSkill.GetSkillCritBulf());
                    }
                }
                if (duarationBulfObj != null)
                {
                    duarationBulfObj.SetActive(curSkill.GetSkillDuration()> 0);
                    lblDurationBulf.text = curSkill.GetSkillDuration().ToString()+"s";
                    if(curSkill.GetSkillDuration() > 0) {
                        lblDurationBulf.color = MainController.GetInstance().GetTimeColor(curSkill.GetSkillDuration());
                    }
                }

                if (lblName != null)
                {
                    lblName.text = curSkill.name;
                }
                if (lblDes != null)
                {
                    lblDes.text = curSkill.description;
                }

                if (lblLevel != null)
                {
                    lblLevel.text = "lv "+curSkill.level;
                }

                // The evolution requirement is checked before the level requirement, and either
                // one failing greys the icon, hides the whole upgrade section and returns before
                // the cost rows are refreshed. For example, with evolution 2 and level 10 against
                // a skill needing evolution 3, the hero is locked even at a high level.
                if (_hero.evolutionLevel < curSkill.characterEvolution)
                {
                    imgSkill.color = Color.gray;
                    upgradeObj.SetActive(false);
                    lblRequest.text = "Hero need evolution  " + curSkill.characterEvolution + " and level " + curSkill.characterLevel;
                    return;
                }

                if (_hero.level < curSkill.characterLevel)
                {
                    imgSkill.color = Color.gray;
                    upgradeObj.SetActive(false);
                    lblRequest.text = "Hero need evolution " + curSkill.characterEvolution + " and level " + curSkill.characterLevel;
                    return;
                }
                imgSkill.color = Color.white;
                upgradeObj.SetActive(true);
                lblRequest.text = "";
                // At or above maxLevel the button is disabled, so UpgradeSkill can only be reached
                // through it while level < maxLevel.
                if (curSkill.level >= curSkill.maxLevel)
                {
                    btnUpgrade.interactable = false;
                    btnUpgrade.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "Max";
                    lblUpgradeDetail.text = "Skill upgrade max";
                }
                else
                {
                    btnUpgrade.interactable = true;
                    btnUpgrade.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "Upgrade";
                    lblUpgradeDetail.text = "Upgrade skill increase damage and effect.";
                }

                // The cost shown is the base cost times the current level. For example,
                // goldUpgrade 100 at level 3 shows 300, the same amount UpgradeSkill will charge.
                // A base cost of 0 hides that currency row.
                goldUpgrade.SetActive(curSkill.goldUpgrade > 0);
                goldUpgrade.GetComponentInChildren<Text>(true).text = MPHelper.FormatGameMoney(curSkill.goldUpgrade* curSkill.level);
                gemUpgrade.SetActive(curSkill.gemUpgrade > 0);
                gemUpgrade.GetComponentInChildren<Text>(true).text = MPHelper.FormatGameMoney(curSkill.gemUpgrade* curSkill.level);
            }
        }
        /// <summary>
        /// Gold is checked before gems, and each check returns before anything is deducted. A
        /// player with enough gold but too few gems therefore loses nothing and sees only the gem
        /// alert.
        /// </summary>
        public void UpgradeSkill() {
            PlayerDataModel _player = GameDataManager.GetInstance().playerData._playerdata;
            if ( _player.money < curSkill.goldUpgrade* curSkill.level) {
                MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
                return;
            }
            if ( _player.diamond < curSkill.gemUpgrade* curSkill.level)
            {
                MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
                return;
            }
            // Currency is deducted before level++, so the price uses the level being upgraded
            // from. For example, goldUpgrade 100 at level 3 charges 300 and the level becomes 4.
            _player.DecreaseMoney(curSkill.goldUpgrade * curSkill.level, Solrezo.DK.UI.CurrencyDestination.UpgradingHero);
            _player.DecreaseDiamond(curSkill.gemUpgrade * curSkill.level, Solrezo.DK.UI.CurrencyDestination.UpgradingHero);
            curSkill.level++;
            // The player data is saved first. Then the hero's database entry, looked up by charID,
            // rebuilds its skill list from the updated skill and is saved, so the new level is
            // stored with the hero.
            PlayerManager.GetInstance().SavePlayerData();
            MainHeroesDBModel _heroesDBModel = GameDataManager.GetInstance().playerData.listMainHeroesDB[curHero.charID];
            _heroesDBModel.SaveListSkill();
            PlayerManager.GetInstance().SaveMainHeroes(_heroesDBModel);
            // Redraws with skillID -1 so the arrow stays on the current slot. This also refreshes
            // the button state and the cost for the next level.
            SetSkillDetail(curSkill, curHero,skillUI,-1);
            skillUI.ReloadSkill();
            // Adds one skill upgrade to the upgrade quest progress.
            PlayerManager.GetInstance().SaveCurrentUpgradeQuest(QuestModel.UpgradeQuestTarget.Skill, 1);
            // PlayerController may not exist in the current scene, so the refresh of player data
            // is skipped when there is no instance.
            if (SingletonClass<PlayerController>.Instance != null)
            {
                SingletonClass<PlayerController>.Instance.UpdatePlayerData();
            }

            SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem, 1f);
        }
    }
}
