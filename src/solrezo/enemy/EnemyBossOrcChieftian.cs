/*
 * Drives a boss that moves between given spots and alternates spread volleys with three rotating
 * skills. SetEnemy gets the Bullet pool, stops running coroutines and freezes the boss; SetBossPos
 * then places it and restores its speed after a short tween. Becoming visible starts the attack
 * loop, and each volley restarts the skill coroutine, which cycles through the skills. Two skills
 * write the shared EnemyBulf singleton, which hit code such as the gargoyle's reads, and an Invoke
 * clears it five seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace solrezo.enemy
{
    public class EnemyBossOrcChieftian : Enemy
    {
        [Space(10)][SerializeField] private GameObject bossSpawnEffect;
        
        
        
        /// <summary>
        /// Index into bossPos of the current spot; -1 before the first placement, so any index is
        /// accepted then.
        /// </summary>
        private int curPos = -1;
        public AnimationReferenceAsset skill1, skill2, skill3, skill4, jumpUp;
        private Transform[] bossPos;
        [SerializeField] private Transform bulletPos;
        [SerializeField] private GameObject bulletPrefab;
        public float counterTimeSkill = 3f;
        public float timeDelay2Attack = 5f;

        /// <summary>
        /// Next skill to use, cycling 1, 2, 3 and back to 1.
        /// </summary>
        private int curskill = 1;

        /// <summary>
        /// Kept so a restart can stop the previous run instead of stacking a second copy.
        /// </summary>
        IEnumerator _attackNormal = null, _useSkillEnumerator = null;

        private SpawnPool _spawnPoolBullet;
        public override void OnBecameVisible()
        {
            base.OnBecameVisible();
            if (_attackNormal != null)
                StopCoroutine(_attackNormal);
            _attackNormal = AttachNormal();
            StartCoroutine(_attackNormal);
        }

        public override void SetEnemy(model.EnemyModel _enemyWaveModel)
        {
            _spawnPoolBullet = PoolManager.Pools["Bullet"];
            stunObj.SetActive(false);
            base.SetEnemy(_enemyWaveModel);
            // Speed stays zero until the tween callback in SetBossPos restores it.
            _moveObj.SetMoveSpeed(0, 0);
            if(_attackNormal != null)
                StopCoroutine(_attackNormal);
            enemyStatus = EnemyStatus.Attack;
            
            if(_useSkillEnumerator != null)
                StopCoroutine(_useSkillEnumerator);
        }

        public override void SetBossPos(Transform[] _bossPos)
        {
            base.SetBossPos(_bossPos);
            bossPos = _bossPos;
            // Integer Random.Range excludes the max, so passing Length covers every boss position.
            // With exactly one position the current one is reused.
            int rnd = UnityEngine.Random.Range(0, bossPos.Length);
            while (rnd == curPos && bossPos.Length > 1)
            {
                rnd = UnityEngine.Random.Range(0, bossPos.Length);
            }

            curPos = rnd;
            this.gameObject.transform.position = bossPos[curPos].position;
            // Pins the effect to z = -3 whatever the spot's depth; the Destroy below removes it
            // after 4 seconds.
            GameObject g = Instantiate(bossSpawnEffect, bossPos[curPos].position, Quaternion.identity);
            g.transform.position = new Vector3(g.transform.position.x, g.transform.position.y, -3);
            
            skeletonAnimation.AnimationState.AddAnimation(0, skill2.name,
                false, 0);
            skeletonAnimation.AnimationState.AddAnimation(0, move.name,
                true, 0);
            SoundManager.GetInstance().PlaySound("BigGnoll");
            // The 0.5 s delay plus the 0.1 s scale means the boss starts moving about 0.6 s after
            // arriving; the mover is fetched here if it is still unset.
            LeanTween.scale(this.gameObject, new Vector3(1, 1, 1), 0.1f).setDelay(0.5f).setOnComplete(() =>
            {
                if (_moveObj == null)
                {
                    _moveObj = this.gameObject.GetComponent<MoveObject>();
                }
                _moveObj.SetMoveSpeed(_curEnemy.speed,0);
            });
            Destroy(g, 4);
        }

        IEnumerator AttachNormal()
        {
            // wait For count time attach
            while (counterTimeSkill > 0)
            {
                // Each pass waits timeDelay2Attack, fires a three-shot spread halfway through the
                // attack animation, returns to the move loop and schedules a skill.
                yield return new WaitForSeconds(timeDelay2Attack);
                // A dead boss leaves the loop for good.
                if (blood <= 0)
                    yield break;
                if (skeletonAnimation != null)
                {
                    skeletonAnimation.loop = false;
                    if (attack != null)
                        skeletonAnimation.AnimationName = (attack.Animation.name);
                }

                yield return new WaitForSeconds(attack.Animation.duration / 2);
                
                for(int i=0; i< 3;i++)
                {
                    // i = 0, 1, 2 gives directions (-0.2, -1), (0, -0.8) and (0.2, -1), a downward
                    // fan.
                    Vector2 dir = new Vector2(-0.2f + i * 0.2f ,-1 + (i%2) * 0.2f);
                    var bullet = _spawnPoolBullet.Spawn(bulletPrefab, bulletPos.position, Quaternion.identity).gameObject;
                    bullet.GetComponent<bullet.ThornBullet>().SetDirection(dir);
                    bullet.GetComponent<bullet.ThornBullet>().damage = _curEnemy.damage;
                    // Spread shots carry no damage over time, unlike the skill-3 shot.
                    bullet.GetComponent<bullet.ThornBullet>().dpsDamage  =0;
                    bullet.GetComponent<bullet.ThornBullet>().dpsTime  =0;
                }

                yield return new WaitForSeconds(attack.Animation.duration + 0.1f);
                if (skeletonAnimation != null)
                {
                    skeletonAnimation.loop = true;
                    if (move != null)
                        skeletonAnimation.AnimationName = (move.Animation.name);
                    
                    if(_useSkillEnumerator != null)
                        StopCoroutine(_useSkillEnumerator);
                    // Restarting here makes the skill fire counterTimeSkill seconds after each
                    // volley ends; with the defaults that is 3 s later, while the next volley
                    // waits 5 s.
                    _useSkillEnumerator = BossUsedSkill();
                    StartCoroutine(_useSkillEnumerator);
                }
                
                
            }

            yield return true;
        }

        IEnumerator BossUsedSkill()
        {
            yield return new WaitForSeconds(counterTimeSkill);
            // Movement stops before the death check, so the boss also stays still if it died
            // during the wait.
            _moveObj.SetMoveSpeed(0,0);
            if (blood <= 0)
                yield break;
            AnimationReferenceAsset skillanim = null;
            // Each skill coroutine applies its effect only after its own animation length, running
            // alongside this one.
            if (curskill == 1)
            {
                skillanim = skill1;
                StartCoroutine(BossUsedSkill1());
            }

            else if (curskill == 2)
            {
                skillanim = skill2;
                StartCoroutine(BossUsedSkill2());
            }

            else if (curskill == 3)
            {
                skillanim = skill3;
                StartCoroutine(BossUsedSkill3());
            }

            if (skeletonAnimation != null)
            {
                skeletonAnimation.loop = false;
                if (skillanim != null)
                    skeletonAnimation.AnimationName = skillanim.Animation.name;
            }

            // The index advances before the wait, so the rotation still moves on if this coroutine
            // is stopped mid-skill.
            curskill++;
            if (curskill > 3)
                curskill = 1;
            // Movement and speed resume 0.1 s after the skill animation, unless the boss is dead.
            yield return new WaitForSeconds(skillanim.Animation.duration + 0.1f);
            if (blood <= 0)
                yield break;
            skeletonAnimation.loop = true;
            if (move != null)
                skeletonAnimation.AnimationName = (move.Animation.name);
            _moveObj.SetMoveSpeed(_curEnemy.speed, 0);
        }

        IEnumerator BossUsedSkill1()
        {
            yield return new WaitForSeconds(skill1.Animation.duration);
            // Both values stay set for five seconds; Invoke looks the method up by its string
            // name, so it must match ResetBulf exactly.
            EnemyBulf.GetInstance().speedBulf = 40;
            EnemyBulf.GetInstance().damageBulf = 40;
                Invoke("ResetBulf",5);
        }
        
        IEnumerator BossUsedSkill2()
        {
            yield return new WaitForSeconds(skill2.Animation.duration);
            // The gargoyle hit code subtracts damageDebuf percent from hero damage, so 50 halves
            // that damage for five seconds.
            EnemyBulf.GetInstance().damageDebuf = 50;
                Invoke("ResetBulf",5);
        }

        /// <summary>
        /// Clears all four EnemyBulf fields, so a reset from one skill also ends any buff still
        /// running from the other.
        /// </summary>
        private void ResetBulf()
        {
            EnemyBulf.GetInstance().ResetBulf();
        }

        IEnumerator BossUsedSkill3()
        {
            yield return new WaitForSeconds(skill3.Animation.duration);
            // Single straight-down shot that, unlike the spread, sets dpsDamage 100 and dpsTime
            // 30.
            var bullet = _spawnPoolBullet.Spawn(bulletPrefab, bulletPos.position, Quaternion.identity).gameObject;
            bullet.GetComponent<bullet.ThornBullet>().SetDirection(new Vector2(0,-1));
            bullet.GetComponent<bullet.ThornBullet>().damage = _curEnemy.damage;
            bullet.GetComponent<bullet.ThornBullet>().dpsDamage  =100;
            bullet.GetComponent<bullet.ThornBullet>().dpsTime  =30;
        }



    }
}
