/*
 * Drives a boss enemy that walks toward the castle and alternates a timed stone-throw attack with
 * a rotating set of three skills. Becoming visible starts the AttachNormal loop. Each cycle of
 * that loop stops the boss, throws a stone that turns into a downward ThornBullet, then restarts
 * BossUsedSkill, which plays the next skill in the order laser eyes, stunning stone, shield. The
 * two coroutine handles are shared so that SetEnemy and reaching the castle can stop both loops,
 * and death hides the laser object. SetEnemy must run before the first throw lands, because it
 * fetches the bullet pool used to spawn the bullet.
 */
using System.Collections;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using solrezo.BaseController;
using solrezo.model;
using UnityEngine;
using MoreMountains.NiceVibrations;
using solrezo.bullet;
using PathologicalGames;
using Spine.Unity;

namespace solrezo.enemy
{
    public class BossStoneGolem : Enemy
    {
        private int curPos = -1;
        [Space(10f)] public AnimationReferenceAsset skill1;
        [Space(10f)] public AnimationReferenceAsset skill2;
        [Space(10f)] public AnimationReferenceAsset skill3;
        /// <summary>
        /// Seconds BossUsedSkill waits before casting. AttachNormal also loops only while this is
        /// above zero, so a value of zero or less stops the cycle at its next check.
        /// </summary>
        public float counterTimeSkill = 5;
        /// <summary>
        /// Seconds AttachNormal waits at the start of each cycle before halting the boss to throw.
        /// </summary>
        public float timeDelay2Attack = 10;
        private Transform[] bossPos;
        [SerializeField] private Transform bulletPos;
        [SerializeField] private GameObject bulletPrefab;
        [SerializeField] private GameObject curBigStone;
        /// <summary>
        /// Local positions for the thrown stone. It appears at index 0, tweens to 1, then to 2,
        /// then back to 1, where the bullet spawns, so at least three entries are needed.
        /// </summary>
        [SerializeField] private Transform[] listPosAtackNomalPos;
        [SerializeField] private GameObject shieldProtectObj;
        [SerializeField] private BossGolemSkill bossGolemSkill;
        /// <summary>
        /// Next skill to cast, cycling 1, 2, 3 and back to 1 in BossUsedSkill.
        /// </summary>
        private int curskill = 1;
        /// <summary>
        /// Kept so a restart, SetEnemy or the castle trigger can stop a running loop before another
        /// starts.
        /// </summary>
        private IEnumerator _attackNormal;
        private IEnumerator _useSkillEnumerator;

        private SpawnPool _spawnPoolBullet;

        public override void OnBecameVisible()
        {
            base.OnBecameVisible();
            // Stopping the old loop first keeps repeated visibility events from running two attack
            // cycles at once.
            if (_attackNormal != null)
                StopCoroutine(_attackNormal);
            _attackNormal = AttachNormal();
            StartCoroutine(_attackNormal);
        }

        protected override void EnemyDie(Vector2 direction)
        {
            base.EnemyDie(direction);
            // Turns off the laser effect if death comes while skill 1 is showing it.
            if (bossGolemSkill != null && bossGolemSkill.gameObject.activeSelf)
            {
                bossGolemSkill.gameObject.SetActive(false);
                bossGolemSkill.StopUsedSkillLazeEyes();
            }
        }


        public override void EnemyMove()
        {
            enemyStatus = EnemyStatus.Moving;
            if (_moveObj != null)
            {
                _moveObj.isMove = true;
                _moveObj.enabled = true;
            }

            if (skeletonAnimation != null && move != null)
            {
                skeletonAnimation.AnimationState
                    .AddAnimation(0, move.name, true, 0);
                if (_curEnemy != null)
                {
                    var speed = _curEnemy.speed;
                    // The clip only speeds up, never slows. Speed 3 with defaultSpeed 2 gives
                    // timeScale 1.5, while speed 1.5 leaves the current timeScale as it is.
                    if (speed > defaultSpeed)
                    {
                        skeletonAnimation.timeScale = speed / defaultSpeed;
                    }
                }

                if (footDust != null)
                {
                    footDust.gameObject.SetActive(true);
                    var burst = footDust.emission.GetBurst(0);
                    // Gives two dust bursts per walk cycle. A 1.2 s move clip at timeScale 1.5
                    // gives an interval of 1.2 / 3 = 0.4 s.
                    burst.repeatInterval =
                        move.Animation.duration / (2 * skeletonAnimation.timeScale);
                    footDust.emission.SetBurst(0, burst);
                }
            }
        }

        /// <summary>
        /// Runs until stopped. Every delayTime seconds, if the mover is active with positive speed,
        /// it shakes the camera with the first preset and plays the footstep sound.
        /// </summary>
        IEnumerator MoveShake(float delayTime)
        {
            while (true)
            {
                yield return new WaitForSeconds(delayTime);
                if (_moveObj.isMove)
                {
                    if (_moveObj.moveSpeed > 0)
                    {
                        ProCamera2DShake.Instance.Shake(ProCamera2DShake.Instance.ShakePresets[0]);
                        SoundManager.GetInstance().PlaySound("golem_foot_step", 1f);
                    }
                }
            }
        }


