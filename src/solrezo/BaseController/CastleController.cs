/*
 * Shows the castle screen and handles castle upgrades. At start it loads the current castle model
 * and its stored record from CastleManager. It fills labels from the level-up entry for the
 * current level and previews the next entry's price and stat gains until the last level. Each
 * upgrade path raises the level in the model and the record, takes the slot count from the new
 * entry, redraws, saves player data, pushes the record to CastleManager, plays a sound and counts
 * the upgrade quest. Skill icons unlock at levels 4 and 8, and a tapped skill shows a tooltip that
 * one tracked coroutine hides after 4 seconds.
 */
using Firebase.Analytics;
using Solrezo.DK.UI;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.model;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class CastleController : SingletonClass<CastleController>
    {
        [SerializeField]
        private Image imgCastle;

        [SerializeField]
        private Text lblCastleName;

        [SerializeField]
        private Text lblCastleLevel;

        [SerializeField]
        private Text lblHP;

        [SerializeField]
        private Text lblArmor;

        [SerializeField]
        private Text lblRegain;

        [SerializeField]
        private Text lblInfo;

        [SerializeField]
        private Text lblUpgradeGem;

        [SerializeField]
        private Text lblUpgradeCoin;

        [SerializeField]
        private CastleSlotUI castleSlotUI;

        [SerializeField]
        private GameObject heroSelect;

        [SerializeField]
        private GameObject upgradeInfoObj;

        [SerializeField]
        private Text lblUpgradeHP;

        [SerializeField]
        private Text lblUpgradeArmor;

        [SerializeField]
        private Text lblUpgradeRegain;

        [SerializeField]
        private HeroUIController heroUISelect;

        /// <summary>
        /// Runtime castle data; its level picks entries in listLevelUp.
        /// </summary>
        private CastleModel curCastleModel;

        /// <summary>
        /// Stored castle record; each upgrade copies the new level here before
        /// CastleManager.UpdateCastle receives it.
        /// </summary>
        private CastleDBModel curCastleDBModel;

        [Header("Skill")]
        [SerializeField]
        private TMP_Text lbbShield;

        [SerializeField]
        private TMP_Text lblLarvaTrap;

        [SerializeField]
        private Text lblSkillDetail;

        [SerializeField]
        private GameObject infoSkillObj;

        [SerializeField]
        private Image imgSkillShield;

        [SerializeField]
        private Image imgSkillLarva;

        [SerializeField]
        private GameObject skillPos1;

        [SerializeField]
        private GameObject skillPos2;

        /// <summary>
        /// The running hide-tooltip coroutine, kept so a new tap or disabling can stop it.
        /// </summary>
        private IEnumerator _hideSkill;

        private void Start()
        {
            // Must run before the two fields below are read, since they are taken from
            // CastleManager right after.
            CastleManager.GetInstance().GetCastleData();
            curCastleModel = CastleManager.GetInstance().curCastleModel;
            curCastleDBModel = CastleManager.GetInstance().curCastleDBModel;
            LoadCastleInfo();
            heroSelect.GetComponent<MoveHeroUI>().onMoveHeroDelegate += OnMoveHero;
            heroSelect.GetComponent<MoveHeroUI>().endMoveHeroDelegate += EndMoveHero;
            // Event name carries the level, for example "Castle_level_3".
            FirebaseAnalytics.LogEvent("Castle_level_" + curCastleModel.level);
        }

        /// <summary>
        /// Stops a pending hide and closes the tooltip so it is not left open when the screen comes
        /// back.
        /// </summary>
        private void OnDisable()
        {
            if (_hideSkill != null)
            {
                StopCoroutine(_hideSkill);
            }
            if (infoSkillObj != null)
            {
                infoSkillObj.SetActive(false);
            }
        }

        private void LoadCastleInfo()
        {
            // listLevelUp is zero-based, so level 1 uses entry 0; the level must stay between 1
            // and listLevelUp.Count.
            CastleLevelupModel castleLevelupModel = curCastleModel.listLevelUp[curCastleModel.level - 1];
            // Castle images use the same zero-based index as the level-up entries.
            imgCastle.sprite = GamePrefabsManager.GetInstance().GetlistImgCastle()[curCastleModel.level - 1];
            lblCastleName.text = curCastleModel.name;
            lblCastleLevel.text = curCastleModel.level.ToString();
            lblHP.text = castleLevelupModel.blood.ToString();
            lblArmor.text = castleLevelupModel.armor.ToString();
            lblRegain.text = castleLevelupModel.regain.ToString();
            lblInfo.text = castleLevelupModel.description;
            castleSlotUI.LoadHeroSlotOnCastle();
            // A next level exists while level is below Count; with 10 entries, level 9 previews
            // entry 9 and level 10 shows "Max level".
            if (curCastleModel.level < curCastleModel.listLevelUp.Count)
            {
                CastleLevelupModel castleLevelupModel2 = curCastleModel.listLevelUp[curCastleModel.level];
                lblUpgradeGem.text = MPHelper.FormatMoney(castleLevelupModel2.gemUpgrade);
                lblUpgradeCoin.text = MPHelper.FormatGameMoney(castleLevelupModel2.coinUpgrade);
                upgradeInfoObj.SetActive(value: true);
                // Gains are differences between the next and current entries; blood 1000 to 1200
                // shows "+" followed by the formatted 200.
                lblUpgradeHP.text = "+" + MPHelper.FormatGameMoney(castleLevelupModel2.blood - castleLevelupModel.blood);
                lblUpgradeArmor.text = "+" + MPHelper.FormatGameMoney(castleLevelupModel2.armor - castleLevelupModel.armor);
                lblUpgradeRegain.text = "+" + MPHelper.FormatGameMoney(castleLevelupModel2.regain - castleLevelupModel.regain);
                // Price rows with a zero cost are hidden.
                lblUpgradeGem.transform.parent.gameObject.SetActive(castleLevelupModel2.gemUpgrade > 0);
                lblUpgradeCoin.transform.parent.gameObject.SetActive(castleLevelupModel2.coinUpgrade > 0);
            }
            else
            {
                lblUpgradeGem.text = "Max level";
                lblUpgradeCoin.text = "Max level";
                upgradeInfoObj.SetActive(value: false);
            }
            CheckSkillCastle();
        }

        /// <summary>
        /// Free upgrade that acts only at level 1 and checks no currency; it needs at least two
        /// level-up entries.
        /// </summary>
        public void UpgradeCastleTutorial()
        {
            if (curCastleModel.level == 1)
            {
                // Index equal to the current level is the entry for the level being reached.
                CastleLevelupModel castleLevelupModel = curCastleModel.listLevelUp[curCastleModel.level];
                curCastleModel.level++;
                curCastleDBModel.level = curCastleModel.level;
                // Slot count comes from the reached level's entry.
                curCastleModel.slot = castleLevelupModel.slot;
                LoadCastleInfo();
                PlayerManager.GetInstance().SavePlayerData();
                if (SingletonClass<PlayerController>.Instance != null)
                {
                    SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                }
                CastleManager.GetInstance().UpdateCastle(curCastleDBModel);
                SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem, 1f);
                PlayerManager.GetInstance().SaveCurrentUpgradeQuest(QuestModel.UpgradeQuestTarget.Castle, 1);
            }
        }

        /// <summary>
        /// Upgrades one level, doing nothing at the last level; the step from level 1 is free while
        /// stageID is below 5, otherwise gems and coins are charged.
        /// </summary>
        public void UpgradeCastle()
        {
            if (curCastleModel.level >= curCastleModel.listLevelUp.Count)
            {
                return;
            }
            CastleLevelupModel castleLevelupModel = curCastleModel.listLevelUp[curCastleModel.level];
            PlayerDataModel playerDataModel = GameDataManager.GetInstance().playerData._playerdata;
            if (curCastleModel.level == 1 && playerDataModel.stageID < 5)
            {
                curCastleModel.level++;
                curCastleDBModel.level = curCastleModel.level;
                curCastleModel.slot = castleLevelupModel.slot;
                LoadCastleInfo();
                PlayerManager.GetInstance().SavePlayerData();
                if (SingletonClass<PlayerController>.Instance != null)
                {
                    SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                }
                CastleManager.GetInstance().UpdateCastle(curCastleDBModel);
                SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem, 1f);
                PlayerManager.GetInstance().SaveCurrentUpgradeQuest(QuestModel.UpgradeQuestTarget.Castle, 1);
                CheckSkillCastle();
                FirebaseAnalytics.LogEvent("Castle_level_" + curCastleModel.level);
            }
            else
            {
                // Gems are checked before coins, and nothing is spent when either is short.
                if (playerDataModel.diamond < castleLevelupModel.gemUpgrade)
                {
                    MainController.GetInstance().ShowAlertNoGem("", "Not enough gem to upgrade");
                    return;
                }
                if (playerDataModel.money < castleLevelupModel.coinUpgrade)
                {
                    MainController.GetInstance().ShowAlertNoCoins("", "Not enough coin to upgrade");
                    return;
                }
                // Both currencies are deducted only after both checks have passed.
                playerDataModel.DecreaseMoney(castleLevelupModel.coinUpgrade, CurrencyDestination.Castle);
                playerDataModel.DecreaseDiamond(castleLevelupModel.gemUpgrade, CurrencyDestination.Castle);
                // Level is raised only after payment, so LoadCastleInfo then shows the new level
                // and the next preview.
                curCastleModel.level++;
                curCastleDBModel.level = curCastleModel.level;
                curCastleModel.slot = castleLevelupModel.slot;
                LoadCastleInfo();
                PlayerManager.GetInstance().SavePlayerData();
                if (SingletonClass<PlayerController>.Instance != null)
                {
                    SingletonClass<PlayerController>.Instance.UpdatePlayerData();
                }
                CastleManager.GetInstance().UpdateCastle(curCastleDBModel);
                SoundManager.GetInstance().PlaySound(SoundManager.LevelUpItem, 1f);
                PlayerManager.GetInstance().SaveCurrentUpgradeQuest(QuestModel.UpgradeQuestTarget.Castle, 1);
                CheckSkillCastle();
                FirebaseAnalytics.LogEvent("Castle_level_" + curCastleModel.level);
            }
        }

        public void SelectHero(CharacterModel _hero, GameObject selectCell)
        {
            // Support characters are not shown in the selected-hero panel.
            if (!_hero.isSupport)
            {
                heroUISelect.SetHeroData(_hero);
            }
        }

        public void OnMoveHero(Vector2 pos)
        {
        }

        /// <summary>
        /// The drop position goes to castleSlotUI, which works out the target slot.
        /// </summary>
        public void EndMoveHero(Vector2 pos)
        {
            castleSlotUI.EndSelectHero(pos);
        }

        /// <summary>
        /// Thresholds by level: at level 5 the shield is white and labelled, while lava stays gray
        /// with "Castle lv 8".
        /// </summary>
        private void CheckSkillCastle()
        {
            if (curCastleModel.level >= 4)
            {
                imgSkillShield.color = Color.white;
                lbbShield.text = "Shield";
            }
            else
            {
                imgSkillShield.color = Color.gray;
                lbbShield.text = "Castle lv 4";
            }
            if (curCastleModel.level >= 8)
            {
                imgSkillLarva.color = Color.white;
                lblLarvaTrap.text = "Lava Trap";
            }
            else
            {
                imgSkillLarva.color = Color.gray;
                lblLarvaTrap.text = "Castle lv 8";
            }
        }

        /// <summary>
        /// Closes the tooltip 4 seconds after the last tap unless it is stopped first.
        /// </summary>
        private IEnumerator HideSkill()
        {
            yield return new WaitForSeconds(4f);
            infoSkillObj.SetActive(value: false);
        }

        /// <summary>
        /// Moves the tooltip to the first skill position over 0.1 s and restarts the hide timer, so
        /// the 4 seconds count from the latest tap.
        /// </summary>
        public void ShowSkillShieldData()
        {
            infoSkillObj.SetActive(value: true);
            LeanTween.moveLocal(infoSkillObj, skillPos1.transform.localPosition, 0.1f);
            lblSkillDetail.text = "Castle Shield : Activated when HP castle is less than 40%. Unlock at level 4. Starting is 2 seconds, increasing 0.5 seconds per level upgrade";
            if (_hideSkill != null)
            {
                StopCoroutine(_hideSkill);
            }
            _hideSkill = HideSkill();
            StartCoroutine(_hideSkill);
        }

        /// <summary>
        /// Same as the shield tooltip, but placed at the second skill position.
        /// </summary>
        public void ShowSkillLarvarTrapData()
        {
            infoSkillObj.SetActive(value: true);
            LeanTween.moveLocal(infoSkillObj, skillPos2.transform.localPosition, 0.1f);
            lblSkillDetail.text = "Castle Lava Trap : Subtract 0.3 % blood of enemies per second. Unlock at level 8 increasing 0.3 % per level upgrade";
            if (_hideSkill != null)
            {
                StopCoroutine(_hideSkill);
            }
            _hideSkill = HideSkill();
            StartCoroutine(_hideSkill);
        }
    }
}
