/*
 * Runs the life of one pooled enemy, from spawn through movement, castle attacks, damage and
 * death. SetEnemy loads stats from an EnemyModel, resets pooled visuals and starts walking through
 * MoveObject. Touching a Castle trigger starts a loop that attacks at the enemy's attack rate.
 * Each hit path applies a global damage debuff, an armor divisor built from stacked armor buffs
 * and the shield fraction, then either redraws the health bar or calls EnemyDie. Burn and poison
 * live as Debuff records in _listDebuff, which the UpdateEnumator coroutine advances in 0.1 s
 * steps.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using Solrezo.Base;
using Solrezo.Character;
using Solrezo.DK.BuffDebuff;
using solrezo.BaseController;
using solrezo.Character;
using solrezo.DataManager;
using solrezo.model;
using Spine.Unity;
using UnityEngine;
using Debug = UnityEngine.Debug;
namespace solrezo.enemy
{
    public partial class Enemy : MonoBehaviour
    {
        /// <summary>
        /// Listeners get the spawning enemy. SetEnemy raises OneEnemySpawning after stats and
        /// health are loaded.
        /// </summary>
        public delegate void OneEnemySpawn(Enemy enemy);

        /// <summary>
        /// Starting with an empty delegate lets SetEnemy call Invoke without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event OneEnemySpawn OneEnemySpawning = delegate
        {
        };

        public delegate void OneEnemyDie(Enemy enemy);

        /// <summary>
        /// EnemyDie raises this once, as its last step, after the death visuals and VFX are set up.
        /// </summary>
        public event OneEnemyDie OnEnemyDieing = delegate
        {
        };

        public delegate void OneEnemyAttach(Enemy enemy);

        public event OneEnemyAttach OneEnemyAttacking = delegate
        {
        };

        /// <summary>
        /// Die is the guard state: EnemyDie and several hit paths return early once it is set.
        /// Attack keeps UpdateEnumator from turning movement back on. Invisible is also counted by
        /// IsInvisable.
        /// </summary>
        public enum EnemyStatus
        {
            Idle,
            Moving,
            Attack,
            Die,
            Invisible,
            Stun,
            Revive,
        }

        public SkeletonAnimation skeletonAnimation;
        public Spine.Unity.AnimationReferenceAsset attack;
        public Spine.Unity.AnimationReferenceAsset idle;
        public Spine.Unity.AnimationReferenceAsset move;
        public Spine.Unity.AnimationReferenceAsset die;

        [SerializeField]
        protected MeshRenderer _meshRenderer;

        [SerializeField]
        protected float armor;

        /// <summary>
        /// Current hit points. Every damage path subtracts from this, and a value of 0 or less
        /// sends the enemy to EnemyDie.
        /// </summary>
        [SerializeField]
        public float blood = 100;

        /// <summary>
        /// Hit points at spawn. It is the denominator of the health-bar ratio and the base for
        /// AttackByLarvaTrap damage.
        /// </summary>
        protected float startBlood = 100;

        /// <summary>
        /// Full width of the health sprite, captured in SetEnemy. Bar width is blood / startBlood ×
        /// heathStart, so 40 of 100 HP with a 2-unit bar gives 0.8.
        /// </summary>
        protected float heathStart;

        /// <summary>
        /// Speed at which the move clip plays at time scale 1. EnemyMove speeds the clip up only
        /// for enemies faster than this.
        /// </summary>
        public float defaultSpeed = 8;

        [SerializeField]
        protected GameObject heathObj;

        [SerializeField]
        protected SpriteRenderer heathSprite;

        [HideInInspector]
        public EnemyModel _curEnemy;

        [HideInInspector]
        public BaseController.GamePlayController _gamePlayController;

        [HideInInspector]
        public MoveObject _moveObj;

        public EnemyStatus enemyStatus;

        public GameObject stunObj;

        /// <summary>
        /// Set for the length of a stun. While it is true, UpdateEnumator leaves _moveObj.isMove
        /// alone and EnemyAttach neither resumes moving nor damages the castle.
        /// </summary>
        [HideInInspector]
        public bool isStun = false;

        /// <summary>
        /// Holds at most one Burn and one Poison entry, because TakeDebuff and TakeDamage refresh
        /// an existing entry of the same type instead of adding another. Finished entries stay in
        /// the list with Done set until ResetFromPool clears it.
        /// </summary>
        [SerializeField]
        protected List<Debuff> _listDebuff = null;

        /// <summary>
        /// Kept so a new stun can stop the running one and restart the timer rather than stack.
        /// </summary>
        private System.Collections.IEnumerator stunEnumerator;

        /// <summary>
        /// True while a knockback tween is running. FalbackWithSpace ignores further knockbacks
        /// until the tween's completion callback clears it.
        /// </summary>
        private bool isFalback = false;

        public ParticleSystem footDust;

        [SerializeField]
        protected GameObject _shadow;

        private GameObject castle;

        /// <summary>
        /// Total slow percent currently applied by poison. Changes to it are mirrored into
        /// MoveObject.IncreaseSlowDownPercent, and EnemyMove reads it to scale the walk animation.
        /// </summary>
        protected float _slowPercent;

        [SerializeField]
        protected Collider2D _collider;

        /// <summary>
        /// When set, knockback is skipped in every hit path and in TakeDebuff.
        /// </summary>
        [Header("Bool Configs")]
        [SerializeField]
        protected bool _ignoreFallback;

        [SerializeField]
        protected BuffDebuffIconController _buffController;

        /// <summary>
        /// Buffs from EnemyBuff trigger zones, one entry per EnemyId, with Stack counting
        /// overlapping zones. Armor entries raise effective armor in every armor-based damage path.
        /// </summary>
        [Header("Buff")]
        [SerializeField]
        protected List<BuffInfo> _listBuff = new List<BuffInfo>();

        [SerializeField]
        protected bool _isInvisable;

        /// <summary>
        /// Set by OnBecameVisible and cleared when the enemy leaves view or is disabled.
        /// UpdateEnumator idles while it is false.
        /// </summary>
        public bool _isShowOnScene = false;

        /// <summary>
        /// Fraction of incoming damage removed. Damage minus damage × shield means 0.25 cuts a hit
        /// of 100 to 75.
        /// </summary>
        [HideInInspector]
        public float shield;

        private System.Collections.IEnumerator updateEnumator;

        [Header("Effect")]
        [SerializeField]
        private GameObject fireEffect;

        [SerializeField]
        private GameObject iceEffect;

        [SerializeField]
        private GameObject poisonEffect;

        private System.Collections.IEnumerator slowIenumator;

        /// <summary>
        /// True during the 0.2 s hit flash, so overlapping hits do not start a second flash.
        /// </summary>
        private bool _isBlink;

        // Update is called once per frame
        private void Update()
        {
            // At game over, movement and this Update stop. Setting enabled to false also triggers
            // OnDisable, which stops the debuff coroutine.
            if (GamePlayController.GetInstance().gameStatus == GameStatus.GameOver)
            {
                if (_moveObj != null)
                {
                    _moveObj.enabled = false;
                }

                enabled = false;
            }
        }

        private void Awake()
        {
            GetReferences();
        }

        /// <summary>
        /// Fills the collider and mesh renderer only when the Inspector left them empty. SetEnemy
        /// calls this again so pooled instances are covered even if Awake ran before the fields
        /// were set.
        /// </summary>
        protected void GetReferences()
        {
            if (!_collider)
            {
                _collider = GetComponent<Collider2D>();
            }

            if (!_meshRenderer)
            {
                _meshRenderer = GetComponent<MeshRenderer>();
                if (!_meshRenderer)
                {
                    // Falls back to the first child's renderer. GetChild(0) throws if the object
                    // has no children.
                    _meshRenderer = transform.GetChild(0).GetComponent<MeshRenderer>();
                }
            }
        }

        private void OnDisable()
        {
            _isShowOnScene = false;
            if (updateEnumator != null)
            {
                StopCoroutine(updateEnumator);
            }
        }

        /// <summary>
        /// Pooled enemies are re-enabled on every reuse. Stopping the old loop first keeps exactly
        /// one debuff loop running per instance.
        /// </summary>
        private void OnEnable()
        {
            if (updateEnumator != null)
            {
                StopCoroutine(updateEnumator);
            }

            updateEnumator = UpdateEnumator();
            StartCoroutine(updateEnumator);
        }

        private void OnBecameInvisible()
        {
            _isShowOnScene = false;
        }

        /// <summary>
        /// Works only while the enemy is on screen, alive and set up, and polls every 0.1 s
        /// otherwise. With n active entries, each entry is stepped once per pass, after roughly n ×
        /// 0.1 s plus a frame.
        /// </summary>
        private System.Collections.IEnumerator UpdateEnumator()
        {
            // The loop does its work only while the enemy is on screen and waits otherwise; it is
            // stopped by OnDisable and restarted by OnEnable.
            while (true)
            {
                if (!_isShowOnScene || _gamePlayController == null || _moveObj == null || enemyStatus == EnemyStatus.Die)
                {
                    yield return new WaitForSeconds(0.1f);
                    continue;
                }

                if (!isStun)
                {
                    // A stunned enemy keeps isMove false from StunEnemyWithTime. Otherwise the
                    // enemy moves only during Play and while it is not attacking a castle.
                    _moveObj.isMove = _gamePlayController.gameStatus == GameStatus.Play &&
                                      enemyStatus != EnemyStatus.Attack;
                }

                if (_listDebuff == null || _listDebuff.Count == 0)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    for (var i = 0; i < _listDebuff.Count; i++)
                    {
                        var debuff = _listDebuff[i];

                        if (debuff.Done)
                        {
                            continue;
                        }

                        switch (debuff.DebuffType)
                        {
                            // TempTimeCounter climbs by 0.1 per step, so a tick lands after about
                            // ten steps. Each tick deals DamagePerSecond and spends one unit of
                            // TempTimeCounterTotal. A total of 3 gives three ticks before Done.
                            case Debuff.Type.Burn:
                                if (debuff.TempTimeCounter >= 1)
                                {
                                    // The zero direction means a death from burn has no knockback
                                    // offset.
                                    DecreaseHP(debuff.DamagePerSecond, Vector2.zero,
                                        AdditionAttackEffect.Burn);

                                    debuff.TempTimeCounter = 0;
                                    debuff.TempTimeCounterTotal--;
                                    if (debuff.TempTimeCounterTotal <= 0)
                                    {
                                        debuff.Done = true;
                                    }
                                }
                                else
                                {
                                    debuff.TempTimeCounter += 0.1f;
                                }

                                break;
                            case Debuff.Type.Poison:
                                if (debuff.TempTimeCounter >= 1)
                                {
                                    DecreaseHP(debuff.DamagePerSecond, Vector2.zero,
                                        AdditionAttackEffect.Poison);

                                    debuff.TempTimeCounter = 0;
                                    debuff.TempTimeCounterTotal--;
                                    if (debuff.TempTimeCounterTotal <= 0)
                                    {
                                        // The slow added on the poison's first step is removed
                                        // only when its last tick is spent, keeping _slowPercent
                                        // and MoveObject in step.
                                        _slowPercent -= debuff.SlowPercent;
                                        _moveObj.IncreaseSlowDownPercent(-debuff.SlowPercent);
                                        debuff.Done = true;
                                    }
                                }
                                else
                                {
                                    // The counter is 0 and the total is still the full duration
                                    // only on the first step of a fresh or refreshed poison. The
                                    // slow is therefore added once per application, not once per
                                    // tick.
                                    if (debuff.TempTimeCounter <= 0 && debuff.TempTimeCounterTotal >= debuff.Duration)
                                    {
                                        _slowPercent += debuff.SlowPercent;
                                        _moveObj.IncreaseSlowDownPercent(debuff.SlowPercent);
                                    }

                                    debuff.TempTimeCounter += 0.1f;
                                }

                                break;
                            case Debuff.Type.Slow:
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        // The wait comes after each entry, so a pass over the list takes longer as
                        // more entries are active.
                        yield return new WaitForSeconds(0.1f);
                    }

                    // Done entries skip the per-entry wait. Without this yield, a list where every
                    // entry is Done would loop without ever yielding and freeze the frame.
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Colliders are switched on only here, after SetEnemy turned them off. An enemy spawned
        /// out of view cannot be hit or set off triggers until it appears.
        /// </summary>
        public virtual void OnBecameVisible()
        {
            _collider.enabled = true;
            _isShowOnScene = true;
        }

        /// <summary>
        /// A call with one argument binds here rather than to the overload with hp, because C#
        /// prefers the candidate that needs no default arguments. Order matters: stats load first,
        /// startBlood copies the loaded blood, then spawn listeners run, movement starts and pooled
        /// visuals are reset. If the model is null, blood keeps its previous value and _moveObj is
        /// not refreshed.
        /// </summary>
        public virtual void SetEnemy(EnemyModel _enemyWaveModel)
        {
            GetReferences();
            _gamePlayController = BaseController.GamePlayController.GetInstance();

            _collider.enabled = false;

            _curEnemy = _enemyWaveModel;

            if (_curEnemy != null)
            {
                blood = _curEnemy.blood;
                armor = _curEnemy.armor;

                _moveObj = gameObject.GetComponent<MoveObject>();
                _moveObj.SetMoveSpeed(_curEnemy.speed, _curEnemy.extraHighSpeed);
            }

            // Taken after the model's blood is copied, so the health bar starts full.
            startBlood = blood;

            heathStart = heathSprite.size.x;
            heathObj.SetActive(false);

            OneEnemySpawning.Invoke(this);

            EnemyMove();

            ResetFromPool();

            // Clears ice, fire and poison visuals left from a previous life. The three objects are
            // switched together whenever iceEffect is assigned.
            if (iceEffect != null)
            {
                iceEffect.SetActive(false);
                fireEffect.SetActive(false);
                poisonEffect.SetActive(false);
            }
        }

        /// <summary>
        /// Same sequence as the other overload, except that a positive hp replaces the model's
        /// blood. The default of -1, or 0, keeps the model value. The extra speed argument is
        /// passed as 0, and the effect objects are not touched.
        /// </summary>
        public virtual void SetEnemy(EnemyModel _enemyWaveModel, int hp = -1)
        {
            GetReferences();
            _gamePlayController = BaseController.GamePlayController.GetInstance();

            _collider.enabled = false;

            _curEnemy = _enemyWaveModel;

            if (_curEnemy != null)
            {
                if (hp > 0)
                {
                    blood = hp;
                }
                else
                {
                    blood = _curEnemy.blood;
                }

                armor = _curEnemy.armor;

                _moveObj = gameObject.GetComponent<MoveObject>();
                _moveObj.SetMoveSpeed(_curEnemy.speed, 0);
            }

            startBlood = blood;

            heathStart = heathSprite.size.x;
            heathObj.SetActive(false);

            OneEnemySpawning.Invoke(this);

            EnemyMove();

            ResetFromPool();
        }

        /// <summary>
        /// Puts the enemy back into walking state. It is used at spawn and when EnemyAttach finds
        /// the enemy has drifted away from the castle.
        /// </summary>
        public virtual void EnemyMove()
        {
            enemyStatus = EnemyStatus.Moving;
            if (_moveObj != null)
            {
                _moveObj.isMove = true;
                _moveObj.enabled = true;
            }
            if (skeletonAnimation == null)
            {
                return;
            }

            if (move == null)
            {
                return;
            }

            var timeScale = 1f;
            if (_curEnemy != null)
            {
                // Effective speed after the poison slow. With speed 12 and a 25 % slow this gives
                // 12 − 3 = 9, and 9 / 8 = 1.125 time scale. Speeds at or below defaultSpeed keep
                // scale 1.
                var curSpeed = _curEnemy.speed - _curEnemy.speed * _slowPercent / 100f;
                if (curSpeed > defaultSpeed)
                {
                    timeScale = curSpeed / defaultSpeed;
                }
            }
            SetAnimation(move.name, timeScale, true);
        }

        /// <summary>
        /// Plays one attack clip, then loops idle. AddAnimation with delay 0 queues them after
        /// whatever is already on track 0.
        /// </summary>
        public void EnemyAttack()
        {
            if (skeletonAnimation != null && _curEnemy != null)
            {
                enemyStatus = EnemyStatus.Attack;
                skeletonAnimation.loop = true;
                if (attack != null)
                {
                    // atkRate is attacks per second. A rate of 1 with a 1.5 s clip gives a 1 s
                    // window, so the clip runs at 1.5× to fit. A clip that already fits plays at
                    // normal speed.
                    var atkDuration = 1 / _curEnemy.atkRate;
                    if (attack != null && atkDuration < attack.Animation.duration)
                    {
                        skeletonAnimation.timeScale = attack.Animation.duration / atkDuration;
                    }
                    else
                    {
                        skeletonAnimation.timeScale = 1;
                        atkDuration = attack.Animation.duration;
                    }

                    skeletonAnimation.AnimationState.AddAnimation(0, attack, false, 0);
                    if (idle != null)
                    {
                        skeletonAnimation.AnimationState.AddAnimation(0, idle, true, 0);
                    }
                }
            }
        }

        /// <summary>
        /// The Die check makes this run once per life, even when several hits land in the same
        /// frame.
        /// </summary>
        protected virtual void EnemyDie(Vector2 direction)
        {
            if (enemyStatus == EnemyStatus.Die)
            {
                return;
            }

            _buffController?.HideAll();
            enemyStatus = EnemyStatus.Die;
            // Freezing the skeleton holds the current pose during the short knockback, before the
            // die clip starts in the tween callback.
            skeletonAnimation.timeScale = 0;

            SoundManager.GetInstance().PlaySoundEnemyDie(_curEnemy.charID, transform);

            _meshRenderer.material.shader = GamePlayController.GetInstance().EnemyDeadShader;

            // Pushes the body 0.3 to 0.5 local units along direction. The Vector2.up used by most
            // hit paths shifts it upward, and a zero direction leaves it in place.
            var xPos = gameObject.transform.localPosition.x + UnityEngine.Random.Range(0.3f, 0.5f) *
                direction.x;
            var yPos = gameObject.transform.localPosition.y + UnityEngine.Random.Range(0.3f, 0.5f) *
                direction.y;
            var zPos = gameObject.transform.localPosition.z;

            var desPos = new Vector3(xPos, yPos, zPos);
            // The die clip starts only after the 0.1 s push ends. If no die clip is assigned, the
            // callback returns before the stun icon is hidden.
            LeanTween.moveLocal(gameObject, desPos, 0.1f).setOnComplete(() =>
            {
                if (die == null)
                {
                    return;
                }

                SetAnimation(die.name, 1, false);

                stunObj.SetActive(false);
            });

            // Restores the bar to full width so a pooled instance starts its next life with a full
            // bar.
            heathSprite.size = new Vector2(heathStart, heathSprite.size.y);

            if (footDust != null)
            {
                footDust.gameObject.SetActive(false);
                ParticleSystem.Burst bursts = footDust.emission.GetBurst(0);
                // A long repeat interval stops the dust bursts from firing again on a dead enemy.
                bursts.repeatInterval = 10;
                footDust.emission.SetBurst(0, bursts);
            }

            if (_shadow)
            {
                _shadow.SetActive(false);
            }

            var vfxObj = PrefabsInGame.GetInstance().GetPrefabEnemyDie();
            // The VFX comes from the "VFXPool" pool at z −2 and is handed back to that pool after
            // 2 s by AutoDestroy.
            var vfx = PoolManager.Pools["VFXPool"].Spawn(vfxObj,
                new Vector3(transform.position.x, transform.position.y, -2f),
                Quaternion.identity);
            vfx.GetComponent<AutoDestroy>().StartDespawn("VFXPool", 2);

            OnEnemyDieing.Invoke(this);
        }

        /// <summary>
        /// Undoes per-life state for a pooled instance: the shadow, buffs, debuffs and icons, and
        /// the tint shader and default colour. It stops before the shader steps when no renderer
        /// was found.
        /// </summary>
        protected virtual void ResetFromPool()
        {
            if (_shadow)
            {
                _shadow.SetActive(true);
            }

            if (_listBuff != null)
            {
                _listBuff.Clear();
            }

            if (_listDebuff != null)
            {
                _listDebuff.Clear();
            }

            if (_buffController != null)
            {
                _buffController.HideAll();
            }

            if (!_meshRenderer)
            {
                return;
            }

            _meshRenderer.material.shader = GamePlayController.GetInstance().EnemyTintShader;

            SetTintBlackColor(GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
        }

        /// <summary>
        /// Applies a direct hit without armor. critDamage is a fraction, so 100 damage with
        /// critDamage 0.5 becomes 150 on a crit. The global debuff percent and the shield then
        /// shrink it.
        /// </summary>
        public void OnHitDamage(float damage, float critPercent, float critDamage)
        {
            if (MPHelper.RandomPercent(critPercent))
            {
                damage += (damage * critDamage);
                var critEffect = Instantiate(
                    PrefabsInGame.GetInstance().GetPrefabCrit(), transform.position,
                    Quaternion.identity);
                // The crit popup is a fresh instance rather than a pooled one and is destroyed
                // after 1 s.
                Destroy(critEffect, 1);
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);

            damage -= (damage * EnemyBulf.GetInstance().damageDebuf / 100);
            blood -= (damage - (damage * shield));

            if (blood <= 0)
            {
                // Collider and movement are turned off before EnemyDie so the corpse stops taking
                // hits and stops walking.
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);


                EnemyDie(Vector2.up);
            }
            else
            {
                heathObj.SetActive(true);
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);
                var widthSize = (blood / startBlood) * heathStart;

                if (widthSize < 0)
                {
                    widthSize = 0;
                }

                heathSprite.size = new Vector2(widthSize, heathSprite.size.y);
            }
        }

        /// <summary>
        /// The flash is skipped while another is running. It also needs an active object, since
        /// StartCoroutine cannot run on an inactive GameObject.
        /// </summary>
        protected void TakeHitTintColor(Color32 color)
        {
            if (_isBlink)
            {
                return;
            }

            if (gameObject != null && gameObject.activeSelf)
            {
                StopCoroutine(TakeHitTintColorIEnum(color));

                StartCoroutine(TakeHitTintColorIEnum(color));
            }
        }

        /// <summary>
        /// Holds the hit colour for 0.2 s, then restores the default tint and clears the blink
        /// guard.
        /// </summary>
        private System.Collections.IEnumerator TakeHitTintColorIEnum(Color32 color)
        {
            _isBlink = true;

            SetTintBlackColor(color);
            yield return new WaitForSeconds(0.2f);

            SetTintBlackColor(GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
            _isBlink = false;
        }

        /// <summary>
        /// Damage runs through the global debuff, then armor, then the crit bonus, then a floor at
        /// 0, then the shield. Here the crit roll uses percentEffect. Slow, stun and knockback need
        /// a second percentEffect roll, and bosses are exempt from all three.
        /// </summary>
        public virtual void AttachByHero(HeroDataModel _herodataModel, bool isSkill)
        {
            if (_herodataModel == null)
            {
                MPHelper.DebugLog($"_skillDataModel = null");
                return;
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);

            var damage = 0f;
            var critPercent = MPHelper.RandomPercent(_herodataModel.percentEffect / 100f);
            damage = _herodataModel.damage;

            damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100;

            var _curArmor = _curEnemy.armor;
            // Value buffs add flat armor and Percent buffs scale the running total, so the order
            // of buffs matters. Base 100 with +20 then +10 % gives 132, while the reverse order
            // gives 130.
            for (var i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == BuffType.Armor)
                {
                    if (_listBuff[i].ValueType == BuffValueType.Value)
                    {
                        _curArmor = _curArmor + _listBuff[i].BuffValue;
                    }
                    else if (_listBuff[i].ValueType == BuffValueType.Percent)
                    {
                        _curArmor = _curArmor + ((_curArmor * _listBuff[i].BuffValue) / 100);
                    }
                }
            }

            // Armor divides damage by 1 + 0.005 × armor. 100 armor gives a divisor of 1.5, so 90
            // damage becomes 60. At 0 armor damage passes through unchanged.
            damage = damage / (1f + (0.005f * _curArmor));

            if (critPercent)
            {
                // crit is a percent bonus, so crit 50 multiplies the hit by 1.5.
                damage += (damage * (_herodataModel.crit / 100f));
            }

            TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);

            if (damage < 0)
            {
                damage = 0;
            }

            blood -= (damage - (damage * shield));
            if (blood <= 0)
            {
               
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);

                EnemyDie(Vector2.up);
            }
            else
            {
                var percentEffec = MPHelper.RandomPercent(_herodataModel.percentEffect / 100);

                heathObj.SetActive(true);

                // Bar width tracks remaining HP. The clamp keeps the sprite from getting a
                // negative size.
                var newSize = (blood / startBlood) * heathStart;

                if (newSize < 0)
                {
                    newSize = 0;
                }

                heathSprite.size = new Vector2(newSize, heathSprite.size.y);


                if (!percentEffec)
                {
                    return;
                }

                if (_herodataModel.slow > 0 && _curEnemy.enemyType != EnemyType.Boss)
                {
                    _moveObj.SlowDown(_herodataModel.slow, _herodataModel.timeSlow);
                    EnemySlowDown(_herodataModel.timeSlow);
                }

                if (_herodataModel.stun > 0 && _curEnemy.enemyType != EnemyType.Boss)
                {
                    EnemyStun(_herodataModel.stun);
                }

                if (!_ignoreFallback)
                {
                    if (_herodataModel.fallBack > 0 && _curEnemy.enemyType != EnemyType.Boss)
                    {
                        FalbackWithSpace(_herodataModel.fallBack / 100);
                    }
                }
            }
        }

        /// <summary>
        /// damage stays 0, so blood does not change here. The death branch runs only when blood was
        /// already at or below 0. The call otherwise flashes the enemy and rolls for slow, stun and
        /// knockback. Bosses receive a tenth of the slow amount and duration.
        /// </summary>
        public virtual void AttachByEffect(HeroDataModel _herodataModel, bool isSkill)
        {
            if (_herodataModel == null)
            {
                MPHelper.DebugLog($"_skillDataModel = null");
                return;
            }

            var damage = 0f;

            TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);

            blood -= (damage - (damage * shield));
            if (blood <= 0)
            {
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);

                EnemyDie(Vector2.up);
            }
            else
            {
                if (!MPHelper.RandomPercent(_herodataModel.percentEffect / 100))
                {
                    return;
                }

                if (_herodataModel.slow > 0)
                {
                    if (_curEnemy.enemyType == EnemyType.Boss)
                    {
                        _moveObj.SlowDown(_herodataModel.slow / 10f, _herodataModel.timeSlow / 10f);
                        EnemySlowDown(_herodataModel.timeSlow / 10f);
                    }
                    else
                    {
                        _moveObj.SlowDown(_herodataModel.slow, _herodataModel.timeSlow);
                        EnemySlowDown(_herodataModel.timeSlow);
                    }
                }

                if (_herodataModel.stun > 0)
                {
                    EnemyStun(_herodataModel.stun);
                }

                if (!_ignoreFallback)
                {
                    if (_herodataModel.fallBack > 0)
                    {
                        FalbackWithSpace(_herodataModel.fallBack / 100);
                    }
                }
            }
        }

        private void EnemySlowDown(float timeSlow)
        {
        }

        /// <summary>
        /// Shows the ice effect for the given seconds, then hides it again.
        /// </summary>
        private System.Collections.IEnumerator SlowEnemyWithTime(float time)
        {
            if (iceEffect != null)
            {
                iceEffect.SetActive(true);
            }

            yield return new WaitForSeconds(time);

            if (iceEffect != null)
            {
                iceEffect.SetActive(false);
            }
        }

        /// <summary>
        /// damageBasePercent scales the hero's damage, so 150 means 1.5×. The crit roll uses
        /// CritRate. The shown damage number is the post-shield value truncated to an int. Slow is
        /// not boss-gated here. Stun is boss-gated inside EnemyStun, and knockback is scaled down
        /// for bosses inside FalbackWithSpace.
        /// </summary>
        public virtual void AttachByHero(HeroDataModel _herodataModel, bool isSkill, float damageBasePercent)
        {
            if (_herodataModel == null)
            {
                MPHelper.DebugLog($"_skillDataModel = null");
                return;
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);

            var damage = 0f;
            var critPercent = MPHelper.RandomPercent(_herodataModel.CritRate / 100f);
            damage = _herodataModel.damage * damageBasePercent / 100;

            damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100;

            var _curArmor = _curEnemy.armor;
            for (var i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == BuffType.Armor)
                {
                    if (_listBuff[i].ValueType == BuffValueType.Value)
                    {
                        _curArmor = _curArmor + _listBuff[i].BuffValue;
                    }
                    else if (_listBuff[i].ValueType == BuffValueType.Percent)
                    {
                        _curArmor = _curArmor + ((_curArmor * _listBuff[i].BuffValue) / 100);
                    }
                }
            }

            damage = damage / (1f + (0.005f * _curArmor));

            if (critPercent)
            {
                damage += (damage * (_herodataModel.crit / 100f));
            }

            TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);
            var finalDamage = damage - (damage * shield);
            blood -= finalDamage;
            GamePlayController.GetInstance().ShowTextDamage((int) finalDamage, critPercent, transform.position);
            if (blood <= 0)
            {
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);

                EnemyDie(Vector2.up);
            }
            else
            {
                var percentEffec = MPHelper.RandomPercent(_herodataModel.percentEffect / 100);

                heathObj.SetActive(true);

                var newSize = (blood / startBlood) * heathStart;

                if (newSize < 0)
                {
                    newSize = 0;
                }

                heathSprite.size = new Vector2(newSize, heathSprite.size.y);


                if (!percentEffec)
                {
                    return;
                }

                if (_herodataModel.slow > 0)
                {
                    _moveObj.SlowDown(_herodataModel.slow, _herodataModel.timeSlow);
                }

                if (_herodataModel.stun > 0)
                {
                    EnemyStun(_herodataModel.stun);
                }

                if (!_ignoreFallback)
                {
                    if (_herodataModel.fallBack > 0)
                    {
                        FalbackWithSpace(_herodataModel.fallBack / 100);
                    }
                }
            }
        }

        /// <summary>
        /// The main hero hit. It returns at once for dead enemies and carries a direction used for
        /// the death knockback. It also feeds the hero's passive into TakeDebuff, so burn and
        /// poison are seeded from the post-shield damage.
        /// </summary>
        public virtual void AttachByHero(HeroDataModel herodataModel, Vector2 direction, bool isSkill,
            bool ignoreFallback = false)
        {
            if (enemyStatus == EnemyStatus.Die)
            {
                return;
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);

            if (ignoreFallback)
            {
                direction = Vector2.zero;
            }
            else
            {
                // Rescales direction so its larger axis becomes ±2 and the other keeps its
                // proportion. (3, 1.5) becomes (2, 1), and (0.5, −1) becomes (1, −2).
                if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
                {
                    direction.y = direction.y * 2 / Mathf.Abs(direction.x);
                    if (direction.x < 0)
                    {
                        direction.x = -2;
                    }
                    else
                    {
                        direction.x = 2;
                    }
                }
                else
                {
                    direction.x = direction.x * 2 / Mathf.Abs(direction.y);
                    if (direction.y < 0)
                    {
                        direction.y = -2;
                    }
                    else
                    {
                        direction.y = 2;
                    }
                }
            }

            if (herodataModel == null)
            {
                MPHelper.DebugLog($"_skillDataModel = null");
                return;
            }

            float trueDamage = 0;
            float finalDamage = 0;
            var critPercent = MPHelper.RandomPercent(herodataModel.CritRate / 100f);
            trueDamage = herodataModel.damage;
            trueDamage -= trueDamage * EnemyBulf.GetInstance().damageDebuf / 100;
            // Crit is applied before armor here, which gives the same product as applying it
            // after.
            if (critPercent)
            {
                trueDamage += (trueDamage * (herodataModel.crit / 100f));
            }

            var currentArmor = _curEnemy.armor;
            for (var i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == BuffType.Armor)
                {
                    if (_listBuff[i].ValueType == BuffValueType.Value)
                    {
                        currentArmor = currentArmor + _listBuff[i].BuffValue;
                    }
                    else if (_listBuff[i].ValueType == BuffValueType.Percent)
                    {
                        currentArmor = currentArmor + ((currentArmor * _listBuff[i].BuffValue) / 100);
                    }
                }
            }

            trueDamage = trueDamage / (1f + (0.005f * currentArmor));
            finalDamage = trueDamage - (trueDamage * shield);
            blood -= finalDamage;
            GamePlayController.GetInstance().ShowTextDamage((int) finalDamage, critPercent, transform.position);
            if (blood <= 0)
            {
                // On death the tint is set back to default, so the corpse does not keep the hit
                // colour.
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);

                EnemyDie(direction);
            }
            else
            {
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);

                var percentEffec = MPHelper.RandomPercent(herodataModel.percentEffect / 100);

                heathObj.SetActive(true);

                var newSize = (blood / startBlood) * heathStart;

                if (newSize < 0)
                {
                    newSize = 0;
                }

                heathSprite.size = new Vector2(newSize, heathSprite.size.y);

                // Runs on every surviving hit, before the effect roll, so a passive's burn or
                // poison does not depend on percentEffect.
                TakeDebuff(herodataModel.GetPassive(), finalDamage);

                if (!percentEffec)
                {
                    return;
                }

                if (herodataModel.slow > 0)
                {
                    _moveObj.SlowDown(herodataModel.slow, herodataModel.timeSlow);
                }

                if (herodataModel.stun > 0)
                {
                    EnemyStun(herodataModel.stun);
                }

                if (!_ignoreFallback)
                {
                    FalbackWithSpace(herodataModel.fallBack / 100);
                }
            }
        }

        /// <summary>
        /// Turns a passive's extra effect into a debuff entry or an immediate knockback. A null
        /// passive does nothing. The list is created lazily. An existing entry of the same type is
        /// refreshed in place, so effects restart rather than stack.
        /// </summary>
        protected void TakeDebuff(CharacterPassive passive, float trueDamage)
        {
            if (passive == null)
            {
                return;
            }

            if (_listDebuff == null)
            {
                _listDebuff = new List<Debuff>();
            }

            switch (passive.AdditionEffect.Type)
            {
                case AdditionAttackEffect.None:
                    return;
                case AdditionAttackEffect.Fallback:
                    if (passive.AdditionEffect.Type == AdditionAttackEffect.Fallback)
                    {
                        if (!_ignoreFallback)
                        {
                            FalbackWithSpace(passive.AdditionEffect.AValue1 / 100);
                        }
                    }

                    break;
                case AdditionAttackEffect.Burn:
                    var burnDebuff = _listDebuff.Find(d => d.DebuffType == Debuff.Type.Burn);
                    if (burnDebuff != null)
                    {
                        burnDebuff.Done = false;
                        burnDebuff.TempTimeCounter = 0;
                        burnDebuff.DebuffType = Debuff.Type.Burn;
                        // Burn ticks for a share of the hit. 80 damage with BaseHeroDamagePercent
                        // 25 gives 20 per tick, for AValue1 ticks.
                        burnDebuff.DamagePerSecond = trueDamage * passive.BaseHeroDamagePercent / 100;
                        burnDebuff.Duration = passive.AdditionEffect.AValue1;
                        burnDebuff.TempTimeCounterTotal = passive.AdditionEffect.AValue1;
                    }
                    else
                    {
                        burnDebuff = new Debuff()
                        {
                            DebuffType = Debuff.Type.Burn,
                            DamagePerSecond = trueDamage * passive.BaseHeroDamagePercent / 100,
                            Duration = passive.AdditionEffect.AValue1,
                            TempTimeCounterTotal = passive.AdditionEffect.AValue1,
                            Done = false
                        };
                        _listDebuff.Add(burnDebuff);
                    }

                    break;
                case AdditionAttackEffect.Critical:
                case AdditionAttackEffect.DamageByPercent:
                case AdditionAttackEffect.AdditionDamage:
                case AdditionAttackEffect.Lighting:
                    break;
                case AdditionAttackEffect.Poison:
                    var poisonDebuff = _listDebuff.Find(d => d.DebuffType == Debuff.Type.Poison);
                    if (poisonDebuff != null)
                    {
                        // If the old poison's slow is currently applied (not Done and already past
                        // its first step), it is removed first. The coroutine then adds the new
                        // slow once on the refreshed entry's first step, so slows never pile up.
                        if (!poisonDebuff.Done && (poisonDebuff.TempTimeCounter > 0 ||
                                                   poisonDebuff.TempTimeCounterTotal < poisonDebuff.Duration))
                        {
                            _slowPercent -= poisonDebuff.SlowPercent;
                            _moveObj.IncreaseSlowDownPercent(-poisonDebuff.SlowPercent);
                        }

                        poisonDebuff.Done = false;
                        poisonDebuff.TempTimeCounter = 0;
                        poisonDebuff.DebuffType = Debuff.Type.Poison;
                        // AValue1 is the percent of the hit dealt per tick, AValue2 the tick count
                        // and AValue3 the slow percent. 80 damage with AValue1 10 gives 8 per
                        // tick.
                        poisonDebuff.DamagePerSecond = trueDamage * passive.AdditionEffect.AValue1 / 100;
                        poisonDebuff.Duration = passive.AdditionEffect.AValue2;
                        poisonDebuff.TempTimeCounterTotal = passive.AdditionEffect.AValue2;
                        poisonDebuff.SlowPercent = passive.AdditionEffect.AValue3;
                    }
                    else
                    {
                        poisonDebuff = new Debuff()
                        {
                            DebuffType = Debuff.Type.Poison,
                            DamagePerSecond = trueDamage * passive.AdditionEffect.AValue1 / 100,
                            Duration = passive.AdditionEffect.AValue2,
                            TempTimeCounterTotal = passive.AdditionEffect.AValue2,
                            SlowPercent = passive.AdditionEffect.AValue3,
                            Done = false
                        };
                        _listDebuff.Add(poisonDebuff);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Passive-driven damage. characterPassive must not be null because it is read at once.
        /// Damage is scaled by BaseHeroDamagePercent, the global debuff, armor and shield, then
        /// dealt through DecreaseHP. A burn passive also refreshes the burn entry with the whole
        /// post-shield hit as its per-tick damage.
        /// </summary>
        public virtual void TakeDamage(DamageType dmgType, float damage, Vector2 direction,
            CharacterPassive characterPassive, string fromStr = "No Info")
        {
            if (enemyStatus == EnemyStatus.Die)
            {
                return;
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);
            damage = damage * characterPassive.BaseHeroDamagePercent / 100;
            damage -= damage * EnemyBulf.GetInstance().damageDebuf / 100;

            var currentArmor = _curEnemy.armor;
            for (var i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == BuffType.Armor)
                {
                    if (_listBuff[i].ValueType == BuffValueType.Value)
                    {
                        currentArmor = currentArmor + _listBuff[i].BuffValue;
                    }
                    else if (_listBuff[i].ValueType == BuffValueType.Percent)
                    {
                        currentArmor = currentArmor + ((currentArmor * _listBuff[i].BuffValue) / 100);
                    }
                }
            }

            damage = damage / (1f + (0.005f * currentArmor));

            var trueDamage = damage - (damage * shield);

            if (_listDebuff == null)
            {
                _listDebuff = new List<Debuff>();
            }

            switch (characterPassive.AdditionEffect.Type)
            {
                case AdditionAttackEffect.Burn:
                    var burnDebuff = _listDebuff.Find(d => d.DebuffType == Debuff.Type.Burn);
                    if (burnDebuff != null)
                    {
                        burnDebuff.Done = false;
                        burnDebuff.TempTimeCounter = 0;
                        burnDebuff.DebuffType = Debuff.Type.Burn;
                        burnDebuff.DamagePerSecond = trueDamage;
                        burnDebuff.Duration = characterPassive.AdditionEffect.AValue1;
                    }
                    else
                    {
                        burnDebuff = new Debuff()
                        {
                            DebuffType = Debuff.Type.Burn,
                            DamagePerSecond = trueDamage,
                            Duration = characterPassive.AdditionEffect.AValue1,
                            Done = false
                        };
                        _listDebuff.Add(burnDebuff);
                    }

                    DecreaseHP(trueDamage, direction, characterPassive.AdditionEffect.Type);
                    break;
                case AdditionAttackEffect.None:
                case AdditionAttackEffect.Critical:
                case AdditionAttackEffect.Fallback:
                case AdditionAttackEffect.DamageByPercent:
                case AdditionAttackEffect.AdditionDamage:
                    DecreaseHP(trueDamage, direction, characterPassive.AdditionEffect.Type);

                    break;
                case AdditionAttackEffect.Lighting:
                    GamePlayController.GetInstance().ShowTextDamage((int) trueDamage, false, transform.position);
                    DecreaseHP(trueDamage, direction, characterPassive.AdditionEffect.Type);
                    break;
                case AdditionAttackEffect.Poison:
                    GamePlayController.GetInstance().ShowTextDamage((int) trueDamage, false, transform.position);
                    DecreaseHP(trueDamage, direction, characterPassive.AdditionEffect.Type);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Subtracts damage as given, with no armor or shield. It serves both debuff ticks and
        /// TakeDamage. Burn and poison pick their own flash colour. An unknown effect type throws
        /// before any health bar or death handling.
        /// </summary>
        protected void DecreaseHP(float trueDamage, Vector2 direction,
            AdditionAttackEffect type = AdditionAttackEffect.None)
        {
            blood -= trueDamage;
            GamePlayController.GetInstance().ShowTextDamage((int) trueDamage, false, transform.position);
            var tintColor = GamePlayController.GetInstance()._colorSettings.EnemyHitColor;
            switch (type)
            {
                case AdditionAttackEffect.None:
                case AdditionAttackEffect.Critical:
                case AdditionAttackEffect.Fallback:
                case AdditionAttackEffect.DamageByPercent:
                case AdditionAttackEffect.AdditionDamage:
                case AdditionAttackEffect.Lighting:
                    break;
                case AdditionAttackEffect.Burn:
                    tintColor = GamePlayController.GetInstance()._colorSettings.EnemyBurnColor;
                    break;
                case AdditionAttackEffect.Poison:
                    tintColor = GamePlayController.GetInstance()._colorSettings.EnemyPoisonColor;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            if (blood <= 0)
            {
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);

                EnemyDie(direction);
            }
            else
            {
                TakeHitTintColor(tintColor);
                heathObj.SetActive(true);

                var newSize = (blood / startBlood) * heathStart;

                if (newSize < 0)
                {
                    newSize = 0;
                }

                heathSprite.size = new Vector2(newSize, heathSprite.size.y);
            }
        }

        // Attack castle
        public virtual void OnTriggerEnter2D(Collider2D other)
        {
            // Movement stops on contact. The attack loop starts only on an active object, since
            // coroutines cannot start on an inactive one.
            if (other.CompareTag("Castle"))
            {
                _moveObj.enabled = false;
                castle = other.gameObject;
                if (!gameObject.activeSelf)
                {
                    return;
                }

                StartCoroutine(EnemyAttach(other.gameObject));
            }
            else if (other.CompareTag("EnemyBuff"))
            {
                var buff = other.gameObject.GetComponent<EnemyBuff>();
                if (buff == null)
                {
                    return;
                }

                // A zone from the same EnemyId only raises Stack. Overlapping zones therefore
                // count once for armor but must all be left before the buff is removed.
                var buffCurent = _listBuff.Find(b => { return b.EnemyId == buff.BuffInfo.EnemyId; });
                if (buffCurent != null)
                {
                    buffCurent.Stack++;
                    return;
                }

                _listBuff.Add(buff.BuffInfo);
                _buffController?.ShowBuff(_listBuff);
            }
        }

        public virtual void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag("EnemyBuff"))
            {
                var buff = other.gameObject.GetComponent<EnemyBuff>();
                if (buff == null)
                {
                    return;
                }

                var buffCurent = _listBuff.Find(b => { return b.EnemyId == buff.BuffInfo.EnemyId; });
                if (buffCurent == null)
                {
                    return;
                }

                // The buff and its icon stay until the last overlapping zone of that EnemyId is
                // left.
                if (buffCurent.Stack > 1)
                {
                    buffCurent.Stack--;
                    return;
                }

                _listBuff.Remove(buffCurent);
                _buffController?.ShowBuff(_listBuff);
            }
        }

        /// <summary>
        /// Hits the castle once on contact, then repeats every 1 / atkRate seconds (0.5 s at rate
        /// 2) while blood is positive. Outside Play it only waits. A stunned enemy waits without
        /// dealing damage.
        /// </summary>
        protected virtual System.Collections.IEnumerator EnemyAttach(GameObject _castle)
        {
            if (blood > 0f)
            {
                _castle.GetComponent<CastleIngameController>().EnemyAttack(_curEnemy.damage, 0);
                while (blood > 0)
                {
                    if (BaseController.GamePlayController.GetInstance().gameStatus != GameStatus.Play)
                    {
                        yield return new WaitForSeconds(1f / _curEnemy.atkRate);
                    }
                    else
                    {
                        EnemyAttack();
                        yield return new WaitForSeconds(1f / _curEnemy.atkRate);

                        if (!isStun)
                        {
                            // The distance is purely vertical, because the reference point uses
                            // the enemy's own x. A non-boss 2.5 or more units above or below the
                            // castle's y resumes walking and ends the loop. Bosses stay
                            // regardless.
                            if (_curEnemy.enemyType != EnemyType.Boss && Vector2.Distance(
                                new Vector2(transform.position.x, _castle.transform.position.y),
                                transform.position) >= 2.5f)
                            {
                                EnemyMove();
                                yield break;
                            }

                            _castle.GetComponent<CastleIngameController>().EnemyAttack(_curEnemy.damage, 0);
                        }
                    }
                }
            }

            yield return true;
        }

        /// <summary>
        /// Pushes the enemy along local +Y by space over 0.1 s. Bosses move a twentieth as far, so
        /// 0.5 becomes 0.025. A missing model only logs and still applies the full push.
        /// </summary>
        protected void FalbackWithSpace(float space)
        {
            if (isFalback)
            {
                return;
            }

            if (_curEnemy == null)
            {
                Debug.Log("_curEnemy == null");
            }
            else if (_curEnemy.enemyType == EnemyType.Boss)
            {
                space /= 20f;
            }

            isFalback = true;
            LeanTween.moveLocalY(gameObject, gameObject.transform.localPosition.y + space, 0.1f)
                .setOnComplete(() => { isFalback = false; });
        }

        /// <summary>
        /// Bosses ignore stuns. A new stun cancels the running one, so the latest duration wins.
        /// </summary>
        protected void EnemyStun(float time)
        {
            if (_curEnemy.enemyType == EnemyType.Boss)
            {
                return;
            }

            if (stunEnumerator != null)
            {
                StopCoroutine(stunEnumerator);
            }

            stunEnumerator = StunEnemyWithTime(time);
            StartCoroutine(stunEnumerator);
        }

        private System.Collections.IEnumerator StunEnemyWithTime(float time)
        {
            // If an earlier stun was cut short, this captures its time scale of 0. The restore
            // step then falls back to 1 so the animation does not stay frozen.
            var lastTimeCale = skeletonAnimation.timeScale;
            stunObj.SetActive(true);
            isStun = true;
            skeletonAnimation.timeScale = 0;
            _moveObj.isMove = false;
            // Called at the start and at the end of a stun, so subclasses can react to both edges.
            EnemyHadStun();

            if (footDust != null)
            {
                footDust.gameObject.SetActive(false);
                ParticleSystem.Burst bursts = footDust.emission.GetBurst(0);
                bursts.repeatInterval = 10;
                footDust.emission.SetBurst(0, bursts);
            }

            yield return new WaitForSeconds(time);

            stunObj.SetActive(false);
            isStun = false;
            if (lastTimeCale > 0)
            {
                skeletonAnimation.timeScale = lastTimeCale;
            }
            else
            {
                skeletonAnimation.timeScale = 1;
            }

            _moveObj.isMove = true;
            EnemyHadStun();
        }

        /// <summary>
        /// Empty hook that subclasses can override to take boss positions.
        /// </summary>
        public virtual void SetBossPos(Transform[] bossPos)
        {
        }

        /// <summary>
        /// Empty hook run by StunEnemyWithTime when a stun begins and when it ends.
        /// </summary>
        public virtual void EnemyHadStun()
        {
        }

        public Collider2D GetCollider()
        {
            return _collider;
        }

        /// <summary>
        /// True when the Inspector flag is set or the status is Invisible.
        /// </summary>
        public bool IsInvisable()
        {
            return _isInvisable || enemyStatus == EnemyStatus.Invisible;
        }

        /// <summary>
        /// Time scale and loop are set before the name because assigning AnimationName starts the
        /// clip using the loop value already in place.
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

        protected void SetTintColor(Color32 color)
        {
            skeletonAnimation.Skeleton.SetColor(color);
        }

        /// <summary>
        /// Sets the shader's "_Black" colour. Reading renderer.material gives this renderer its own
        /// material instance, so the tint does not spread to other enemies sharing the asset.
        /// </summary>
        protected void SetTintBlackColor(Color32 color)
        {
            if (_meshRenderer != null)
            {
                _meshRenderer.material.SetColor("_Black", color);
            }
        }

        /// <summary>
        /// Deals a fraction of the enemy's starting HP, reduced by armor and shield but not by the
        /// global debuff. bloodPercent 0.2 on 500 HP with 100 armor gives 100 / 1.5 ≈ 66.7 before
        /// shield. Death uses a zero direction, so there is no knockback offset.
        /// </summary>
        public virtual void AttackByLarvaTrap(float bloodPercent)
        {
            if (enemyStatus == EnemyStatus.Die)
            {
                return;
            }

            SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.BeingHit, transform, 0.5f);

            var dam = startBlood * bloodPercent;

            var _curArmor = _curEnemy.armor;
            for (var i = 0; i < _listBuff.Count; i++)
            {
                if (_listBuff[i].Buff == BuffType.Armor)
                {
                    if (_listBuff[i].ValueType == BuffValueType.Value)
                    {
                        _curArmor = _curArmor + _listBuff[i].BuffValue;
                    }
                    else if (_listBuff[i].ValueType == BuffValueType.Percent)
                    {
                        _curArmor = _curArmor + ((_curArmor * _listBuff[i].BuffValue) / 100);
                    }
                }
            }

            dam = dam / (1f + (0.005f * _curArmor));

            var trueDame = dam - (dam * shield);

            blood -= trueDame;

            GamePlayController.GetInstance().ShowTextDamage((int) trueDame, false, transform.position);

            if (blood <= 0)
            {
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
                _collider.enabled = false;
                _moveObj.enabled = false;
                heathObj.SetActive(false);

                EnemyDie(new Vector2(0, 0));
            }
            else
            {
                TakeHitTintColor(GamePlayController.GetInstance()._colorSettings.EnemyHitColor);
            }
        }
    }
}
