/*
 * Runs an orc rider at high speed until it comes within _distanceToStopRun of the castle, then
 * drops back to normal speed for good. Both Update and EnemyMove make that switch. ResetFromPool
 * turns high speed back on, so a reused rider charges again.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.U2D;
using Solrezo.Character;
using Random = UnityEngine.Random;

namespace solrezo.enemy
{
    public class EnemyOrcRider : Enemy
    {
        [Header("Orc Rider")]
        [SerializeField] float _distanceToStopRun = 6.0f;
        void Update()
        {

           if(_moveObj.UseHighSpeed && Vector2.Distance(this.transform.position, BaseController.CastleIngameController.GetInstance().transform.position) <= _distanceToStopRun)
           {
                _moveObj.UseHighSpeed = false;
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
            if (skeletonAnimation == null || move == null)
            {
                return;
            }
            if (_moveObj.UseHighSpeed && Vector2.Distance(this.transform.position, BaseController.CastleIngameController.GetInstance().transform.position) <= _distanceToStopRun)
            {
                _moveObj.UseHighSpeed = false;
            }
            // Animation speeds up only when the slowed move speed is above defaultSpeed. For
            // example, speed 3 with 20% slow gives 2.4, and against a default of 2 the animation
            // plays at 1.2×. Slower movement keeps the speed at 1.
            float speedAnim = 1;
            if (_curEnemy != null)
            {
                float speed = _curEnemy.speed - (_curEnemy.speed * _slowPercent / 100f);
                if (speed > defaultSpeed)
                {
                    speedAnim = speed / defaultSpeed;
                }
            }
            SetAnimation(move.name, speedAnim, true);
        }
        protected override void ResetFromPool()
        {
            if (_moveObj != null)
            {
                // Set before base.ResetFromPool so the reused rider starts with high speed already
                // on.
                _moveObj.UseHighSpeed = true;
            }
            base.ResetFromPool();
        }

    }
}
