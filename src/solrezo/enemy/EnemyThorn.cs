/*
 * Walks a thorn enemy toward the castle and, once it is within atkRange vertically, stops it and
 * fires thorn bullets straight down. SetEnemy must run first, because it caches the castle
 * transform and the "Bullet" pool that Update and the attack coroutine rely on. Update switches
 * the state from Moving to Attack exactly once and starts the coroutine. The coroutine repeats an
 * attack cycle at atkRate for as long as blood stays positive.
 */
using UnityEngine;
using System.Collections;
using Solrezo.Base;
using Spine.Unity;
using solrezo.bullet;
using Solrezo.Character;
using PathologicalGames;
using solrezo.model;

namespace solrezo.enemy
{
    public class EnemyThorn : Enemy
    {
        [Space(10)]
        [SerializeField] float rangeAtk = 3f;
        [SerializeField] Transform thornBulletPos;
        [SerializeField] GameObject thornBulletPrefab;

        private SpawnPool _spawnPoolBullet;
        bool isMove = true;
        private Transform _castle;

        private void Update()
        {
            if (enemyStatus == EnemyStatus.Moving )
            {
                if (_gamePlayController == null)
                {
                    return;
                }
                // Only the vertical gap counts, because the castle point is projected onto this
                // enemy's x position.
                float distance = Vector2.Distance(this.transform.position, new Vector2(this.transform.position.x, _castle.position.y));
                // Moving the state to Attack also stops this check from running again, so only one
                // coroutine is started.
                if (_curEnemy.atkRange >= distance)
                {
                    enemyStatus = EnemyStatus.Attack;
                    _moveObj.enabled = false;
                    StartCoroutine(AttackCastle());
                    if (footDust != null)
                    {
                     
                        footDust.gameObject.SetActive(true);
                        ParticleSystem.Burst newBurst = footDust.emission.GetBurst(0);
                        newBurst.repeatInterval = 30;
                        footDust.emission.SetBurst(0, newBurst);
                    }
                }
            }
        }
        public override void SetEnemy(EnemyModel _enemyWaveModel)
        {
            base.SetEnemy(_enemyWaveModel);
            _castle = _gamePlayController.castle;
            enemyStatus = EnemyStatus.Moving;
            _spawnPoolBullet = PathologicalGames.PoolManager.Pools["Bullet"];
        }

        /// <summary>
        /// Each cycle lasts 1 / atkRate. The bullet leaves after the attack animation's duration
        /// divided by 1.1, and the rest of the period is spent waiting. For example, at atkRate 0.5
        /// with a 1.1 s animation, the enemy waits 1 s, fires, then waits another 1 s. While
        /// stunned, or while the game is not in Play, it waits a full period without attacking.
        /// </summary>
        IEnumerator AttackCastle()
        {
            if (blood > 0)
            {
                while (blood > 0)
                {
                    if (isStun)
                    {
                        yield return new WaitForSeconds(1f / _curEnemy.atkRate);
                        continue;
                    }
                  

                    if (BaseController.GamePlayController.GetInstance().gameStatus != BaseController.GameStatus.Play)
                    {
                        yield return new WaitForSeconds(1f / _curEnemy.atkRate);
                        continue;
                    }
                    EnemyAttack();
                   
                    yield return new WaitForSeconds(attack.Animation.duration / 1.1f);
                    // Stops without firing if blood dropped below zero during the wind-up.
                    if (blood < 0)
                    {

                        yield break;
                    }
                    GameObject bullet = _spawnPoolBullet.Spawn(thornBulletPrefab, thornBulletPos.position, Quaternion.identity).gameObject;
                    bullet.GetComponent<ThornBullet>().SetDirection(Vector3.down);
                    bullet.GetComponent<ThornBullet>().damage = _curEnemy.damage;
                    SoundManager.GetInstance().PlaySoundAtPoint(SoundManager.Thorn_Attack, thornBulletPos, 1);
                    yield return new WaitForSeconds(1f / _curEnemy.atkRate - attack.Animation.duration / 1.1f);

                }

            }
            yield return true;
        }

    }
}
