/*
 * Enemy that walks until it is within _distanceToAttack of the castle, then stops its mover and
 * loops dive attacks from where it is. Update calls PrepareForAttack once, and the _reachToAttack
 * flag keeps it from repeating. DoAttack and DoIdle then start each other in a cycle until
 * EnemyDie stops all coroutines. ResetFromPool clears the flag so a pooled harpy repeats the
 * approach. Trigger contacts are handled here without calling the base handler: castle contact is
 * ignored and buff zones are collected.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.enemy;
using solrezo.model;
using PathologicalGames;
using UnityEngine;

namespace Solrezo.Base
{
    public class EnemyHarpy : Enemy
    {
        [Header("Harpy")]
        [SerializeField]
        private float _distanceToAttack = 6;
        
        /// <summary>
        /// Set by PrepareForAttack and cleared by ResetFromPool; while it is true, Update does
        /// nothing.
        /// </summary>
        [SerializeField]
        private bool _reachToAttack;
        /// <summary>
        /// The y position before a dive, restored by the return tween in DoAttack.
        /// </summary>
        private Vector3 _oldPosition;
        
        private void Update()
        {
            if (_reachToAttack || !_moveObj.enabled)
            {
                return;
            }

            if (Vector2.Distance(transform.position, CastleIngameController.GetInstance().transform.position) <=
                _distanceToAttack)
            {
                PrepareForAttack();
            }
        }

        public override void OnTriggerEnter2D(Collider2D other)
        {
            // Castle contact is ignored here, so the harpy's castle damage comes from its dive
            // cycle.
            if (other.CompareTag("Castle"))
            {
                return;
            }

            if (other.CompareTag("EnemyBuff"))
            {
                var buff = other.gameObject.GetComponent<EnemyBuff>();
                
                if(buff == null)
                {
                    return;
                }
                // Buffs are keyed by source EnemyId, so repeated contact from the same source
                // raises Stack instead of adding a second entry. The list holds the BuffInfo
                // object itself, so the Stack change is made on the same object the EnemyBuff
                // component holds.
                var temp = _listBuff.Find(b => b.EnemyId == buff.BuffInfo.EnemyId);
                if (temp != null)
                {
                    //update
                    temp.Stack += 1;
                }
                else
                {
                    //new
                    _listBuff.Add(buff.BuffInfo);
                }
            }
        }
        
        protected override IEnumerator EnemyAttach(GameObject _castle)
        {
            if (blood > 0f)
            {
                // One hit lands at once, then one per cycle while blood stays above zero; a cycle
                // lasts 1/atkRate seconds, so atkRate 2 gives 0.5 s.
                _castle.GetComponent<CastleIngameController>().EnemyAttack(_curEnemy.damage);
                while (blood > 0f)
                {
                    if (GamePlayController.GetInstance().gameStatus == GameStatus.Play)
                    {
                        EnemyAttack();
                        yield return new WaitForSeconds(1f / _curEnemy.atkRate);
                        // A stunned harpy still waits out the cycle but deals no damage that time.
                        if (!isStun)
                        {
                            _castle.GetComponent<CastleIngameController>().EnemyAttack(_curEnemy.damage);
                        }
                    }
                    else
                    {
                        // Outside Play the loop only waits, so attacks resume when play returns.
                        yield return new WaitForSeconds(1f / _curEnemy.atkRate);
                    }
                }
            }
            yield return true;
        }
        
        protected override void EnemyDie(Vector2 direction)
        {
            StopCoroutine(DoAttack());
            StopCoroutine(DoIdle());
            // StopAllCoroutines ends the DoAttack/DoIdle cycle and any EnemyAttach loop before the
            // base death logic runs.
            StopAllCoroutines();
            base.EnemyDie(direction);
        }

        protected override void ResetFromPool()
        {
            _reachToAttack = false;
            base.ResetFromPool();
        }

        void PrepareForAttack()
        {
            _reachToAttack = true;
            // With the mover disabled, the dive tweens alone set the harpy's position.
            _moveObj.enabled = false;
            StartCoroutine(DoAttack());
        }
        
        IEnumerator DoAttack()
        {
            enemyStatus = EnemyStatus.Attack;
            _oldPosition = this.transform.position;
            
            var targetPos = CastleIngameController.GetInstance().transform.position;
            
            SetAnimation(move.name,2, true);
            // Dives to one unit above the castle's y, timed to match the 0.5 s wait below.
            this.transform.DOMoveY(targetPos.y + 1, 0.5f);
            
            yield return new WaitForSeconds(0.5f);
            SetAnimation(attack.name,1, false);
            // Damage lands 0.3 s before the attack animation ends.
            yield return new WaitForSeconds(attack.Animation.duration - 0.3f);
            CastleIngameController.GetInstance().EnemyAttack(_curEnemy.damage);
            
            yield return new WaitForSeconds(0.5f);
            SetAnimation(move.name, 1, true);
            // Only y is tweened back to the stored value; x stays where it is.
            this.transform.DOMoveY(_oldPosition.y, 0.5f);
            
            yield return new WaitForSeconds(0.5f);
            // DoIdle waits 2 s and restarts DoAttack, so one full cycle takes the attack animation
            // length plus 3.2 s.
            StartCoroutine(DoIdle());
        }
        
        IEnumerator DoIdle()
        {
            enemyStatus = EnemyStatus.Idle;
            SetAnimation(move.name, 1, true);
            yield return new WaitForSeconds(2);
            StartCoroutine(DoAttack());    
        }
    }
}
