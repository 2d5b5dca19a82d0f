/*
 * Runs the castle side of a battle as a scene singleton: it builds the castle's health pool from
 * the main hero, the castle level and up to four support heroes, then regenerates, damages and
 * displays that pool. Start reads the castle and hero data, and in tutorial mode first boosts
 * those shared models and records a closure that restores them in OnDestroy. LoadHero runs after a
 * short delay and sets blood, curBlood, maxCastleBlood and castleArmor, so damage and regen only
 * make sense once it has run. Incoming hits pass through shield, immortal and tutorial checks, an
 * armor reduction and a game-over transition that fires once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using solrezo.DataManager;
using solrezo.model;
using solrezo.Character;
using solrezo.enemy;
using solrezo.bullet;
using DG.Tweening;
using Com.LuisPedroFonseca.ProCamera2D;

using UnityEngine.UI;

namespace solrezo.BaseController
{
    public class CastleIngameController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake to run; any later instance destroys its own GameObject, so
        /// GetInstance always returns the first one.
        /// </summary>
        private static CastleIngameController _instance;

        [Header("Castle hit settings")]
        [SerializeField]
        private Image _imgCastleTakeDmg;

        /// <summary>
        /// Duration in seconds of the fade into the hit colour; the fade back uses
        /// _timeCastleToDefaultColor.
        /// </summary>
        [SerializeField]
        private float _timeCastleToHitColor = 0.5f;

        [SerializeField]
        private float _timeCastleToDefaultColor = 0.5f;

        [SerializeField]
        private DG.Tweening.Ease _easeCastleToHit = DG.Tweening.Ease.OutCubic;
        [SerializeField]
        private DG.Tweening.Ease _easeCastleToDefault = DG.Tweening.Ease.Linear;

        /// <summary>
        /// Health bar fill, set to curBlood / blood wherever health changes.
        /// </summary>
        [SerializeField] private Image imgHeath;
        [SerializeField] private Text lblBlood;

        [SerializeField]
        private MainHeroIngame mainHero;
        /// <summary>
        /// The four ally slots map to listSupportHero keys 1 to 4 as leftHero1, rightHero1,
        /// leftHero2 and rightHero2, and every per-slot method uses that order.
        /// </summary>
        [SerializeField] private AlliesHeroIngame leftHero1;
        [SerializeField] private AlliesHeroIngame leftHero2;
        [SerializeField] private AlliesHeroIngame rightHero1;
        [SerializeField] private AlliesHeroIngame rightHero2;

        /// <summary>
        /// Latches the first game over so the lose popup is shown only once, even when several hits
        /// land below zero.
        /// </summary>
        private bool isGameOver;
        private HeroData _mainHeroData;

        #region Castle setting value
        /// <summary>
        /// Denominator for the health bar and GetBloodPecent. LoadHero sets it to the starting
        /// total, so the bar starts full; it stays 0 until then.
        /// </summary>
        private float blood;
        private float curBlood;
        private float castleArmor;
        private CastleModel curCastleModel;
        private CastleDBModel curCastleDBModel;
        #endregion

        #region Support setting value
        private Dictionary<int, CharacterModel> listSupportHero;
        /// <summary>
        /// Sum of the allies' blood, each truncated to int before it is added, folded into the
        /// starting health in LoadHero.
        /// </summary>
        private int supportBlood;
        #endregion

        #region Time setting
        /// <summary>
        /// Accumulates frame time for the once-per-second regen tick in Update.
        /// </summary>
        private float counterTime;
        #endregion

        #region Buff setting
        /// <summary>
        /// Cap for regeneration, equal to the starting health. It also sets the 40% shield
        /// threshold.
        /// </summary>
        private float maxCastleBlood;
        /// <summary>
        /// Skill buffs set by UsedSkillSupport and zeroed by UsedSkillBulf when the buff duration
        /// ends.
        /// </summary>
        private float regainBuff;
        private float armorBulf;

        private CastleLevelupModel _castleLevel;
        /// <summary>
        /// Handle to the running buff timer, kept so that a new buff can stop the old timer before
        /// it clears the new values.
        /// </summary>
        private IEnumerator skillBulfEnumerator;
        private HeroData _heroData;
        #endregion

        bool _isCastleBlinking;
        /// <summary>
        /// Flat extra regen per tick. IncreaseAdditionRegenHP replaces it rather than adding to it.
        /// </summary>
        float _additionRegenHP;
        [SerializeField] private bool isTutorial;
        /// <summary>
        /// When set, both EnemyAttack overloads return at once; DPS ticks already running are not
        /// affected.
        /// </summary>
        [SerializeField] private bool _imortalMode;
        /// <summary>
        /// Multicast delegate built in Start that puts back the tutorial's temporary changes to
        /// shared player and castle models; OnDestroy invokes it.
        /// </summary>
        private System.Action _restoreTutorial;
        #region singleton
        public static CastleIngameController GetInstance()
        {
            return _instance;
        }
        #endregion

        void Awake()
        {
            if (_instance)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
        }
        /// <summary>
        /// Only the tutorial instance has changes to undo. Auto attack is also switched off in the
        /// saved preferences.
        /// </summary>
        private void OnDestroy()
        {
            if (isTutorial)
            {
                if (_restoreTutorial != null)
                {
                    _restoreTutorial();
                }

                PlayerPrefs.SetInt("AutoAttack", 0);
                PlayerPrefs.Save();
            }
        }
        // Use this for initialization
        void Start()
        {
            // Castle data must be loaded before curCastleModel is read, and _castleLevel must be
            // picked before LoadHero uses it.
            CastleManager.GetInstance().GetCastleData();
            curCastleModel = CastleManager.GetInstance().curCastleModel;
            curCastleDBModel = CastleManager.GetInstance().curCastleDBModel;
            if (isTutorial)
            {
                // Every value below is captured before it is overwritten so that the restore
                // closure can put it back. Each closure keeps its own copy of the old value
                // because the locals are declared inside the block or loop.
                var oldMainHeroId = GameDataManager.GetInstance().playerData._playerdata.mainHero;
                GameDataManager.GetInstance().playerData._playerdata.mainHero = 3;
                // The tutorial uses the last level-up entry regardless of the player's castle
                // level, then changes that entry's armor in place.
                _castleLevel = curCastleModel.listLevelUp[curCastleModel.listLevelUp.Count - 1];
                CastleModel tutorialCastleModel = curCastleModel;
                CastleLevelupModel tutorialCastleLevel = _castleLevel;
                var oldCastleLevel = curCastleModel.level;
                var oldCastleArmor = _castleLevel.armor;
                _restoreTutorial = () =>
                {
                    tutorialCastleModel.level = oldCastleLevel;
                    tutorialCastleLevel.armor = oldCastleArmor;
                    GameDataManager.GetInstance().playerData._playerdata.mainHero = oldMainHeroId;
                };
                curCastleModel.level = 10;
                _castleLevel.armor = 500;
                listSupportHero = CastleManager.GetInstance().GetListSupportHeroTutorial();
                foreach (int i in listSupportHero.Keys)
                {
                    CharacterModel supportModel = listSupportHero[i];
                    var oldSupportLevel = supportModel.level;
                    _restoreTutorial += () => supportModel.level = oldSupportLevel;
                    listSupportHero[i].level = 25;
                }

                CharacterModel mainHeroModel = GameDataManager.GetInstance().GetMainHero();
                var oldHeroLevel = mainHeroModel.level;
                var oldEvolutionLevel = mainHeroModel.evolutionLevel;
                var oldSkillLevel0 = mainHeroModel.skillList[0].level;
                var oldSkillLevel1 = mainHeroModel.skillList[1].level;
                var oldSkillLevel2 = mainHeroModel.skillList[2].level;
                _restoreTutorial += () =>
                {
                    mainHeroModel.level = oldHeroLevel;
                    mainHeroModel.evolutionLevel = oldEvolutionLevel;
                    mainHeroModel.skillList[0].level = oldSkillLevel0;
                    mainHeroModel.skillList[1].level = oldSkillLevel1;
                    mainHeroModel.skillList[2].level = oldSkillLevel2;
                    GameDataManager.GetInstance().playerData._mainHeroData.SetHeroModel(mainHeroModel);
                };
                mainHeroModel.level = 35;
                mainHeroModel.evolutionLevel = 3;
                mainHeroModel.skillList[0].level = 40;
                mainHeroModel.skillList[1].level = 30;
                mainHeroModel.skillList[2].level = 40;
                GameDataManager.GetInstance().playerData._mainHeroData.SetHeroModel(mainHeroModel);

                _mainHeroData = GameDataManager.GetInstance().playerData._mainHeroData;
                supportBlood = 0;
                StartCoroutine(LoadHero());
            }
            else
            {
                CharacterModel mainHeroModel = GameDataManager.GetInstance().GetMainHero();
                GameDataManager.GetInstance().playerData._mainHeroData.SetHeroModel(mainHeroModel);
                // level is 1-based, so level 1 reads entry 0.
                _castleLevel = curCastleModel.listLevelUp[curCastleModel.level - 1];

                listSupportHero = CastleManager.GetInstance().GetListSupportHero();
                _mainHeroData = GameDataManager.GetInstance().playerData._mainHeroData;
                supportBlood = 0;
                StartCoroutine(LoadHero());
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Regen stops while the game is paused or over.
            if (GamePlayController.GetInstance().gameStatus != GameStatus.Play) return;

            counterTime += Time.deltaTime;
            // counterTime is reset to 0 rather than reduced by 1, so the part of a frame beyond
            // the full second is dropped and ticks can run slightly slower than once per second.
            if (counterTime >= 1)
            {
                counterTime = 0;
                curBlood += _castleLevel.regain + regainBuff + _additionRegenHP;
                if (curBlood > maxCastleBlood)
                    curBlood = maxCastleBlood;

                lblBlood.text = Mathf.Round(curBlood) + "";
                imgHeath.fillAmount = curBlood / blood;
                // The shield triggers once per battle, at castle level 4 or higher, when health
                // drops to 40% of the maximum or lower, for example to 400 or less out of 1000.
                if (castleShield != null && curCastleModel.level >= 4)
                {
                    if (curBlood <= maxCastleBlood * 0.4f && !isUsedShield)
                    {
                        isUsedShield = true;
                        StartCoroutine(UsedShield());
                    }
                }
            }
        }
        /// <summary>
        /// Hits enemies in a 12 by 2 box at the larva object once per second while the castle is
        /// alive. The factor passed is percentDame / 100, so level 8 sends 0.003, level 9 sends
        /// 0.006 and level 10 sends 0.01; any other level sends 0.
        /// </summary>
        IEnumerator LarvaTrap()
        {
            while (curBlood > 0)
            {
                yield return new WaitForSeconds(1);
                // Only colliders on the layer named Enemy are returned, and the loop also requires
                // the Enemy tag and an Enemy component.
                Collider2D[] cols = Physics2D.OverlapBoxAll(castleLarva.transform.position, new Vector2(12, 2), 0f, 1 << LayerMask.NameToLayer("Enemy"));
                if (cols.Length != 0)
                {
                    float percentDame = 0;
                    if (curCastleModel.level == 8) percentDame = 0.3f;
                    else if (curCastleModel.level == 9) percentDame = 0.6f;
                    else if (curCastleModel.level == 10) percentDame = 1f;
                    for (int i = 0; i < cols.Length; i++)
                    {
                        if (cols[i].CompareTag("Enemy") && cols[i].gameObject.GetComponent<Enemy>() != null)
                        {
                            cols[i].gameObject.GetComponent<Enemy>().AttackByLarvaTrap(percentDame / 100f);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// isUsedShield makes the shield one-shot. shieldEffect is true while the shield is up and
        /// blocks both EnemyAttack overloads and DPS ticks.
        /// </summary>
        bool isUsedShield;
        bool shieldEffect;
        [SerializeField] GameObject castleShield;
        [SerializeField] GameObject castleLarva;
        IEnumerator UsedShield()
        {
            shieldEffect = true;
            castleShield.SetActive(true);
            // Lasts 2 seconds at level 4 and 0.5 seconds more per level above it, so 5 seconds at
            // level 10.
            yield return new WaitForSeconds(2 + (curCastleModel.level - 4) * 0.5f);
            shieldEffect = false;
            castleShield.SetActive(false);
        }
        public float GetCurCastleBlood()
        {
            return curBlood;
        }

        /// <summary>
        /// This also reassigns _castleLevel from the current level as a side effect. The result
        /// leaves out supportBlood, so it can be lower than maxCastleBlood.
        /// </summary>
        public float GetCastleBlood()
        {
            _castleLevel = curCastleModel.listLevelUp[curCastleModel.level - 1];
            return (_mainHeroData.GetHeroBlood() + _castleLevel.blood);
        }

        public bool IsCastleHPDown()
        {
            return (curBlood < maxCastleBlood);
        }
        IEnumerator larvaTrapIenumator;
        /// <summary>
        /// The 0.2 second wait delays health setup, so curBlood and blood stay 0 until this
        /// resumes.
        /// </summary>
        IEnumerator LoadHero()
        {
            yield return new WaitForSeconds(0.2f);
            if (listSupportHero.ContainsKey(1))
            {
                leftHero1.gameObject.SetActive(true);
                leftHero1.SetAlliesHero(listSupportHero[1]);
                supportBlood += (int)leftHero1.GetHeroDataModel().blood;
            }
            else
            {
                leftHero1.gameObject.SetActive(false);
            }

            if (listSupportHero.ContainsKey(2))
            {
                rightHero1.gameObject.SetActive(true);
                rightHero1.SetAlliesHero(listSupportHero[2]);
                supportBlood += (int)rightHero1.GetHeroDataModel().blood;
            }
            else
            {
                rightHero1.gameObject.SetActive(false);
            }

            if (listSupportHero.ContainsKey(3))
            {
                leftHero2.gameObject.SetActive(true);
                leftHero2.SetAlliesHero(listSupportHero[3]);
                supportBlood += (int)leftHero2.GetHeroDataModel().blood;
            }
            else
            {
                leftHero2.gameObject.SetActive(false);
            }

            if (listSupportHero.ContainsKey(4))
            {
                rightHero2.gameObject.SetActive(true);
                rightHero2.SetAlliesHero(listSupportHero[4]);
                supportBlood += (int)rightHero2.GetHeroDataModel().blood;
            }
            else
            {
                rightHero2.gameObject.SetActive(false);
            }
            // blood is set to the hero's blood and then replaced by the full total, so blood,
            // maxCastleBlood and curBlood all start equal. For example, hero 800, castle 500 and
            // allies 300 give 1600.
            mainHero.SetMainHero(GameDataManager.GetInstance().GetMainHero());
            blood = _mainHeroData.GetHeroBlood();
            curBlood = _mainHeroData.GetHeroBlood() + _castleLevel.blood + supportBlood;
            blood = curBlood;
            maxCastleBlood = curBlood;
            castleArmor = _mainHeroData.GetHeroArmor() + _castleLevel.armor;
            lblBlood.text = curBlood + "";
            imgHeath.fillAmount = curBlood / blood;
            // The larva trap is only started at castle level 8 or higher, and only when a larva
            // object is assigned.
            if (curCastleModel.level >= 8 && castleLarva != null)
            {
                larvaTrapIenumator = LarvaTrap();
                StartCoroutine(larvaTrapIenumator);
                castleLarva.SetActive(true);
            }
        }
        /// <summary>
        /// Takes a bullet's damage, raises it by the enemy damage buff percentage, then divides by
        /// 1 + 0.005 times the total armor. For example, 100 damage with a 20% buff gives 120, and
        /// with 200 armor that is divided by 2 to give 60. The bullet can also stun every hero and
        /// start damage over time.
        /// </summary>
        public void EnemyAttack(ThornBullet _enemyBullet)
        {
            if (_imortalMode) return;
            if (shieldEffect)
            {
                return;
            }
            float dame = 0;
            dame = _enemyBullet.damage;
            dame += _enemyBullet.damage * EnemyBulf.GetInstance().damageBulf / 100;
            dame = dame / (1 + 0.005f * (this.castleArmor + armorBulf));
            curBlood -= dame;
            SoundManager.GetInstance().PlaySoundCastleAttack();
            // Tutorial health never drops below 100 from a hit, so the tutorial cannot be lost
            // this way.
            if (curBlood < 100 && isTutorial)
            {
                curBlood = 100;
            }
            // Game over only fires while the game is playing and has not already ended; the second
            // check clamps negative health in every other case.
            if (curBlood < 0 && !isGameOver && GamePlayController.GetInstance().gameStatus == GameStatus.Play)
            {
                curBlood = 0;
                GamePlayController.GetInstance().gameStatus = GameStatus.GameOver;
                GamePopupInGameController.GetInstance().ShowPopupLose();
                isGameOver = true;
            }
            if (curBlood < 0)
                curBlood = 0;
            lblBlood.text = Mathf.Round(curBlood) + "";
            imgHeath.fillAmount = curBlood / blood;

            if (_enemyBullet.stun > 0)
            {
                StunAllHero(_enemyBullet.stun);
            }

            if (_enemyBullet.dpsDamage > 0 && _enemyBullet.dpsTime > 0)
            {
                CastleDPSDamage(_enemyBullet.dpsDamage, _enemyBullet.dpsTime);
            }

            ProCamera2DShake.Instance.Shake("CastleTakeHitPreset");
            // The flag stops overlapping tweens. The image snaps to the default colour, fades to
            // the hit colour, fades back, then hides and clears the flag.
            if (!_isCastleBlinking)
            {
                _isCastleBlinking = true;
                if (!_imgCastleTakeDmg.enabled)
                {
                    _imgCastleTakeDmg.enabled = true;
                }
                _imgCastleTakeDmg.DOColor(GamePlayController.GetInstance()._colorSettings._castleTakeDmgDefaultColor, 0f);
                _imgCastleTakeDmg.DOColor(
                    GamePlayController.GetInstance()._colorSettings._castleTakeDmgHitColor, _timeCastleToHitColor)
                    .SetEase(_easeCastleToHit)
                    .OnComplete(() =>
                {
                    _imgCastleTakeDmg.DOColor(GamePlayController.GetInstance()._colorSettings._castleTakeDmgDefaultColor, _timeCastleToDefaultColor)
                        .SetEase(_easeCastleToDefault)
                        .OnComplete(() =>
                    {
                        _imgCastleTakeDmg.enabled = false;
                        _isCastleBlinking = false;
                    });
                });
            }
        }

        /// <summary>
        /// Same reduction as the bullet overload, with an optional stun and no damage over time.
        /// Here the blink starts before the game-over check, and that check also hides the warning
        /// image.
        /// </summary>
        public void EnemyAttack(float damage, float stun = 0)
        {
            if (_imortalMode) return;
            if (shieldEffect)
            {
                return;
            }
            damage += damage * EnemyBulf.GetInstance().damageBulf / 100;
            damage = damage / (1 + 0.005f * (this.castleArmor + armorBulf));
            curBlood -= damage;
            SoundManager.GetInstance().PlaySoundCastleAttack();
            if (curBlood < 100 && isTutorial)
            {
                curBlood = 100;
            }
            ProCamera2DShake.Instance.Shake("CastleTakeHitPreset");
            if (!_isCastleBlinking)
            {
                _isCastleBlinking = true;
                if (!_imgCastleTakeDmg.enabled)
                {
                    _imgCastleTakeDmg.enabled = true;
                }
                _imgCastleTakeDmg.DOColor(GamePlayController.GetInstance()._colorSettings._castleTakeDmgDefaultColor, 0f);
                _imgCastleTakeDmg.DOColor(
                    GamePlayController.GetInstance()._colorSettings._castleTakeDmgHitColor, _timeCastleToHitColor)
                    .SetEase(_easeCastleToHit)
                    .OnComplete(() =>
                {
                    _imgCastleTakeDmg.DOColor(GamePlayController.GetInstance()._colorSettings._castleTakeDmgDefaultColor, _timeCastleToDefaultColor)
                        .SetEase(_easeCastleToDefault)
                        .OnComplete(() =>
                        {
                            _imgCastleTakeDmg.enabled = false;
                            _isCastleBlinking = false;
                        });
                });
            }
            if (curBlood < 0 && !isGameOver && GamePlayController.GetInstance().gameStatus == GameStatus.Play)
            {
                curBlood = 0;
                ResetWarningImage();
                GamePlayController.GetInstance().gameStatus = GameStatus.GameOver;
                GamePopupInGameController.GetInstance().ShowPopupLose();
                isGameOver = true;
            }
            if (curBlood < 0)
                curBlood = 0;
            lblBlood.text = Mathf.Round(curBlood) + "";
            imgHeath.fillAmount = curBlood / blood;

            if (stun > 0)
            {
                StunAllHero(stun);
            }
        }
        /// <summary>
        /// Hides the hit overlay and snaps its colour back. A tween already running still clears
        /// _isCastleBlinking when it completes.
        /// </summary>
        public void ResetWarningImage()
        {
            _imgCastleTakeDmg.enabled = false;
            _imgCastleTakeDmg.DOColor(GamePlayController.GetInstance()._colorSettings._castleTakeDmgDefaultColor, 0f);
        }

        /// <summary>
        /// Only occupied slots receive the buff, using the same key-to-slot mapping as LoadHero.
        /// </summary>
        public void SetBuffForAllies(SkillModel skill)
        {
            if (listSupportHero.ContainsKey(1))
            {
                leftHero1.BulfFromMainHeroSkill(skill);
            }

            if (listSupportHero.ContainsKey(2))
            {
                rightHero1.BulfFromMainHeroSkill(skill);
            }

            if (listSupportHero.ContainsKey(3))
            {
                leftHero2.BulfFromMainHeroSkill(skill);
            }

            if (listSupportHero.ContainsKey(4))
            {
                rightHero2.BulfFromMainHeroSkill(skill);
            }
        }

        public void BulfFromAlly(SkillModel skill)
        {
            // Allies cannot buff the main hero in the tutorial.
            if (!isTutorial)
                mainHero.BulfFromAlly(skill);
        }
        /// <summary>
        /// Regen is a flat value plus a percentage of the caster's damage, both scaled by skill
        /// level. For example, a flat 5 with 1 per level at level 3 gives 7; 10% plus 2% per level
        /// at level 3 gives 14%, which against 500 damage adds 70, for 77 in total. Armor scales
        /// the same way.
        /// </summary>
        public void UsedSkillSupport(SkillModel skill, HeroDataModel heroData)
        {
            float regainValue = 0f;
            if (skill.regainBulf > 0)
            {
                regainValue = skill.regainBulf + (skill.level - 1) * skill.lvUpRegainBulf;
            }

            if (skill.regainBulfPercent > 0)
            {
                regainValue += ((skill.regainBulfPercent + (skill.level - 1) * skill.lvUpRegainBulfPecent) * heroData.damage / 100);
            }

            float armor = skill.armorBulf + (skill.level - 1) * skill.lvUpArmorBulf;
            // A new buff replaces the current values instead of stacking, and restarts the timer
            // with this hero's duration.
            if (regainValue > 0f || armor > 0f)
            {
                armorBulf = armor;
                regainBuff = regainValue;
                if (skillBulfEnumerator != null)
                {
                    StopCoroutine(skillBulfEnumerator);
                }

                skillBulfEnumerator = UsedSkillBulf(heroData);
                StartCoroutine(skillBulfEnumerator);
            }
        }

        public void IncreaseAdditionRegenHP(float value)
        {
            _additionRegenHP = value;
        }

        public void RemoveAdditionRegenHP()
        {
            _additionRegenHP = 0;
        }

        public void TiedUpHero(float time)
        {
            mainHero.TiedUpHero(time);
        }
        #region Bulf
        IEnumerator UsedSkillBulf(HeroDataModel _skillBulf)
        {
            yield return new WaitForSeconds(_skillBulf.duration);
            regainBuff = 0;
            armorBulf = 0;
        }
        /// <summary>
        /// The main hero is always stunned; each ally is stunned only if its slot is filled.
        /// </summary>
        public void StunAllHero(float time)
        {
            mainHero.StunHero(time);
            if (listSupportHero.ContainsKey(1))
            {
                leftHero1.StunHero(time);
            }

            if (listSupportHero.ContainsKey(2))
            {
                rightHero1.StunHero(time);
            }

            if (listSupportHero.ContainsKey(3))
            {
                leftHero2.StunHero(time);
            }

            if (listSupportHero.ContainsKey(4))
            {
                rightHero2.StunHero(time);
            }
        }
        void CastleDPSDamage(float damage, float time)
        {
            StartCoroutine(DPSDamage(damage, time));
        }
        /// <summary>
        /// Deals the same flat damage each second, with no armor reduction. Because the loop runs
        /// while time is 0 or more, a time of 3 gives four ticks. Time only counts down while
        /// playing, so a pause lengthens the effect, and a shielded tick still counts without doing
        /// damage.
        /// </summary>
        IEnumerator DPSDamage(float damage, float time)
        {
            while (time >= 0)
            {
                yield return new WaitForSeconds(1);
                if (!isGameOver && GamePlayController.GetInstance().gameStatus == GameStatus.Play)
                {
                    if (!shieldEffect)
                    {
                        curBlood -= damage;
                    }
                    time--;
                }
                // Reaching 0 ends the DoT early and, outside the tutorial, ends the game.
                if (curBlood <= 0 && !isTutorial && !isGameOver && GamePlayController.GetInstance().gameStatus == GameStatus.Play)
                {
                    curBlood = 0;
                    time = -1;
                    ResetWarningImage();
                    GamePlayController.GetInstance().gameStatus = GameStatus.GameOver;
                    GamePopupInGameController.GetInstance().ShowPopupLose();
                    isGameOver = true;
                }
                // Negative health ends this effect and clamps to 0, including in the tutorial,
                // where no game over is raised.
                if (curBlood < 0)
                {
                    curBlood = 0;
                    time = -1;
                }
                lblBlood.text = Mathf.Round(curBlood) + "";
                imgHeath.fillAmount = curBlood / blood;

            }
        }
        #endregion

        /// <summary>
        /// Percentage of the starting total, so 400 out of 1600 gives 25. Because blood is 0 until
        /// LoadHero runs, an earlier call divides by zero.
        /// </summary>
        public float GetBloodPecent()
        {
            return ((curBlood / blood) * 100f);
        }
    }
}
