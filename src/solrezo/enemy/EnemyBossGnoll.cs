/*
 * Makes a boss stop mid-walk to play a power display, then walk on. SetEnemy restarts one
 * coroutine for each spawn. That coroutine waits a random delay, then waits until the boss is
 * moving and not stunned. It halts the mover, queues the display and idle animations with a sound,
 * and after the display resumes movement unless the boss has died.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace solrezo.enemy
{

    
    public class EnemyBossGnoll : Enemy
    {
        [Space(10)]
        public AnimationReferenceAsset showPower;
        
        public AudioSource powerSound;

        IEnumerator ShowPowerIEnum;
        public override void SetEnemy(model.EnemyModel _enemyWaveModel)
        {
            base.SetEnemy(_enemyWaveModel);
            if (ShowPowerIEnum != null)
                StopCoroutine(ShowPowerIEnum);
            ShowPowerIEnum = ShowBossPower();
            StartCoroutine(ShowPowerIEnum);
        }

        IEnumerator ShowBossPower()
        {
            // Integer Random.Range excludes 7, so the first display comes 11 to 16 seconds after
            // spawn.
            yield return new WaitForSeconds(10 + Random.Range(1,7));
            while (this.enemyStatus != EnemyStatus.Moving || this.isStun)
            {
                yield return new WaitForFixedUpdate();
            }

            if (_moveObj != null)
            {
                _moveObj.isMove = false;
                _moveObj.enabled = false;
            }

            skeletonAnimation.AnimationState.AddAnimation(0, showPower, false, 0);
            if (SoundManager.GetInstance().isPlaySound)
            {
                powerSound.Play();
            }

            if (idle != null)
            {
                skeletonAnimation.AnimationState.AddAnimation(0, idle, true, 0);

            }
                

            // One second of idle follows the display; the blood check stops a dead boss from
            // walking again.
            yield return new WaitForSeconds(showPower.Animation.duration + 1);
            if (blood <= 0)
            {
                yield break;
            }
            skeletonAnimation.AnimationState.AddAnimation(0, move, true, 0);
            EnemyMove();

        }

    }
}