        /// <summary>
        /// Resets the boss for a new wave: caches the bullet pool and hides the shield and stun
        /// visuals. After the base setup it stops any running attack and skill coroutines and marks
        /// the boss as moving.
        /// </summary>
        public override void SetEnemy(EnemyModel _enemyWaveModel)
        {
            _spawnPoolBullet = PoolManager.Pools["Bullet"];
            shieldProtectObj.SetActive(false);
            stunObj.SetActive(false);
            base.SetEnemy(_enemyWaveModel);
            if (_attackNormal != null)
                StopCoroutine(_attackNormal);

            enemyStatus = EnemyStatus.Moving;
            if (_useSkillEnumerator != null)
                StopCoroutine(_useSkillEnumerator);
        }
        

        /// <summary>
        /// With the defaults, a cycle is a 10 s wait, a 1 s windup, 0.5 s before the stone moves,
        /// then the attack clip plus 0.1 s. The skill started at the end waits 5 s, so skills land
        /// midway through the next 10 s wait.
        /// </summary>
        IEnumerator AttachNormal()
        {
            while (counterTimeSkill > 0)
            {
                yield return new WaitForSeconds(timeDelay2Attack);
                // Movement stops here, before the checks, so a cycle skipped below does not resume
                // it itself.
                _moveObj.SetMoveSpeed(0f, 0);
                if (blood <= 0)
                {
                    yield break;
                }

                if (isStun ||
                    _gamePlayController.gameStatus !=
                    GameStatus.Play)
                {
                    continue;
                }

                if (skeletonAnimation != null)
                {
                    skeletonAnimation.loop = false;
                    if (attack != null)
                    {
                        skeletonAnimation.AnimationName =
                            attack.Animation.name;
                    }
                }

                skeletonAnimation.timeScale = 1;
                yield return new WaitForSeconds(1);
                if (curBigStone != null)
                {
                    curBigStone.transform.localPosition =
                        listPosAtackNomalPos[0].localPosition;
                    curBigStone.SetActive(true);
                }

                yield return new WaitForSeconds(0.5f);
                // Stone path: 0.6 s to point 1, 0.4 s to point 2, a 0.05 s pause, then 0.34 s back
                // to point 1, about 1.39 s in all. Only then is the stone hidden and a ThornBullet
                // spawned at its position, heading straight down with stun 0.
                LeanTween.moveLocal(curBigStone, listPosAtackNomalPos[1].localPosition, 0.6f).setOnComplete(() =>
                {
                    LeanTween.moveLocal(curBigStone, listPosAtackNomalPos[2].localPosition, 0.4f).setOnComplete(() =>
                    {
                        LeanTween
                            .moveLocal(curBigStone, listPosAtackNomalPos[1].localPosition, 0.34f).setDelay(0.05f)
                            .setOnComplete(() =>
                            {
                                curBigStone.SetActive(false);
                                var ss = _spawnPoolBullet.Spawn(bulletPrefab, curBigStone.transform.position,
                                    Quaternion.identity).gameObject;
                                ss.GetComponent<ThornBullet>().SetDirection(new Vector2(0, -1));
                                ss.GetComponent<ThornBullet>().damage = _curEnemy.damage;
                                ss.GetComponent<ThornBullet>().stun = 0;
                            });
                    });
                });
                // Waits out the attack clip. The stone tweens run on their own and may still be
                // moving when this wait ends.
                yield return new WaitForSeconds(attack.Animation.duration + 0.1f);
                if (blood <= 0)
                {
                    yield break;
                }
                if (skeletonAnimation == null)
                    continue;
                skeletonAnimation.loop = true;

                if (idle != null)
                {
                    skeletonAnimation.AnimationName =
                        idle.Animation.name;
                }

                _moveObj.SetMoveSpeed(_curEnemy.speed, 0f);
                enemyStatus = EnemyStatus.Moving;
                if (_useSkillEnumerator != null)
                    StopCoroutine(_useSkillEnumerator);
                // A fresh skill coroutine replaces any pending one, so only one skill countdown
                // runs at a time.
                _useSkillEnumerator = BossUsedSkill();
                StartCoroutine(_useSkillEnumerator);
            }

            yield return true;
        }

