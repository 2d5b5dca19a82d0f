/*
 * Base behaviour for an allied support hero in battle. SetAlliesHero must run first: it builds the
 * hero's stats, derives the shot interval, takes the shared "Bullet" pool and lays out the
 * evolution stars. AttachNormal then fires at most one pooled bullet per interval, timing the
 * Spine attack animation to match, and does nothing while the hero is stunned. Buffs come either
 * from a single replaceable timed buff (UsedSkillBulf) or from main-hero skills, whose active kind
 * expires; each of these stat changes recomputes shootInterval as 1 / atkRate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using solrezo.bullet;
using solrezo.Character;
using solrezo.enemy;
using PathologicalGames;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = UnityEngine.Event;

namespace solrezo.BaseController
{
    public class SupportHeroInGameController : MonoBehaviour
    {
        #region METHOD
        
        [SerializeField]
        protected MainHeroStatus _curHeroStatus = MainHeroStatus.Normal;
        
        [SerializeField]
        protected SkeletonAnimation skeletonAnimation;
        [SerializeField]
        protected GameObject bulletPrefab;
        [SerializeField]
        private Transform _transform;
        [SerializeField]
        protected Transform bulletStartPos;
        [SerializeField]
        private GameObject stunObj;

        /// <summary>
        /// Time.time of the last accepted shot; AttachNormal measures the interval from it.
        /// </summary>
        protected float lastShootTime;
        
        /// <summary>
        /// Seconds between shots, recomputed as 1 / atkRate after each stat change; an atkRate of 2
        /// gives 0.5.
        /// </summary>
        public float shootInterval = 1f;
        protected float currentTime;

        public AnimationReferenceAsset idle;
        public AnimationReferenceAsset attack;
        public AnimationReferenceAsset skill;
        
        protected HeroDataModel _heroDataModel = new HeroDataModel();
        private HeroData _heroData = new HeroData();
        public HeroDataModel GetHeroDataModel()
        {
            return _heroDataModel;
        }

        public CharacterModel curHero;
        public Transform GetBulletStartPos()
        {
            return bulletStartPos;
        }

        /// <summary>
        /// Timer of the current UsedSkillBulf buff, kept so that a new buff can stop it.
        /// </summary>
        private IEnumerator skillBulfEnumerator;
        
        /// <summary>
        /// The buff applied through UsedSkillBulf; isUsedBulfSkill tells whether it is still added
        /// to the stats.
        /// </summary>
        private HeroDataModel _SkillBulfData = new HeroDataModel();
        private bool isUsedBulfSkill;

        protected SpawnPool _spawnPoolBullet;

        [SerializeField] 
        protected string soundShoot;
        
        /*
         * Star
         */
            public Transform[] starObj;
            public Transform starParent;
        
        public virtual void SetAlliesHero(CharacterModel hero)
        {
            curHero = hero;
            
            _heroData.SetAlliesHeroModel(hero);
            _heroDataModel.GetHeroData(_heroData);
            
            shootInterval = 1f / _heroDataModel.atkRate;

            _spawnPoolBullet = PoolManager.Pools["Bullet"];
            
            /*
             * Star
             */
            if (starParent != null)
            {
                // Stars are shown only above evolution level 1; otherwise every star and their
                // parent are hidden.
                if (hero.evolutionLevel > 1)
                {
                    float stepX = 0;
                    float disX = 0;

                    switch (hero.evolutionLevel)
                    {
                        case 1:
                        {
                            stepX = 0f;
                            disX = 0f;
                            break;
                        }
                        case 2:
                        {
                            stepX = 0.5f;
                            disX = -0.75f;
                            break;
                        }
                        case 3:
                        {
                            stepX = 0.5f;
                            disX = -1f;
                            break;
                        }
                        case 4:
                        {
                            stepX = 0.5f;
                            disX = -1.25f;
                            break;
                        }
                    }

                    // Stars are spaced 0.5 apart and centred on zero by disX + (i + 1) * stepX:
                    // level 3 gives -0.5, 0, 0.5 and level 2 gives -0.25, 0.25.
                    for (int i = 0; i < hero.evolutionLevel; i++)
                    {
                        starObj[i].gameObject.SetActive(true);
                        starObj[i].localPosition = new Vector3(disX + (i + 1) * stepX, 0, 0);
                    }
                
                    // Hides the star slots beyond the evolution level.
                    for (int i = hero.evolutionLevel; i < starObj.Length; i++)
                    {
                        starObj[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    for (int i = 0; i < starObj.Length; i++)
                    {
                        starObj[i].gameObject.SetActive(false);
                    }
                    starParent.gameObject.SetActive(false);
                }
            }
        }

        public virtual void AttachNormal(Enemy enemy)
        {
            if (_curHeroStatus == MainHeroStatus.TiedUp)
            {
                return;
            }

            // Calls closer together than shootInterval return at once, so a caller running every
            // frame still fires once per interval.
            currentTime = Time.time;

            if (currentTime - lastShootTime < shootInterval) return;

            lastShootTime = currentTime;

            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = attack.Animation.name;

            float fullTime = attack.Animation.duration;
            
            float delayTime = 0;

            // If the interval outlasts the clip, the clip plays at normal speed and the delay is
            // its length; otherwise it is sped up to finish in interval / 1.1. Example: an
            // interval of 0.5 with a 1 s clip gives timeScale 2.2 and a delay of 0.5.
            if (shootInterval > fullTime)
            {
                delayTime = fullTime;
                skeletonAnimation.timeScale = 1;
            }
            else
            {
                skeletonAnimation.timeScale = fullTime / (shootInterval/1.1f);
                delayTime = shootInterval;
            }
            
            // The bullet leaves at delay / 1.5 and the hero returns to idle at delay / 1.1; with a
            // delay of 0.5 that is about 0.33 s and 0.45 s, both before the next shot is allowed.
            PlayCoroutine(delayTime/1.5f, () =>
            {
                // The enemy position is read when the bullet spawns, not when the attack starts,
                // and the aim height is clamped to at least -6.
                Vector3 target = enemy.transform.position;
                if (target.y < -6f)
                {
                    target = new Vector3(target.x, -6f, target.z);
                }
                
                BulletPlayerNormal bullet = _spawnPoolBullet.Spawn(bulletPrefab, bulletStartPos.position, Quaternion.identity).gameObject
                    .GetComponent<BulletPlayerNormal>();

                // Resets the pooled instance before it is aimed and given this hero's stats.
                bullet.ResetFromPool();
                
                bullet.SetDirection(target - bulletStartPos.position);

                bullet.SetHeroDataModel(_heroDataModel);

                SoundManager.GetInstance().PlaySoundAtPoint(soundShoot, transform, .2f);
            });

            PlayCoroutine(delayTime / 1.1f, () =>
            {
                skeletonAnimation.loop = true;
                skeletonAnimation.AnimationName = "Idle";
                skeletonAnimation.timeScale = 1;
            });
        }

        /// <summary>
        /// Runs an action after a delay on this component, so the action is dropped if the object
        /// is deactivated or destroyed first.
        /// </summary>
        protected void PlayCoroutine(float delayTime, Action action)
        {
            StartCoroutine(PlayCoroutine2(delayTime, action));
        }
        
        static IEnumerator PlayCoroutine2(float delayTime, Action action)
        {
            yield return new WaitForSeconds(delayTime);

            action.Invoke();
        }

        /// <summary>
        /// Only one such buff is active at a time: the old timer is stopped and, if its buff is
        /// still applied, its stats are subtracted before the new one is added.
        /// </summary>
        public void UsedSkillBulf(HeroDataModel skillBulf)
        {
            if (skillBulfEnumerator != null)
            {
                StopCoroutine(skillBulfEnumerator);
            }

            if (isUsedBulfSkill)
            {
                if (_SkillBulfData != null)
                {
                    _heroDataModel.ReduceFromOther(_SkillBulfData);
                }
            }

            _SkillBulfData = skillBulf;
            
            skillBulfEnumerator = UsedSkillBuflEnumerator(_SkillBulfData);
            StartCoroutine(skillBulfEnumerator);
        }

        IEnumerator UsedSkillBuflEnumerator(HeroDataModel _skillBulf)
        {
            _heroDataModel.AdditionFromOther(_skillBulf);
            isUsedBulfSkill = true;
            shootInterval = 1f / _heroDataModel.atkRate;
            
            yield return new WaitForSeconds(_skillBulf.duration);
            
            // Subtracts the field rather than the parameter; they are the same object unless a
            // newer buff replaced it, in which case this coroutine was already stopped.
            _heroDataModel.ReduceFromOther(_SkillBulfData);
            isUsedBulfSkill = false;
            shootInterval = 1f / _heroDataModel.atkRate;
        }

        /// <summary>
        /// While TiedUp, AttachNormal does nothing. Each stun starts its own timer, so the earliest
        /// timer to end clears the status even if a longer stun came later.
        /// </summary>
        public void StunHero(float time)
        {
            _curHeroStatus = MainHeroStatus.TiedUp;
            stunObj.SetActive(true);
            StartCoroutine(EndStun(time));
        }

        IEnumerator EndStun(float time)
        {
            yield return new WaitForSeconds(time);

            _curHeroStatus = MainHeroStatus.Normal;
            stunObj.SetActive(false);
        }

        /// <summary>
        /// Adds the skill's buff; only Active skills are removed after their duaration, and other
        /// kinds are not removed here.
        /// </summary>
        public void BulfFromMainHeroSkill(SkillModel skill)
        {
            _heroDataModel.AddBulfFromSkill(skill);
            
            if (skill.Kind == SkillKind.Active)
            {
                StartCoroutine(RemoveBulfActive(skill));
            }
            
            shootInterval = 1f / _heroDataModel.atkRate;
        }

        IEnumerator RemoveBulfActive(SkillModel _skill)
        {
            yield return new WaitForSeconds(_skill.duaration);
            _heroDataModel.RemoveBulfSkillActive(_skill);
            shootInterval = 1f / _heroDataModel.atkRate;
        }
        #endregion
    }
}
