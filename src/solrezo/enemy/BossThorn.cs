/*
 * Runs a boss that stays in place, fires fans of thorn bullets from a pooled prefab, and uses
 * three skills in turn before it hides and reappears at another spawn point. SetEnemy sets the
 * model speed to zero and starts two coroutines. AttachNormal fires a five-bullet volley each
 * round, and BossUsedSkill waits five seconds, stops that volley loop, plays one skill and then
 * starts both loops again for the next skill. After skill 3 the object is deactivated, and
 * ShowBossAfterInvisible runs eight seconds later to move it to a different point in bossPos and
 * restart at skill 1. Both loops share curskill and the _attackNormal/_useSkillEnumerator handles,
 * which restarts stop before replacing so only one of each runs; EnemyHadStun and EnemyDie stop
 * them through the same handles.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
namespace solrezo.enemy
{
    public class BossThorn : Enemy
    {
        /// <summary>
        /// Starts at -1 so the first pick in SetBossPos may land on any index; later picks reroll
        /// until they differ from the index stored here.
        /// </summary>
        int curPos = -1;
        [Space(10)]
        [SerializeField]
        private GameObject thornBossSpawnEffect;
        /// <summary>
        /// One skill animation per step of the cycle; BossUsedSkill plays skill1, then skill2, then
        /// skill3, and also waits on each one's duration.
        /// </summary>
        public Spine.Unity.AnimationReferenceAsset skill1;
        public Spine.Unity.AnimationReferenceAsset skill2;
        public Spine.Unity.AnimationReferenceAsset skill3;
        /// <summary>
        /// Spawn points passed to SetBossPos; ShowBossAfterInvisible indexes into it, so SetBossPos
        /// must have run before the boss first hides.
        /// </summary>
        Transform[] bossPos;

        [SerializeField]
        Transform thornBulletPos;
        [SerializeField]
        Transform skill1BulletPosLeft;
        [SerializeField]
        Transform skill1BulletPosRight;

        [SerializeField]
        GameObject thornBulletPrefab;
        [SerializeField]
        GameObject thornEnemyPrefab;
        [SerializeField]
        GameObject thornEgg;

        private IEnumerator _attackNormal;
        private IEnumerator _useSkillEnumerator;
        /// <summary>
        /// AttachNormal keeps looping while this is positive. BossUsedSkill sets it to 5, and
        /// nothing in this class lowers it to zero, so the volley loop ends only when it is stopped
        /// or blood drops to zero.
        /// </summary>
        float counterTimeSkill = 10;
        /// <summary>
        /// Number of the next skill to use. A value of 4 means skill 3 is done, and both
        /// BossUsedSkill and EnemyHadStun then hide the boss instead of continuing.
        /// </summary>
        int curskill = 1; // 3 skill
        SpawnPool _spawnPoolBullet;
        public override void SetEnemy(solrezo.model.EnemyModel _enemyWaveModel)
        {
            // The bullet pool must be looked up before the coroutines started below spawn any
            // bullets.
            _spawnPoolBullet = PoolManager.Pools["Bullet"];
            // The model's speed is set to zero before it is handed to the base setup, so this boss
            // is configured with no movement speed.
            _enemyWaveModel.speed = 0;       
            base.SetEnemy(_enemyWaveModel);
                        
            // If SetEnemy runs again, the earlier loop is stopped first so that two volley loops
            // never fire at the same time.
            if (_attackNormal != null)
            {
                StopCoroutine(_attackNormal);
            }
            _attackNormal = AttachNormal();
            StartCoroutine(_attackNormal);
            enemyStatus = EnemyStatus.Attack;
            if (_useSkillEnumerator != null)
            {
                StopCoroutine(_useSkillEnumerator);
            }
            // Every new setup starts the skill cycle again at skill 1.
            curskill = 1;
            _useSkillEnumerator = BossUsedSkill();
            StartCoroutine(_useSkillEnumerator);
        }
        public override void SetBossPos(Transform[] _bossPos)
        {
            base.SetBossPos(_bossPos);
            bossPos = _bossPos;
            // The integer Random.Range excludes its maximum, so _pos falls between 0 and Length-1.
            // Picks equal to the last point are rerolled: with 3 points and curPos 1, only 0 or 2
            // is accepted. The Length > 1 check keeps a single point from looping forever.
            int _pos = UnityEngine.Random.Range(0, bossPos.Length);
            while (_pos == curPos && bossPos.Length > 1)
            {
                _pos = UnityEngine.Random.Range(0, bossPos.Length);
            }
            curPos = _pos;
            this.gameObject.transform.position = bossPos[curPos].position;

            // The spawn effect is placed at the chosen point and its z is set to -3. It is
            // destroyed after 4 seconds.
            GameObject effect=GameObject.Instantiate(thornBossSpawnEffect, bossPos[curPos].position, Quaternion.identity);
            effect.transform.position = new Vector3(effect.transform.position.x, effect.transform.position.y, -3f);
            Destroy(effect, 4f);
        }

        IEnumerator AttachNormal()
        {
            // Seconds waited before each volley. For example, atkRate 0.5 gives 2 s. Each round
            // also waits 1.5 times the attack animation plus 0.1 s, so volleys end up further
            // apart than this value alone.
            float delayAttack = 1 / _curEnemy.atkRate;

            while (counterTimeSkill > 0)
            {
                yield return new WaitForSeconds(delayAttack);
                // Blood is checked after every wait because the boss can die while the coroutine
                // is suspended.
                if (blood <= 0)
                {
                    yield break;
                }
                if (skeletonAnimation != null)
                {                    
                    skeletonAnimation.loop = false;
                    if (attack != null)
                    {
                        skeletonAnimation.AnimationName = attack.Animation.name;

                    }
                }
                // The bullets are released halfway through the attack animation.
                yield return new WaitForSeconds(attack.Animation.duration / 2);
                for (int i = 0; i < 5; i++)
                {     
                    // Traced for i = 0 to 4, the direction is (-0.4,-1), (-0.2,-0.8), (0,-0.6),
                    // (0.2,-1) and (0.4,-0.8): a downward fan spread evenly in x, with i % 3
                    // changing the downward steepness.
                    Vector2 direction = new Vector2(-0.4f + i * 0.2f, -1 + i % 3 * 0.2f);
                    GameObject bullet = _spawnPoolBullet.Spawn(thornBulletPrefab, thornBulletPos.position, Quaternion.identity).gameObject;
                    bullet.GetComponent<bullet.ThornBullet>().SetDirection(direction);
                    // Each bullet takes the boss's damage from the model as it is at the moment of
                    // the volley.
                    bullet.GetComponent<bullet.ThornBullet>().damage = _curEnemy.damage;
                }
                // The loop waits for the rest of the attack animation, plus a full extra duration
                // and 0.1 s, before returning to idle.
                yield return new WaitForSeconds(attack.Animation.duration + 0.1f);
                if (skeletonAnimation != null)
                {                   
                    skeletonAnimation.loop = true;
                    if (idle != null)
                    {
                        skeletonAnimation.AnimationName = idle.Animation.name;

                    }
                }
            }
            // Reached only if counterTimeSkill becomes zero or less.
            yield return true;
        }

        IEnumerator BossUsedSkill()
        {
            // Keeps the condition of AttachNormal's loop positive. The next skill then comes 5
            // seconds after this coroutine starts.
            counterTimeSkill = 5;
            yield return new WaitForSeconds(5);
            if (blood <= 0)
            {
                yield break;
            }
            // The volley loop is stopped so that no normal attack overlaps the skill animation. It
            // is restarted below once the skill ends.
            if (_attackNormal != null)
            {
                StopCoroutine(_attackNormal);
            }
            Spine.Unity.AnimationReferenceAsset _currentSkill = null;
            // Skill 1 and skill 3 run their effects in separate coroutines timed against their own
            // animations. Skill 2 acts at once by calling TiedUpHero with the model's stun value.
            if (curskill == 1)
            {
                _currentSkill = skill1;                           
                StartCoroutine(BossUsedSkill1());
            }
            else if (curskill == 2)
            {
                _currentSkill = skill2;
                BaseController.CastleIngameController.GetInstance().TiedUpHero(_curEnemy.stun);
            }
            else if (curskill == 3)
            {
                _currentSkill = skill3;
                StartCoroutine(BossUsedSkill3());
            }
         

            if (skeletonAnimation != null)
            {
                skeletonAnimation.loop = false;
                if (_currentSkill!=null)
                {
                    skeletonAnimation.AnimationName = _currentSkill.Animation.name;
                }
            }
            // The counter is advanced before the animation wait, so a stun during the skill
            // already sees the next skill number, or 4 after skill 3.
            curskill++;

            yield return new WaitForSeconds(_currentSkill.Animation.duration + 0.1f);

            skeletonAnimation.loop = true;
            if (idle!=null)
            {
                skeletonAnimation.AnimationName = idle.Animation.name;
            }
            // After skills 1 and 2, a new BossUsedSkill iterator is started, which begins with
            // another 5 s wait, and the volley loop is restarted. Storing both new iterators in
            // the fields lets a stun or death stop them.
            if (curskill < 4)
            {
                _useSkillEnumerator = BossUsedSkill();
                StartCoroutine(_useSkillEnumerator);
                _attackNormal = AttachNormal();
                StartCoroutine(_attackNormal);
            }
            else
            {
                // After skill 3, the boss waits one more second, then marks itself Invisible,
                // schedules its return 8 s later and deactivates.
                yield return new WaitForSeconds(1);               
                enemyStatus = EnemyStatus.Invisible;
                // Invoke looks the method up by its name string, so renaming
                // ShowBossAfterInvisible would silently stop the boss from reappearing.
                Invoke("ShowBossAfterInvisible", 8);
                this.gameObject.SetActive(false);
            }
        }
        IEnumerator BossUsedSkill1()
        {
            // There are two waves, each after 40% of the skill1 duration. With a 2 s animation,
            // the right-side wave fires at 0.8 s and the left-side wave at 1.6 s.
            yield return new WaitForSeconds(skill1.Animation.duration / 2.5f);
                for (int i = 0; i < 5; i++)
                {
                    // Here x runs 0, -0.1, -0.2, -0.3, -0.4, so bullets from the right point lean
                    // left. The left wave below uses the mirrored +0.1 * i.
                    Vector2 direction = new Vector2(-0.1f * i , -1 + i % 3 * 0.2f);
                    GameObject bullet = _spawnPoolBullet.Spawn(thornBulletPrefab, skill1BulletPosRight.position, Quaternion.identity).gameObject;
                    bullet.GetComponent<bullet.ThornBullet>().SetDirection(direction);
                    bullet.GetComponent<bullet.ThornBullet>().damage = _curEnemy.damage;
                }
            yield return new WaitForSeconds(skill1.Animation.duration / 2.5f);
            for (int i = 0; i < 5; i++)
            {
                Vector2 direction = new Vector2(0.1f * i, -1 + i % 3 * 0.2f);
                GameObject bullet = _spawnPoolBullet.Spawn(thornBulletPrefab, skill1BulletPosLeft.position, Quaternion.identity).gameObject;
                bullet.GetComponent<bullet.ThornBullet>().SetDirection(direction);
                bullet.GetComponent<bullet.ThornBullet>().damage = _curEnemy.damage;
            }

        }

        IEnumerator BossUsedSkill3()
        {
            // The eggs are released after 40% of the skill3 animation, and only if the boss is
            // still alive by then.
            yield return new WaitForSeconds(skill3.Animation.duration / 2.5f);

            if (blood <= 0)
            {
                yield break;
            }
            // Exceptions thrown while creating eggs and scheduling their tweens are discarded. The
            // tween callbacks run later, outside this try.
            try
            {
                // The wave manager is captured once so the delayed callbacks can use it.
                DataManager.EnemyWaveManager _enemyWave = DataManager.EnemyWaveManager.Instance;
                // The thornEgg template's current position is both the starting point of every egg
                // and the base for the row heights.
                Vector2 thornPos = thornEgg.transform.position;
                // Two rows of five gives ten eggs. Each one moves to x = -2 + j (-2 to 2) and y =
                // start y - 3 - i, and each column starts 0.2 s after the previous one.
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        GameObject _eggThorn = GameObject.Instantiate(thornEgg, thornEgg.transform.position, Quaternion.identity);
                        _eggThorn.SetActive(true);
                        LeanTween.move(_eggThorn, new Vector2(-2f + j, thornPos.y - 3 - i), 0.4f).setDelay(j * 0.2f).setOnComplete(() =>
                        {
                            // These tweens move the boss to its own position, so they only act as
                            // timers. The egg's first child is shown 0.5 s after landing, and the
                            // enemy is spawned and the egg destroyed 0.75 s later.
                            LeanTween.move(this.gameObject, this.transform.position, 0.1f).setDelay(0.5f).setOnComplete(() =>
                            {
                                _eggThorn.transform.GetChild(0).gameObject.SetActive(true);
                                LeanTween.move(this.gameObject, this.transform.position, 0.1f).setDelay(0.75f).setOnComplete(() =>
                                {
                                    // The Unity null check is false for an egg that has already
                                    // been destroyed, so a removed egg neither spawns an enemy nor
                                    // gets destroyed twice.
                                    if (_enemyWave != null && _eggThorn != null)
                                    {
                                        _enemyWave.BossCallEnemySpawn(thornEnemyPrefab, (Vector2)_eggThorn.transform.position, 2);
                                    }
                                    if (_eggThorn != null)
                                    {
                                        Destroy(_eggThorn);
                                    }
                                });
                            });
                        });
                    }
                }                
            }
            catch
            {


            }
        }
        void ShowBossAfterInvisible()
        {
            // The boss comes back at the start of the cycle, with skill 1.
            curskill = 1;
            // The point is chosen with the same reroll rule as in SetBossPos, so the boss never
            // reappears at the point it just left when more than one exists.
            int _pos = UnityEngine.Random.Range(0, bossPos.Length);
            while (_pos == curPos && bossPos.Length > 1)
            {
               _pos= UnityEngine.Random.Range(0, bossPos.Length);
            }
            curPos = _pos;
            this.gameObject.transform.position = bossPos[curPos].position;
            GameObject effect = GameObject.Instantiate(thornBossSpawnEffect, bossPos[curPos].position, Quaternion.identity);
            effect.transform.position = new Vector3(effect.transform.position.x, effect.transform.position.y, -3f);
            Destroy(effect, 4f);
            // The object must be active again before StartCoroutine, because Unity cannot start
            // coroutines on an inactive GameObject.
            this.gameObject.SetActive(true);
            if (_attackNormal != null)
            {
                StopCoroutine(_attackNormal);
            }
            _attackNormal = AttachNormal();
            StartCoroutine(_attackNormal);
            enemyStatus = EnemyStatus.Attack;
            if (_useSkillEnumerator != null)
            {
                StopCoroutine(_useSkillEnumerator);
            }
            _useSkillEnumerator = BossUsedSkill();
            StartCoroutine(_useSkillEnumerator);
        }
        /// <summary>
        /// Stun stops both loops; when the stun ends, both restart, and the skill cycle continues
        /// from the current curskill, or the boss hides if skill 3 was already used.
        /// </summary>
        public override void EnemyHadStun()
        {
            base.EnemyHadStun();
            // The branch depends on the value of isStun after the base stun handling has run.
            if (isStun)
            {
                if (_attackNormal != null)
                {
                    StopCoroutine(_attackNormal);
                }
                if (_useSkillEnumerator != null)
                {
                    StopCoroutine(_useSkillEnumerator);
                }
            }
            else if (curskill >= 4)
            {
                // These are the same hiding steps BossUsedSkill takes after skill 3, including the
                // 8 s delayed return.
                enemyStatus = EnemyStatus.Invisible;
                Invoke("ShowBossAfterInvisible", 8);
                this.gameObject.SetActive(false);
            }
            else
            {
                // Fresh iterators begin from the top, so the volley delay and the 5 s skill
                // countdown both restart. BossUsedSkill1 or BossUsedSkill3 coroutines already
                // running are not held by these handles and keep going through a stun.
                _attackNormal = AttachNormal();
                StartCoroutine(_attackNormal);
                _useSkillEnumerator = BossUsedSkill();
                StartCoroutine(_useSkillEnumerator);
            }

        }
        protected override void EnemyDie(Vector2 direction)
        {
            // Only the skill loop is stopped here. AttachNormal exits on its own at its next blood
            // check.
            if (_useSkillEnumerator != null)
            {
                StopCoroutine(_useSkillEnumerator);
            }
            base.EnemyDie(direction);
        }
    }
}
