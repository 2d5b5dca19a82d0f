/*
 * Runs a walking boss that from time to time leaps onto the castle, hits it twice, then leaps to a
 * random point and walks again, and that every 20 seconds uses one of three skills in rotation.
 * OnBecameVisible starts AttachNormal and, for a boss that is not a clone, BossUsedSkill; SetEnemy
 * stops both and resets the flags. The two loops coordinate through isAtackNormal and isUsedSkill:
 * each waits in 2-second steps while the other's flag is set, and the skill helpers also wait out
 * a running leap. Skill 1 spawns two weaker pooled copies of this same object marked as clones,
 * skill 2 hatches ten sand eggs into enemies once per setup, and skill 3 fires three bullets.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
namespace solrezo.enemy
{
    public class BossTombKeeper : Enemy
    {    
        Transform[] bossPos;

        [SerializeField]
        Transform bulletPos;
        [SerializeField]
        GameObject bulletPrefab;
        [SerializeField]
        GameObject curBigStone;
        [SerializeField]
        Transform[] listPosAtackNomalPos;

        private IEnumerator _attackNormal;
        private IEnumerator _useSkillEnumerator;


        [SerializeField]
        GameObject sandEnemyPrefabs;
        [SerializeField]
        GameObject sandEggs;
        [Header("Action settings")]
        [SerializeField] Spine.Unity.AnimationReferenceAsset skill1;
        [SerializeField] Spine.Unity.AnimationReferenceAsset skill2;
        [SerializeField] Spine.Unity.AnimationReferenceAsset skill3;

        [SerializeField] Spine.Unity.AnimationReferenceAsset jumpUpAnim;
        [SerializeField] Spine.Unity.AnimationReferenceAsset jumpDownAnim;

        /// <summary>
        /// AttachNormal keeps looping while this is positive. Nothing in this class changes it.
        /// </summary>
        public float counterTimeSkills = 20;
        /// <summary>
        /// Seconds between leap attacks, with delayTime added. Clones spawned by skill 1 get 7 and
        /// 12 so their leaps do not line up.
        /// </summary>
        public float timeDelay2Attacks = 10;
        /// <summary>
        /// True while a skill animation plays. AttachNormal will not start a leap while it is set.
        /// </summary>
        private bool isUsedSkill;
        /// <summary>
        /// Becomes true at the takeoff of a leap and stays true until the next round of
        /// AttachNormal begins, so BossUsedSkill and the skill helpers wait through the whole leap
        /// sequence.
        /// </summary>
        private bool isAtackNormal;
        int curskill = 1; // 3 skill
        /// <summary>
        /// Extra delay before the first leap after becoming visible. It is set to 5 there and
        /// zeroed after the first wait, so with the defaults the first leap comes at 15 s and later
        /// ones every 10 s.
        /// </summary>
        float delayTime = 5f;
        SpawnPool _spawnPoolBullet;
        /// <summary>
        /// Limits the skill-2 egg hatching to once between SetEnemy calls. The skill-2 animation
        /// still plays every rotation.
        /// </summary>
        private bool isUsedSkill2 = false;
        [HideInInspector]
        public bool isClone = false;
        public override void OnBecameVisible()
        {
            base.OnBecameVisible();
            // Each time the boss becomes visible, the longer first wait is restored.
            delayTime = 5.0f;
            if (_attackNormal != null)
            {
                StopCoroutine(_attackNormal);
            }
            
            _attackNormal = AttachNormal();
            StartCoroutine(_attackNormal);

            if (_useSkillEnumerator != null)
            {
                StopCoroutine(_useSkillEnumerator);
            }

            // The collider is switched back on because a leap that was interrupted could have left
            // it disabled.
            base.gameObject.GetComponent<Collider2D>().enabled = true;
            // Clones only leap-attack; only the original boss runs the skill rotation.
            if (!isClone)
            {
                _useSkillEnumerator = BossUsedSkill();
                StartCoroutine(_useSkillEnumerator);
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
            if (skeletonAnimation != null)
            {
                if (move != null)
                {
                    // The move animation is queued on track 0, looping, to follow the current one
                    // with no extra delay.
                    skeletonAnimation.AnimationState.AddAnimation(0, move.name, true, 0);
                    if (_curEnemy != null)
                    {
                        // Playback is only sped up, never slowed. For example, speed 3 with
                        // defaultSpeed 2 gives timeScale 1.5.
                        if (_curEnemy.speed > defaultSpeed)
                        {
                            skeletonAnimation.timeScale = _curEnemy.speed / defaultSpeed;
                           
                        }
                    }
                    if (footDust != null)
                    {
                        footDust.gameObject.SetActive(true);
                        // A burst is a struct copy, so the changed interval only takes effect once
                        // it is written back with SetBurst.
                        var burst = footDust.emission.GetBurst(0);
                            // The dust burst repeats twice per move cycle at the current playback
                            // rate. For example, a 1 s move animation at timeScale 1.5 gives 1 / 3
                            // ≈ 0.33 s.
                            burst.repeatInterval = move.Animation.duration / (2* skeletonAnimation.timeScale);
                        footDust.emission.SetBurst(0, burst);
                    }
                }
            }
        }
        public override void SetEnemy(solrezo.model.EnemyModel _enemyWaveModel)
        {
            _spawnPoolBullet = PoolManager.Pools["Bullet"];
            stunObj.SetActive(false);        
            
            base.SetEnemy(_enemyWaveModel);          
            if (_attackNormal != null)
            {
                StopCoroutine(_attackNormal);
            }
            // Neither loop is restarted here; they start in OnBecameVisible.
            enemyStatus = EnemyStatus.Moving;
            if (_useSkillEnumerator != null)
            {
                StopCoroutine(_useSkillEnumerator);
            }
            isUsedSkill = false;
            // The clone flag is cleared on every setup. BossUsedSkill1 sets it again on its copies
            // after calling SetEnemy.
            isClone = false;
            isUsedSkill2 = false;
        }




        /// <summary>
        /// The empty override means trigger contacts do nothing for this boss, and the base
        /// handling is skipped.
        /// </summary>
        public override void OnTriggerEnter2D(Collider2D other)
        {
            
        }

        /// <summary>
        /// Every delayTime seconds (the parameter, not the field), while the mover is moving at a
        /// positive speed, this shakes the camera with the first shake preset and plays a footstep
        /// sound.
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
                        Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake(Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.ShakePresets[0]);
                        SoundManager.GetInstance().PlaySound("golem_foot_step", 1f);
                    }
                }
            }

        }

        IEnumerator AttachNormal()
        {
            while (counterTimeSkills > 0)
            {
                isAtackNormal = false;
                // The round waits timeDelay2Attacks plus delayTime, for example 10 + 5 = 15 s the
                // first time and 10 s afterwards.
                yield return new WaitForSeconds(timeDelay2Attacks + delayTime);
                while (isUsedSkill)
                {
                    yield return new WaitForSeconds(2);
                }
                delayTime = 0;
                if (!isUsedSkill)
                {                   
                    // The mover is stopped and disabled before the leap so that it does not move
                    // the boss during the jump.
                    _moveObj.SetMoveSpeed(0, 0);
                    _moveObj.enabled = false;
                    if (blood <= 0)
                    {
                        yield break;
                    }
                    // When the boss is stunned or the game is not in Play, nothing below runs in
                    // this round, and the loop goes back to waiting.
                    if (!isStun && _gamePlayController.gameStatus == BaseController.GameStatus.Play)
                    {
                        isAtackNormal = true;
                        // The collider and health bar are hidden while the boss is airborne and
                        // restored after each landing.
                        this.gameObject.GetComponent<Collider2D>().enabled = false;
                        skeletonAnimation.loop = false;
                        skeletonAnimation.AnimationName = jumpUpAnim.Animation.name;
                        skeletonAnimation.timeScale = 1;
                        heathObj.SetActive(false);
                        yield return new WaitForSeconds(jumpUpAnim.Animation.duration + 0.2f);
                        if (blood <= 0)
                        {
                            yield break;
                        }
                        var castle = BaseController.CastleIngameController.GetInstance();
                        // The boss lands 0.5 above the castle's position, with z set to y - 1. For
                        // example, castle y 2 gives (x, 2.5, 1.5). The transform and the mover are
                        // both given the same point so the two agree.
                        this.gameObject.transform.position = new Vector3(castle.transform.position.x, castle.transform.position.y + 0.5f, (castle.transform.position.y + 0.5f) - 1);
                        _moveObj.SetPostion(new Vector3(castle.transform.position.x, castle.transform.position.y + 0.5f, (castle.transform.position.y + 0.5f) - 1));
                        skeletonAnimation.AnimationName = jumpDownAnim.Animation.name;
                        yield return new WaitForSeconds(jumpDownAnim.Animation.duration + 0.2f);     
                        
                        this.gameObject.GetComponent<Collider2D>().enabled = true;
                        heathObj.SetActive(true);
                        if (blood <= 0)
                        {
                            yield break;
                        }

                        skeletonAnimation.AnimationName = attack.Animation.name;
                        // The castle takes one hit at the start of the attack animation and a
                        // second one with the skill3 animation below, so there are two hits per
                        // landing.
                        castle.EnemyAttack(_curEnemy.damage, 0);                        
                        yield return new WaitForSeconds(attack.Animation.duration + 0.1f);                        
                        skeletonAnimation.AnimationName = idle.Animation.name;
                        yield return new WaitForSeconds(0.3f);
                        if (blood <= 0)
                        {
                            yield break;
                        }
                        skeletonAnimation.AnimationName = skill3.Animation.name;
                        castle.EnemyAttack(_curEnemy.damage, 0);
                        yield return new WaitForSeconds(skill3.Animation.duration + 0.1f);                        
                        if (blood <= 0)
                        {
                            yield break;
                        }
                        skeletonAnimation.loop = true;
                        skeletonAnimation.AnimationName = idle.Animation.name;
                        yield return new WaitForSeconds(1);
                        if (blood <= 0)
                        {
                            yield break;
                        }
                        skeletonAnimation.loop = false;


                        this.gameObject.GetComponent<Collider2D>().enabled = false;
                        heathObj.SetActive(false);
                        skeletonAnimation.AnimationName = jumpUpAnim.Animation.name;
                        yield return new WaitForSeconds(jumpUpAnim.Animation.duration + 0.2f);
                        if (blood <= 0)
                        {
                            yield break;
                        }                       
                        // The return point is a random x between -2 and 2 and a random y between 3
                        // and 6, with z again set to y - 1.
                        float randomPosX = UnityEngine.Random.Range(-2f, 2f);
                        float randomPosY = UnityEngine.Random.Range(3f, 6f);
                        this.gameObject.transform.position = new Vector3(randomPosX, randomPosY, randomPosY - 1);
                        _moveObj.SetPostion(new Vector3(randomPosX, randomPosY, randomPosY - 1));
                        yield return new WaitForSeconds(0.1f);
                        skeletonAnimation.AnimationName = jumpDownAnim.Animation.name;
                        yield return new WaitForSeconds(jumpDownAnim.Animation.duration + 0.1f);
                        this.gameObject.GetComponent<Collider2D>().enabled = true;
                        heathObj.SetActive(true);

                        if (blood <= 0)
                        {
                            yield break;
                        }                        

                        if (skeletonAnimation != null)
                        {
                            skeletonAnimation.loop = true;
                            if (move != null)
                            {
                                skeletonAnimation.AnimationName = move.Animation.name;                               

                            }                                                        
                            // Walking resumes at the model's speed and the mover is re-enabled.
                            // The position is then applied again to both the transform and the
                            // mover.
                            _moveObj.SetMoveSpeed(_curEnemy.speed, 0);
                            enemyStatus = EnemyStatus.Moving;
                            _moveObj.enabled = true;
                            this.gameObject.transform.position = new Vector3(randomPosX, randomPosY, randomPosY - 1);
                            _moveObj.SetPostion(new Vector3(randomPosX, randomPosY, randomPosY - 1));
                        }
                    }
                }               
            }
            yield return true;
        }

        IEnumerator BossUsedSkill()
        {
            while (blood > 0)
            {

                // This is a fixed 20 s between skills, separate from counterTimeSkills. If a leap
                // is running, the skill waits in 2 s steps until it ends.
                yield return new WaitForSeconds(20);
                while (isAtackNormal)
                {
                    yield return new WaitForSeconds(2);
                }
                _moveObj.SetMoveSpeed(0, 0);

                if (blood <= 0)
                {
                    yield break;
                }
                Spine.Unity.AnimationReferenceAsset _currentSkill = null;
                // Setting this flag holds AttachNormal back until the skill finishes and the flag
                // is cleared below.
                isUsedSkill = true;
                // Skills rotate 1, 2, 3, then back to 1, because curskill wraps after 3.
                if (curskill == 1)
                {
                    _currentSkill = skill1;
                    StartCoroutine(BossUsedSkill1());
                }
                else if (curskill == 2)
                {
                    _currentSkill = skill2;
                    if (!isUsedSkill2)
                    {
                        StartCoroutine(BossUsedSkill2());
                    }
                    isUsedSkill2 = true;

                }
                else if (curskill == 3)
                {
                    _currentSkill = skill3;
                    StartCoroutine(BossUsedSkill3());
                }

                if (skeletonAnimation!=null)
                {
                    skeletonAnimation.loop = false;
                    if (_currentSkill!=null)
                    {
                        skeletonAnimation.AnimationName = _currentSkill.Animation.name;
                    }
                }
                curskill++;
                if (curskill > 3)
                    curskill = 1;
                yield return new WaitForSeconds(_currentSkill.Animation.duration + 0.1f);
                if (blood <= 0)
                {
                    yield break;
                }

                skeletonAnimation.loop = true;
                if (move!=null)
                {
                    skeletonAnimation.AnimationName = move.Animation.name;
                }
                // Walking is restored and isUsedSkill is cleared, which lets AttachNormal start
                // its next leap.
                _moveObj.SetMoveSpeed(_curEnemy.speed, 0);
                enemyStatus = EnemyStatus.Moving;
                isUsedSkill = false;
            }
        }
        IEnumerator BossUsedSkill1()
        {
            // The copies appear once the full skill1 animation has played, after any leap in
            // progress.
            yield return new WaitForSeconds(skill1.Animation.duration);

            while (isAtackNormal)
            {
                yield return new WaitForSeconds(1);
            }
            if (blood <= 0)
            {
                yield break;
            }
            // The copies give no coins and get 5% of the boss's blood, with a floor of 10. For
            // example, 1000 gives 50, and 120 gives 6, which is raised to 10.
            model.EnemyModel _model1 = new model.EnemyModel();
            _model1.CopyByOther(_curEnemy);
            _model1.minCoinRefund = 0;
            _model1.maxcoinRefund = 0;
            _model1.blood = _curEnemy.blood * 0.05f;
            if (_model1.blood < 10)
            {
                _model1.blood = 10;
            }
            // The second copy gets its own model object, copied from the first.
            model.EnemyModel _model2 = new model.EnemyModel();
            _model2.CopyByOther(_model1);
            SpawnPool _spawnPool = PoolManager.Pools["Enemy"];
            Vector3 pos1 = this.transform.position + new Vector3(-2, 0, 0);
            Vector3 pos2 = this.transform.position + new Vector3(2f, 0, 0);
            // This object's own transform serves as the prefab, so the pool spawns copies of this
            // boss 2 units to the left and right.
            GameObject _enemy1 = _spawnPool.Spawn(this.transform, pos1, Quaternion.identity).gameObject;
            GameObject _enemy2 = _spawnPool.Spawn(this.transform, pos2, Quaternion.identity).gameObject;
            DataManager.EnemyWaveManager _enemyWave = DataManager.EnemyWaveManager.Instance;
            // SetEnemy must come before the flag writes, because SetEnemy clears isClone.
            // Reversing the order would let the copies run the skill rotation.
            _enemy1.GetComponent<Enemy>().SetEnemy(_model1);
            _enemy2.GetComponent<Enemy>().SetEnemy(_model2);
            _enemy1.GetComponent<BossTombKeeper>().isClone = true;
            _enemy2.GetComponent<BossTombKeeper>().isClone = true;
            _enemy1.GetComponent<BossTombKeeper>().timeDelay2Attacks = 7f;
            _enemy2.GetComponent<BossTombKeeper>().timeDelay2Attacks = 12;
            // Both copies are registered with the wave manager as new enemies.
            _enemyWave.SpawnNewEnemy(_enemy1);
            _enemyWave.SpawnNewEnemy(_enemy2);
        }
        IEnumerator BossUsedSkill2()
        {
            // The eggs are released halfway through the skill2 animation, once any leap has
            // finished.
            yield return new WaitForSeconds(skill2.Animation.duration / 2);
            while (isAtackNormal)
            {
                yield return new WaitForSeconds(1);
            }
            if (blood <= 0)
            {
                yield break;
            }
            try
            {
                DataManager.EnemyWaveManager _enemyWave = DataManager.EnemyWaveManager.Instance;
                // This is the same egg pattern as the thorn boss: ten eggs fan out to x -2 to 2 in
                // two rows below the template's position, and after the boss-self timer tweens
                // each one spawns sandEnemyPrefabs where it landed.
                Vector2 thornPos = sandEggs.transform.position;
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        GameObject _eggThorn = GameObject.Instantiate(sandEggs, sandEggs.transform.position, Quaternion.identity);
                        _eggThorn.SetActive(true);
                        LeanTween.move(_eggThorn, new Vector2(-2f + j, thornPos.y - 3 - i), 0.4f).setDelay(j * 0.2f).setOnComplete(() =>
                        {
                            LeanTween.move(this.gameObject, this.transform.position, 0.1f).setDelay(0.5f).setOnComplete(() =>
                            {
                                _eggThorn.transform.GetChild(0).gameObject.SetActive(true);
                                LeanTween.move(this.gameObject, this.transform.position, 0.1f).setDelay(0.75f).setOnComplete(() =>
                                {
                                    if (_enemyWave != null && _eggThorn != null)
                                    {
                                        _enemyWave.BossCallEnemySpawn(sandEnemyPrefabs, (Vector2)_eggThorn.transform.position, 14);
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
        IEnumerator BossUsedSkill3()
        {
            // The bullets wait half the skill2 duration, then for any leap to finish in 0.2 s
            // steps.
            yield return new WaitForSeconds(skill2.Animation.duration / 2);
            while (isAtackNormal)
            {
                yield return new WaitForSeconds(0.2f);
            }
            if (blood <= 0)
            {
                yield break;
            }
            // Exceptions from spawning or setting up the bullets are discarded.
            try
            {

                for (int i = 0; i < 3; i++)
                {
                    // Traced for i = 0 to 2, the direction is (-0.2,-1), (0,-0.8) and (0.2,-1): a
                    // narrow three-bullet fan pointing down.
                    Vector2 direction = new Vector2(-0.2f + i * 0.2f, -1 + i % 2 * 0.2f);
                    GameObject bullet = _spawnPoolBullet.Spawn(bulletPrefab, bulletPos.position, Quaternion.identity).gameObject;
                    bullet.GetComponent<bullet.ThornBullet>().SetDirection(direction);
                    // These bullets do 1.5 times the boss's damage from the model.
                    bullet.GetComponent<bullet.ThornBullet>().damage = _curEnemy.damage * 1.5f;
                }

            }
            catch
            {


            }
        }
    }
}
