/*
 * Drives the main hero in play. It picks a shot direction from a held touch or an auto-targeted
 * enemy, times the attack and skill animations, and applies stat buffs. SetMainHero must run
 * first, because it fills CurHero, the stat models and shootInterval, which Update, Attack and the
 * buff methods all read. AttachNormal only plays the attack animation and stores attackDirection;
 * SpinAttackEndEvent later spawns the bullet or triggers the passive. Attacks and skills share one
 * pending return-to-idle coroutine, and every buff changes _heroDataModel and recomputes
 * shootInterval as 1 / atkRate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Solrezo.Base.Extensions;
using Solrezo.DK.Hero;
using solrezo.BaseController;
using solrezo.bullet;
using solrezo.Character;
using solrezo.Items;
using PathologicalGames;
using Spine.Unity;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace solrezo.hero
{
    public class MainHeroIngameController : MonoBehaviour
    {

        [SerializeField] private List<HeroEventDetail> listHeroEventdetail = new List<HeroEventDetail>();
        
        /// <summary>
        /// TiedUp blocks both hold-to-fire in Update and auto Attack. TiedUpHero and StunHero set
        /// it, and their timers restore Normal.
        /// </summary>
        [Space(10)]
        [Header("Player States")]
        [SerializeField]
        private MainHeroStatus _curHeroStatus = MainHeroStatus.Normal;

        [HideInInspector]
        public CharacterModel CurHero;
        

        public GameObject bulletPrefab;

        /// <summary>
        /// These flags are read by the UsedSkill methods and the getters; nothing in this class
        /// assigns them.
        /// </summary>
        [SerializeField] 
        private bool skill1Ready = true;
        [SerializeField] 
        private bool skill2Ready = true;
        [SerializeField] 
        private bool skill3Ready = true;

        public Transform _transform;

        public Transform bulletStartPos;

        public Transform heroPointLookUp;

        [Space(10)]
        [SerializeField] protected float shootInterval = 0.5f;
 

        public Vector3 originalCameraPosition;

        /// <summary>
        /// Half-range of the vertical jitter that CameraShake adds on each call.
        /// </summary>
        [HideInInspector]
        public float shakeAmt;

        [Header("Buff/Debuff")]
        [SerializeField] 
        private List<SkillModel> _listBuffSkill = new List<SkillModel>();

        [SerializeField]
        private Dictionary<string, SkillModel> _currentBuffSkills = new Dictionary<string, SkillModel>();
        
        /// <summary>
        /// Pool that subclasses use for extra spawns. It is hidden in the inspector, so it must be
        /// assigned from outside this class.
        /// </summary>
        [HideInInspector]
        public PathologicalGames.SpawnPool _spawnPoolBullet;

        [Header("Animation Settings")]
        [SerializeField]
        private SkeletonAnimation skeletonAnimation;

        [SerializeField]
        protected AnimationReferenceAsset _atk1Asset;

        [SerializeField]
        protected AnimationReferenceAsset _atk2Asset;

        [SerializeField]
        protected AnimationReferenceAsset _idleAsset;

        [SerializeField]
        protected AnimationReferenceAsset _skill1Asset;

        [SerializeField]
        protected AnimationReferenceAsset _skill2Asset;

        [SerializeField]
        protected AnimationReferenceAsset _skill3Asset;

        /// <summary>
        /// True while a skill animation plays. AttachNormal refuses to shoot until the idle
        /// callback clears it.
        /// </summary>
        [SerializeField]
        private bool isUsedSkill=false;

        /// <summary>
        /// Marks that _SkillBulfData is currently added into _heroDataModel, so a replacement must
        /// subtract it first.
        /// </summary>
        [SerializeField]
        private bool isUsedBulfSkill=false;

        /// <summary>
        /// AttachNormal raises this once per attack, and it is reset when the after-X-shots passive
        /// fires.
        /// </summary>
        [SerializeField]protected int _passiveTurnCount = 0;
        
        public Transform[] starObj;
        
        public Transform starParent;

        /// <summary>
        /// Seconds since the last attack or skill; Update uses it to recentre the aim point.
        /// </summary>
        protected float _idleTime;

        /// <summary>
        /// One cooldown timestamp shared by hold fire and auto Attack.
        /// </summary>
        private float lastShootTime;

        private float currentTime;



        public bool GetUsingSkilState()
        {
            return isUsedSkill;
        }

        public bool GetSkill3State()
        {
            return skill3Ready;
        }

        public bool GetSkill2State()
        {
            return skill2Ready;
        }

        public bool GetSkill1State()
        {
            return skill1Ready;
        }

        [Space(10)]
        [SerializeField]
        private GameObject tiedUpObj;

        [SerializeField]
        private GameObject stunObj;

        private Camera mainCamera;

        private int _weaponId;
        private int curWepon = 0;

        private InGameAreaClick _inGameArea;

        /// <summary>
        /// The running timed stat buff from UsedSkillBulf, kept so that a new buff can stop it.
        /// </summary>
        protected IEnumerator skillBulfEnumerator = null;

        /// <summary>
        /// The single pending return to idle, shared by normal attacks and all skills. Each new
        /// action stops the previous one, so an older timer cannot cut the new animation short.
        /// </summary>
        protected IEnumerator changeIdleEnumerator = null;

        protected Vector2 attackDirection;

        /// <summary>
        /// _heroData holds the raw hero stats. _heroDataModel is the derived model passed to
        /// bullets, which the buffs add to and subtract from.
        /// </summary>
        protected HeroData _heroData = new HeroData();

        protected HeroDataModel _heroDataModel = new HeroDataModel();

        protected HeroDataModel _SkillBulfData = new HeroDataModel();

        [Header("Skill Data")]
        [SerializeField]
        private HeroDataModel _skill1Data = new HeroDataModel();

        [SerializeField]
        private HeroDataModel _skill2Data = new HeroDataModel();

        [SerializeField]
        private HeroDataModel _skill3Data = new HeroDataModel();

        private HeroWeaponManager _weaponManager;

        private bool isAttack;

        private SkillModel bulfSkill;

        private void Awake()
        {
            _weaponManager = GetComponent<HeroWeaponManager>();
        }

        void Start()
        {
            mainCamera = Camera.main;
            // Captured once here; StopShaking returns the camera to this position.
            originalCameraPosition = mainCamera.transform.position;
            _inGameArea = InGameAreaClick.GetInstance();
            curWepon = _weaponId;
        }

        void Update()
        {
            // After more than 3 s without an attack, the aim point is tweened back to local (0, 2)
            // over 0.1 s.
            _idleTime += Time.deltaTime;
            if (_idleTime > 3 && heroPointLookUp != null)
            {
                LeanTween.moveLocal(heroPointLookUp.gameObject, new Vector2(0, 2), .1f);
                _idleTime = 0;
            }

            if (curWepon != _weaponId)
            {
                curWepon = _weaponId;
            }

            // Hold-to-fire path: while the play area is held, the hero fires toward the first
            // touch, waiting 0.1 s longer between shots than auto Attack does.
            if (InGameAreaClick.GetInstance() != null && InGameAreaClick.GetInstance().isHoldDown &&
                _curHeroStatus != MainHeroStatus.TiedUp)
            {
                if (Input.touchCount > 0)
                {
                    currentTime = Time.time;
                    if (currentTime - lastShootTime > shootInterval + .1f)
                    {
                        Touch myTouch = Input.touches[0];
                        lastShootTime = currentTime;
                        Vector2 shootDirection =
                            Camera.main.ScreenToWorldPoint(myTouch.position);

                        // The aim point is kept at y >= -2, but the bullet direction below uses
                        // the unclamped touch position.
                        if (shootDirection.y < -2f)
                        {
                            shootDirection.y = -2f;
                        }

                        if (heroPointLookUp != null)
                        {
                            heroPointLookUp.position = shootDirection;
                        }

                        // This is a Vector3 difference, and z is dropped when it converts to
                        // Vector2 for AttachNormal.
                        var bulletDirection =
                            (Camera.main.ScreenToWorldPoint(myTouch.position) - bulletStartPos.position);

                        AttachNormal(bulletDirection);
                    }
                }
            }
        }

        /// <summary>
        /// timeScale and loop are set before AnimationName, so the animation started by the name
        /// change uses them.
        /// </summary>
        protected virtual void SetAnimation(string aniName, float timeScale = 1, bool loop = false)
        {
            if (skeletonAnimation == null)
            {
                return;
            }

            skeletonAnimation.timeScale = timeScale;
            skeletonAnimation.loop = loop;
            skeletonAnimation.AnimationName = aniName;
        }

        protected MainHeroStatus CurHeroStatus
        {
            get { return _curHeroStatus; }
            set { _curHeroStatus = value; }
        }

        /// <summary>
        /// Refreshes the three cached skill data models from skillList[0..2] and applies any
        /// learned passives. skillList must hold at least three entries.
        /// </summary>
        protected void UpdateSkillData()
        {
            var hero = GetCurHero();
         
            var skill1 = hero.skillList[0];
            if (skill1 != null)
            {
                _skill1Data.GetDataFromSkill(skill1, hero);
                if (hero.CheckLearnSkill(0))
                {
                    // Unlike skills 2 and 3, the first skill's passive also requires the hero
                    // level to exceed the skill's characterLevel.
                    if (skill1.Kind == SkillKind.Passive && skill1.characterLevel<hero.level)
                    {
                        UsedPassiveSkill(skill1);    
                    }
                }
            }
            
            var skill2 = hero.skillList[1];
            if (skill2 != null)
            {
                _skill2Data.GetDataFromSkill(skill2, hero);
                if (hero.CheckLearnSkill(1) && skill2.Kind == SkillKind.Passive)
                {
                    UsedPassiveSkill(skill2);    
                }
            }

            var skill3 = hero.skillList[2];
            if (skill3 != null)
            {
                _skill3Data.GetDataFromSkill(skill3, hero);
                if (hero.CheckLearnSkill(2))
                {
                    if (skill3.Kind == SkillKind.Passive )
                    {
                        UsedPassiveSkill(skill3);    
                    }
                }
            }
        }

        /// <summary>
        /// The index is 1-based for skills 1 to 3: 0 or less also returns skill 1, and anything
        /// above 2 returns skill 3.
        /// </summary>
        protected HeroDataModel GetSkillData(int skillIndex)
        {
            if (skillIndex <= 1)
            {
                return _skill1Data;
            }

            if (skillIndex == 2)
            {
                return _skill2Data;
            }

            return _skill3Data;
        }

        /// <summary>
        /// Auto-target path, which fires only while the play area is not held.
        /// </summary>
        public void Attack(Vector2 direction, GameObject enemy)
        {
            _idleTime = 0;
            if (!InGameAreaClick.GetInstance().isHoldDown && _curHeroStatus != MainHeroStatus.TiedUp)
            {
                currentTime = Time.time;
                if (currentTime - lastShootTime > shootInterval)
                {
                    lastShootTime = currentTime;

                    // The aim point is clamped to y >= -2.5 and the bullet target to y >= -6. An
                    // enemy at y -7 puts the aim at -2.5 and the bullet target at -6.
                    Vector2 shootDirection = enemy.transform.position;
                    if (shootDirection.y < -2.5f)
                    {
                        shootDirection.y = -2.5f;
                    }

                    if (heroPointLookUp != null)
                    {
                        heroPointLookUp.position = shootDirection;
                    }

                    var enemyPos = enemy.transform.position;
                    if (enemyPos.y < -6)
                    {
                        enemyPos = new Vector3(enemyPos.x, -6, enemyPos.z);
                    }
                
                    var bulletDirection =
                        (enemyPos - bulletStartPos.position);

                    AttachNormal(bulletDirection);
                }
            }
            else
            {
                // While the area is held or the hero is tied up, the timestamp keeps advancing, so
                // auto fire waits a full interval after either ends.
                lastShootTime = Time.time;
            }
        }

        public CharacterModel GetCurHero()
        {
            return CurHero;
        }

        /// <summary>
        /// Must run before any attack. It sets CurHero, the stat models, shootInterval and the
        /// skill data, then equips the weapon 0.5 s later.
        /// </summary>
        public void SetMainHero(CharacterModel hero)
        {
            if (starParent != null)
            {
                // Level 1 or below hides the whole star row.
                if (hero.evolutionLevel > 1)
                {
                    // Stars sit at xPos + (i+1)*spacing, centred on the parent. Level 2 gives
                    // -0.25 and 0.25, level 3 gives -0.5, 0 and 0.5, and level 4 runs from -0.75
                    // to 0.75 in steps of 0.5.
                    var spacing = 0f;
                    var xPos = 0f;
                    switch (hero.evolutionLevel)
                    {
                        case 1:
                            spacing = 0f;
                            xPos = 0f;
                            break;
                        case 2:
                            spacing = .5f;
                            xPos = -.75f;
                            break;
                        case 3:
                            spacing = .5f;
                            xPos = -1f;
                            break;
                        case 4:
                            spacing = .5f;
                            xPos = -1.25f;
                            break;
                    }

                    for (var i = 0; i < hero.evolutionLevel; i++)
                    {
                        starObj[i].gameObject.SetActive(true);
                        starObj[i].localPosition = new Vector3(xPos + ((i + 1) * spacing), 0, 0);
                    }

                    for (var i = hero.evolutionLevel; i < starObj.Length; i++)
                    {
                        starObj[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    starParent.gameObject.SetActive(false);
                }
            }

            _heroData.SetHeroModel(hero);
            _heroDataModel.GetHeroData(_heroData);
            CurHero = hero;
            // An atkRate of 1.25, for example, gives 0.8 s between shots.
            shootInterval = 1 / _heroDataModel.atkRate;
            Debug.Log("Hero shootInterval: " + shootInterval);
            _weaponId = _heroData.weaponID;
            curWepon = _weaponId;
            UpdateSkillData();
            // The weapon is equipped through a 0.5 s delayed coroutine rather than immediately.
            PlayCoroutine(.5f, UpdateWeapon);
        }

        #region Animation

        /// <summary>
        /// Fires the shot for the latest attack, using the attackDirection that AttachNormal
        /// stored.
        /// </summary>
        public virtual void SpinAttackEndEvent()
        {
            // With ValueToActive 3, the passive replaces the normal bullet once the count reaches
            // 4, and counting then restarts at 0.
            if (CurHero.Passive.ActiveType == Solrezo.Character.CharacterPassive.PasiveActiveType.AfterXShootTurn &&
                _passiveTurnCount >= CurHero.Passive.ValueToActive + 1)
            {
                DoPassive();
                _passiveTurnCount = 0;
            }
            else
            {
                // The bullet comes from the pool named Bullet. It is aimed with the stored
                // direction at the hero's bullet speed and receives the current model, including
                // any active buffs.
                var bulletControl = PoolManager.Pools["Bullet"].Spawn(bulletPrefab,
                    bulletStartPos.position, Quaternion.identity).gameObject.GetComponent<BulletPlayerNormal>();

                bulletControl.SetDirectionWithSpeed(attackDirection, _heroData.GetBulletSpeed());
                bulletControl.SetHeroDataModel(_heroDataModel);
                bulletControl.gameObject.SetActive(true);
                SoundManager.GetInstance().PlaySoundShoot(CurHero, transform);
            }
        }

        /// <summary>
        /// Plays one attack animation sized to the shot cadence and schedules the return to idle;
        /// no bullet is created here.
        /// </summary>
        public void AttachNormal(Vector2 direction)
        {
            if (isUsedSkill) return;
            attackDirection = direction;
            _idleTime = 0;

            var attackDuaration = _atk1Asset.Animation.duration;

            float delayTime;
            float attackSpeed = 1f;
            SetAnimation(_idleAsset.Animation.name, 1f, true);
            // With a 0.6 s clip and a 0.5 s interval, the speed is 0.6/(0.5/1.2) = 1.44, and idle
            // returns after 0.5 s. With a 1 s interval, the speed stays 1 and idle follows after
            // 0.6 s.
            if (shootInterval > attackDuaration)
            {
                delayTime = attackDuaration;
            }
            else
            {
                attackSpeed = attackDuaration/(shootInterval/1.2f);
                delayTime = shootInterval;
            }
            
            // Playback speed is capped at 30.
            SetAnimation(_atk1Asset.Animation.name, attackSpeed>30?30:attackSpeed , false);
            // Counted per attack and read by SpinAttackEndEvent for the after-X-shots passive.
            _passiveTurnCount++;
            if (changeIdleEnumerator != null)
            {
                StopCoroutine(changeIdleEnumerator);
            }

            changeIdleEnumerator = PlayCoroutine2(delayTime, () =>
            {
                SetAnimation(_idleAsset.Animation.name, 1f, true);
                changeIdleEnumerator = null;
            });
            
            StartCoroutine(changeIdleEnumerator);

        }

        public virtual void DoPassive()
        {
            
        }

        /// <summary>
        /// Runs the action after delayTime seconds as a coroutine on this component, so it stops if
        /// the GameObject is disabled.
        /// </summary>
        public void PlayCoroutine(float delayTime, Action action)
        {
            StartCoroutine(PlayCoroutine2(delayTime, action));
        }

        /// <summary>
        /// The enumerator is returned unstarted, so callers can keep it and stop it later.
        /// </summary>
        public IEnumerator PlayCoroutine2(float delayTime, Action action)
        {
            yield return new WaitForSeconds(delayTime);
            action.Invoke();
        }


        /// <summary>
        /// Same animation path as the base UsedSkill1, but with no skill1Ready check and no
        /// direction.
        /// </summary>
        public void UsedSkill1Anim()
        {
            _idleTime = 0;

            isUsedSkill = true;
            
            SetAnimation(_skill1Asset.Animation.name, 1f, false);
            if (changeIdleEnumerator != null)
            {
                StopCoroutine(changeIdleEnumerator);
            }

            // Idle and isUsedSkill are restored after the clip's Duration, unless another action
            // replaces this timer first.
            changeIdleEnumerator = PlayCoroutine2(_skill1Asset.Animation.Duration, () =>
            {
                SetAnimation(_idleAsset.Animation.name, 1f, true);
                isUsedSkill = false;
                changeIdleEnumerator = null;
            });
            
            StartCoroutine(changeIdleEnumerator);

        }
        
        public virtual void UsedSkill1(Vector2 direction)
        {
            if (!skill1Ready) return;
            _idleTime = 0;

            isUsedSkill = true;
            
            SetAnimation(_skill1Asset.Animation.name, 1f, false);
            if (changeIdleEnumerator != null)
            {
                StopCoroutine(changeIdleEnumerator);
            }

            changeIdleEnumerator = PlayCoroutine2(_skill1Asset.Animation.Duration, () =>
            {
                SetAnimation(_idleAsset.Animation.name, 1f, true);
                isUsedSkill = false;
                changeIdleEnumerator = null;
            });
            
            StartCoroutine(changeIdleEnumerator);
        }

        public virtual void UsedSkill2()
        {
            if (!skill2Ready) return;
            _idleTime = 0;

            isUsedSkill = true;

            SetAnimation(_skill2Asset.Animation.name, 1f, false);
            if (changeIdleEnumerator != null)
            {
                StopCoroutine(changeIdleEnumerator);
            }

            changeIdleEnumerator = PlayCoroutine2(_skill2Asset.Animation.Duration, () =>
            {
                SetAnimation(_idleAsset.Animation.name, 1f, true);
                isUsedSkill = false;
                changeIdleEnumerator = null;
            });
            
            StartCoroutine(changeIdleEnumerator);
        }
        
        /// <summary>
        /// Applies stat buffs from non-active skills that target the hero. Aura, Line, CycleAoe and
        /// AOEBuyTime do nothing here, and any unlisted type throws.
        /// </summary>
        public virtual void UsedPassiveSkill(SkillModel skill)
        {
            if (skill.Kind == SkillKind.Active)
                return;
            if (skill.targetType == SkillTarget.Hero)
            {
                switch (skill.skillTypes)
                {
                    case SkillType.Aura:
                        break;

                    case SkillType.Line:
                        break;

                    case SkillType.CycleAoe:
                        break;

                    // BulfAll also spreads the buff to allies through the castle, while BulfOne
                    // changes only this hero.
                    case SkillType.BulfAll:
                        TakeBuff(skill);
                        // shootInterval is recomputed after each stat change, so an attack-speed
                        // buff applies from the next shot.
                        _heroDataModel.AddBulfFromSkill(skill);
                        shootInterval = 1 / _heroDataModel.atkRate;
                        // Timed buffs are undone after their duaration by RemoveBulfActive.
                        if (skill.Kind == SkillKind.BuffInTime)
                        {
                            StartCoroutine(RemoveBulfActive(skill));
                        }
                        CastleIngameController.GetInstance().SetBuffForAllies(skill);

                        break;

                    case SkillType.BulfOne:
                        TakeBuff(skill);
                        _heroDataModel.AddBulfFromSkill(skill);

                        if (skill.Kind == SkillKind.BuffInTime)
                        {
                            StartCoroutine(RemoveBulfActive(skill));
                        }

                        shootInterval = 1 / _heroDataModel.atkRate;

                        break;

                    case SkillType.AOEBuyTime:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Like the passive path, this recomputes shootInterval when the buff is applied and when
        /// it is removed.
        /// </summary>
        public void UsedSkillBulfActive(SkillModel skill)
        {
            TakeBuff(skill);
            _heroDataModel.AddBulfFromSkill(skill);
            shootInterval = 1 / _heroDataModel.atkRate;
            CastleIngameController.GetInstance().SetBuffForAllies(skill);
            if (skill.Kind == SkillKind.BuffInTime)
            {
                StartCoroutine(RemoveBulfActive(skill));
            }
        }

        /// <summary>
        /// Reverses one AddBulfFromSkill after the skill's duaration, then recomputes the interval
        /// from the reduced stats.
        /// </summary>
        private IEnumerator RemoveBulfActive(SkillModel _skill)
        {
            yield return new WaitForSeconds(_skill.duaration);
            _heroDataModel.RemoveBulfSkillActive(_skill);
            shootInterval = 1 / _heroDataModel.atkRate;
        }


        public virtual void UsedSkill3(Vector2 direction)
        {
            if (!skill3Ready) return;
            _idleTime = 0;

            isUsedSkill = true;
            SetAnimation(_skill3Asset.Animation.name, 1f, false);
            if (changeIdleEnumerator != null)
            {
                StopCoroutine(changeIdleEnumerator);
            }

            changeIdleEnumerator = PlayCoroutine2(_skill3Asset.Animation.Duration, () =>
            {
                SetAnimation(_idleAsset.Animation.name, 1f, true);
                isUsedSkill = false;
                changeIdleEnumerator = null;
            });
            
            StartCoroutine(changeIdleEnumerator);
        }

        #endregion


        /// <summary>
        /// Keeps at most one HeroDataModel buff at a time. The running timer is stopped and, if its
        /// buff is still applied, subtracted before the new buff is added.
        /// </summary>
        public void UsedSkillBulf(HeroDataModel skillBulf)
        {
            if (skillBulfEnumerator != null)
            {
                StopCoroutine(skillBulfEnumerator);
            }

            // isUsedBulfSkill is false once the old timer has finished, which prevents subtracting
            // the same buff twice.
            if (isUsedBulfSkill && _SkillBulfData!=null)
            {
                _heroDataModel.ReduceFromOther(_SkillBulfData);
            }

            _SkillBulfData = skillBulf;
            skillBulfEnumerator = UsedSkillBuflEnumerator(_SkillBulfData);
            StartCoroutine(skillBulfEnumerator);
        }

        /// <summary>
        /// Adds the buff, waits for its duration, then subtracts it. isUsedBulfSkill marks this
        /// window.
        /// </summary>
        IEnumerator UsedSkillBuflEnumerator(HeroDataModel skillBulf)
        {
            _heroDataModel.AdditionFromOther(skillBulf);
            isUsedBulfSkill = true;
            shootInterval = 1 / _heroDataModel.atkRate;
            Debug.LogError("shootInterval 1==>"+shootInterval);
            yield return new WaitForSeconds(skillBulf.duration);
            // _SkillBulfData still equals skillBulf here, because replacing the field also stops
            // this coroutine.
            _heroDataModel.ReduceFromOther(_SkillBulfData);
            isUsedBulfSkill = false;
            shootInterval = 1 / _heroDataModel.atkRate;
            Debug.LogError("shootInterval 2==>"+shootInterval);
        }

        /// <summary>
        /// Null skills are ignored; any other skill is passed to GamePlayController together with
        /// this hero's transform.
        /// </summary>
        public void TakeBuff(SkillModel skillInfo)
        {
            if (skillInfo == null)
                return;
            GamePlayController.GetInstance().MainHeroTakeBuff(transform,skillInfo);
        }


        /// <summary>
        /// Stun and tie-up both use the TiedUp status, so each blocks shooting. Each shows its own
        /// object until the timer restores Normal.
        /// </summary>
        public void TiedUpHero(float time)
        {
            _curHeroStatus = MainHeroStatus.TiedUp;
            tiedUpObj.SetActive(true);
            StartCoroutine(BreakTiedUp(time));
        }

        public void StunHero(float time)
        {
            _curHeroStatus = MainHeroStatus.TiedUp;
            stunObj.SetActive(true);
            StartCoroutine(EndStun(time));
        }
        
        /// <summary>
        /// Equips the first Weapon item's sprite, loaded from Resources after
        /// RemoveRedundantResourceLink, always with the Sword equip type. If there is no weapon
        /// item, nothing is equipped.
        /// </summary>
        private void UpdateWeapon()
        {
            if(_heroData == null) return;
            
            for (var i = 0; i < _heroData.listItems.Count; i++)
            {
                if (_heroData.listItems[i].itemType == ItemType.Weapon)
                {
                    var image = Resources.Load<Sprite>(_heroData.listItems[i].spritePath.RemoveRedundantResourceLink());

                    var equipAsset = new EquipAsset(EquipType.Sword, image);
                    
                    _weaponManager.Equip(equipAsset);
                    return;
                }
            }
        }

        private IEnumerator BreakTiedUp(float time)
        {
            yield return new WaitForSeconds(time);
            _curHeroStatus = MainHeroStatus.Normal;
            tiedUpObj.SetActive(false);
        }

        private IEnumerator EndStun(float time)
        {
            yield return new WaitForSeconds(time);
            _curHeroStatus = MainHeroStatus.Normal;
            stunObj.SetActive(false);
        }


        /// <summary>
        /// Shifts the camera's y from its current position by a random amount between -shakeAmt and
        /// shakeAmt, so repeated calls add up. With shakeAmt 0.2, each call moves it by at most
        /// 0.2.
        /// </summary>
        public void CameraShake()
        {
            if (shakeAmt > 0)
            {
                var newPos = Random.value * shakeAmt * 2 - shakeAmt;

                var cam_pos = mainCamera.transform.position;
                cam_pos.y += newPos;

                mainCamera.transform.position = cam_pos;
            }
        }

        /// <summary>
        /// CancelInvoke by name stops any CameraShake calls scheduled with Invoke or
        /// InvokeRepeating, and the camera then returns to the position captured in Start.
        /// </summary>
        public void StopShaking()
        {
            CancelInvoke("CameraShake");
            mainCamera.transform.position = originalCameraPosition;
        }
    }
}