        /// <summary>
        /// Starts the current skill's effect coroutine together with its clip, advances curskill,
        /// waits the clip length plus 0.1 s, then resumes walking. Skill 1 waits 4 s more, which
        /// covers the laser's three castle hits that begin halfway through its clip.
        /// </summary>
        IEnumerator BossUsedSkill()
        {
            yield return new WaitForSeconds(counterTimeSkill);
            _moveObj.SetMoveSpeed(0f, 0);
            if (blood <= 0)
            {
                yield break;
            }

            AnimationReferenceAsset anim = null;
            if (curskill == 1)
            {
                anim = skill1;
                StartCoroutine(BossUsedSkill1());
            }
            else if (curskill == 2)
            {
                anim = skill2;
                StartCoroutine(BossUsedSkill2());
            }
            else if (curskill == 3)
            {
                anim = skill3;
                StartCoroutine(BossUsedSkill3());
            }

            if (skeletonAnimation != null)
            {
                skeletonAnimation.loop = false;
                if (anim != null)
                {
                    skeletonAnimation.AnimationName =
                        anim.Animation.name;
                }
            }

            if (curskill == 1)
            {
                yield return new WaitForSeconds(4);
            }

            curskill++;
            if (curskill > 3)
                curskill = 1;
            yield return new WaitForSeconds(anim.Animation.duration + 0.1f);
            if (blood <= 0)
            {
                yield break;
            }

            skeletonAnimation.loop = true;
            if (move != null)
            {
                skeletonAnimation.AnimationName =
                    move.Animation.name;
            }

            _moveObj.SetMoveSpeed(_curEnemy.speed, 0f);
            enemyStatus = EnemyStatus.Moving;
        }

        public override void OnTriggerEnter2D(Collider2D other)
        {
            base.OnTriggerEnter2D(other);
            // At the castle both loops stop, but skill effect coroutines that are already running
            // are not stopped here.
            if (other.CompareTag("Castle"))
            {
                if (_attackNormal != null)
                    StopCoroutine(_attackNormal);
                if (_useSkillEnumerator != null)
                    StopCoroutine(_useSkillEnumerator);
            }
        }

        /// <summary>
        /// Laser skill: after half the skill1 clip it shows the eye laser, then hits the castle for
        /// the boss damage three times, one second apart.
        /// </summary>
        IEnumerator BossUsedSkill1()
        {
            yield return new WaitForSeconds(skill1.Animation.duration / 2);
            bossGolemSkill.gameObject.SetActive(true);
            bossGolemSkill.GolemUsedSkillLazerEyes();
            yield return new WaitForSeconds(1f);
            CastleIngameController.GetInstance().EnemyAttack(_curEnemy.damage);
            yield return new WaitForSeconds(1f);
            CastleIngameController.GetInstance().EnemyAttack(_curEnemy.damage);
            yield return new WaitForSeconds(1f);
            CastleIngameController.GetInstance().EnemyAttack(_curEnemy.damage);
        }

        /// <summary>
        /// Stone skill: the same throw as the normal attack, but its bullet carries stun 2. It does
        /// nothing if the boss is stunned or play is not running when the skill starts. After the
        /// attack clip length it also sets idle and restores speed.
        /// </summary>
        IEnumerator BossUsedSkill2()
        {
            if (isStun ||
                _gamePlayController.gameStatus !=
                GameStatus.Play)
            {
                yield break;
            }
            
            yield return new WaitForSeconds(1);
            curBigStone.transform.localPosition =
                listPosAtackNomalPos[0].localPosition;
            curBigStone.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            LeanTween.moveLocal(curBigStone, listPosAtackNomalPos[1].localPosition, 0.6f).setOnComplete(() =>
            {
                LeanTween.moveLocal(curBigStone, listPosAtackNomalPos[2].localPosition, 0.4f).setOnComplete(() =>
                {
                    LeanTween
                        .moveLocal(curBigStone, listPosAtackNomalPos[1].localPosition, 0.34f).setDelay(0.05f)
                        .setOnComplete(() =>
                        {
                            curBigStone.SetActive(false);
                            var ss = _spawnPoolBullet.Spawn(bulletPrefab, curBigStone.transform.position,
                                Quaternion.identity).gameObject;
                            ss.GetComponent<ThornBullet>().SetDirection(new Vector2(0, -1));
                            ss.GetComponent<ThornBullet>().damage = _curEnemy.damage;
                            ss.GetComponent<ThornBullet>().stun = 2;
                        });
                });
            });
            yield return new WaitForSeconds(attack.Animation.duration + 0.1f);
            if (skeletonAnimation == null)
                yield break;
            skeletonAnimation.loop = true;
            if (idle != null)
            {
                skeletonAnimation.AnimationName =
                    idle.Animation.name;
            }

            _moveObj.SetMoveSpeed(_curEnemy.speed, 0f);
        }

        /// <summary>
        /// Shield skill: once the skill3 clip ends, it sets shield to 0.5 and shows the shield
        /// visual for 20 s, then clears both.
        /// </summary>
        IEnumerator BossUsedSkill3()
        {
            yield return new WaitForSeconds(skill3.Animation.duration);
            shield = 0.5f;
            shieldProtectObj.SetActive(true);
            yield return new WaitForSeconds(20);
            shield = 0;
            shieldProtectObj.SetActive(false);
        }
    }
}
