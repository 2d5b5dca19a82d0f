/*
 * Moves an enemy toward the castle in discrete hops and shoots downward, rather than walking
 * steadily. EnemyMove uses the distance to the castle to choose between starting the hop coroutine
 * and attacking on the spot. The hop loop attacks after every _stepToAttack hops and keeps
 * attacking once in range. _isAttacking stays set for a whole attack plus a one-second cooldown
 * and blocks EnemyMove from starting anything new; OnDisable clears it along with the hop
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.BaseController;
using PathologicalGames;
using UnityEngine;

namespace solrezo.enemy
{
    public class EnemyDevilFrog : Enemy
    {
        [SerializeField] [Range(1,10)]
        private int _stepToAttack = 2;

        /// <summary>
        /// EnemyMove compares this with the full 2D distance, but FrogMove compares it only with
        /// the vertical gap.
        /// </summary>
        [SerializeField] private float _distanceToStopMove = 6;
        [Space(10)]


        public ParticleSystem footBegin;
        public ParticleSystem footEnd;
        GameObject _castleObj;
        [Header("Attack")]
        [SerializeField] private GameObject _bulletPrefab;

        private int _stepCount = 0;
        IEnumerator frogMoveEnumerator;
        bool _isAttacking = false;
        bool _isInRange = false;

        public override void EnemyMove()
        {

            if (_moveObj != null)
            {
                _moveObj.isMove = true;
                _moveObj.enabled = true;
            }
            enemyStatus = EnemyStatus.Moving;
            _castleObj = CastleIngameController.GetInstance().gameObject;

            skeletonAnimation.timeScale = 1;
            float distance = Vector2.Distance(this.transform.position,
                CastleIngameController.GetInstance().transform.position);

             // A call during an attack does nothing; the running coroutine keeps control.
             if(_isAttacking == false)
             {
                 if (distance > _distanceToStopMove)
                 {
                     if(frogMoveEnumerator != null)
                        StopCoroutine(frogMoveEnumerator);
                     
                     frogMoveEnumerator = FrogMove();
                     StartCoroutine(frogMoveEnumerator);
                 }
                 else
                 {
                     if(frogMoveEnumerator != null)
                        StopCoroutine(frogMoveEnumerator);
                     
                     StartCoroutine(DoAttack());
                 }

             }
             
            
                  

        }

        /// <summary>
        /// Clearing the flag matters because DoAttack leaves it set when it stops on death, which
        /// would block EnemyMove when the object is reused.
        /// </summary>
        private void OnDisable()
        {
            if(frogMoveEnumerator != null)
                StopCoroutine(frogMoveEnumerator);
            _isAttacking = false;
            
        }

        IEnumerator DoAttack()
        {
            // Off screen or invisible, no attack happens and the flag is left unchanged.
            if (_isShowOnScene == false || _isInvisable)
                yield break;
            _isAttacking = true;
            // The bullet spawns 0.6 s after these animations are set.
            SetAnimation(move.name, 1, false);
            SetAnimation(attack.name, 1, false);
            
            yield return new WaitForSeconds(0.6f);
            if (enemyStatus == EnemyStatus.Die)
                yield break;
            var t = PoolManager.Pools["Bullet"].Spawn(_bulletPrefab, transform.position, Quaternion.identity).gameObject;
            t.GetComponent<bullet.ThornBullet>().SetDirection(Vector3.down);
            t.GetComponent<bullet.ThornBullet>().damage = this._curEnemy.damage;
            
            
            
            // The flag covers the attack duration plus 1 s; a 1.2 s attack keeps _isAttacking true
            // for 2.2 s.
            yield return new WaitForSeconds(attack.Animation.duration - 0.6f);
            yield return new WaitForSeconds(1f);
            _isAttacking = false;
            
        }
        
        
        
        IEnumerator FrogMove()
        {
            

            while (true)
            {
                if (Mathf.Abs(this.transform.position.y - CastleIngameController.GetInstance().transform.position.y) > _distanceToStopMove)
                {
                    if(_moveObj.isActiveAndEnabled && _moveObj.isMove)
                    {
                        if (footEnd != null)
                        {
                            footEnd.gameObject.SetActive(false);
                        }
                    

                        Vector3 cur = this.transform.position;
                        // Hop length scales with speed and animation length; speed 5, timeScale 1
                        // and duration 1 give 5 * 1 * 1 / 5 = 1 unit.
                        float distanceMove = this._curEnemy.speed * skeletonAnimation.timeScale * move.Animation.duration / 5.0f;
                        // z is set to the same value as y.
                        Vector3 attackPoint =
                            new Vector3(cur.x, cur.y - distanceMove,  cur.y - distanceMove);

                        // Within 1.5 units of the castle the target is raised by 1.5, not snapped
                        // to the limit; with castle y 0, a target of 1.0 becomes 2.5.
                        if (attackPoint.y < _castleObj.transform.position.y + 1.5f)
                            attackPoint = new Vector3(attackPoint.x, attackPoint.y + 1.5f, attackPoint.y + 1.5f);
                        SetAnimation(attack.name, 1.0f, false);
                        SetAnimation(move.name, 1, false);
                        // Tweening the foot effect to its own position works only as a 0.3 s timer
                        // before it is shown.
                        LeanTween.move(footBegin.gameObject, footBegin.transform.position, 0.3f).setOnComplete(() =>
                        {
                            footBegin.gameObject.SetActive(true);
                        });
                        // The body starts after the same 0.3 s and lands 0.4 s before the
                        // animation ends.
                        LeanTween
                            .move(this.gameObject, attackPoint,
                                skeletonAnimation.timeScale * move.Animation.duration - 0.4f).setDelay(0.3f)
                            .setOnComplete(() =>
                            {
                                if (footEnd != null)
                                {
                                    footEnd.gameObject.SetActive(true);
                                    footBegin.gameObject.SetActive(false);
                                }

                                if(_moveObj.isActiveAndEnabled && _moveObj.isMove)
                                    skeletonAnimation.AnimationState.AddEmptyAnimation(0, 0, 0.2f);
                            });
                        // Covers the 0.3 s delay, the tween and 0.7 s more; with duration 1 this
                        // is 1.7 s per hop.
                        yield return new WaitForSeconds(1f + skeletonAnimation.timeScale* move.Animation.duration - 0.3f);
                    
                        _stepCount++;
                        if (_stepCount >= _stepToAttack)
                        {
                            // Waits for the whole attack, cooldown included, before counting hops
                            // again.
                            yield return StartCoroutine( DoAttack());
                            _stepCount = 0;
                        }
                        else
                        {
                            skeletonAnimation.AnimationState.AddEmptyAnimation(0, 0, 0f);
                            yield return new WaitForSeconds(0.5f);
                        }
                    }
                    else
                    {
                        // With the mover paused or disabled, both foot effects are hidden and the
                        // loop checks again each second.
                        if(footBegin.gameObject.activeSelf)
                            footBegin.gameObject.SetActive(false);
                        if(footEnd.gameObject.activeSelf)
                            footEnd.gameObject.SetActive(false);
                        yield return new WaitForSeconds(1f);
                    }
                    
                }
                else
                {
                    // Once within range on the y axis, the frog attacks back to back and makes no
                    // more hops.
                    yield return StartCoroutine(DoAttack());
                }
                

            }

            
        }
    }

}
