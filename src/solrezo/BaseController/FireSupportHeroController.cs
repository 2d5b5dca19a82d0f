/*
 * Implements the fire support hero's normal attack. It skips inactive or dead enemies and the
 * tied-up state, throttles by shootInterval, plays the attack clip, launches a pooled fire ball
 * partway through and then returns to idle.
 */
using UnityEngine;

using PathologicalGames;
using solrezo.enemy;

using solrezo.Character;
using solrezo.Items;
using Solrezo.DK.Hero;

namespace solrezo.BaseController{
    public class FireSupportHeroController : SupportHeroInGameController
    {
        public override void AttachNormal(Enemy enemy)
        {
            if (enemy.gameObject.activeSelf == false || enemy.enemyStatus == Enemy.EnemyStatus.Die)
            {
                // Check if enemy is Dead
                Debug.Log("enemy is Dead!! " + enemy.gameObject.name, enemy);
                return;
            }

            if (_curHeroStatus == MainHeroStatus.TiedUp)
            {
                return;
            }

            currentTime = Time.time;
            // Cooldown based on Time.time; lastShootTime is stamped only once an attack is
            // accepted.
            if (currentTime - lastShootTime < shootInterval) return;
            lastShootTime = currentTime;

            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = attack.Animation.name;

            float animationDuration = attack.Animation.duration;
            float animationTime;

            // If shootInterval is shorter than the clip, the clip speeds up so it ends within the
            // interval, e.g. interval 0.5 and duration 1 give timeScale 1 / (0.5 / 1.1) = 2.2 and
            // animationTime 0.5.
            if (shootInterval > animationDuration)
            {
                animationTime = animationDuration;
                skeletonAnimation.timeScale = 1;
            }
            else {
                skeletonAnimation.timeScale = animationDuration / (shootInterval / 1.1f);
                animationTime = shootInterval;
            }

            PlayCoroutine(animationTime / 1.5f, () => {
                FireMageBallByDirection b = _spawnPoolBullet.Spawn(bulletPrefab, bulletStartPos.position, Quaternion.identity).gameObject.GetComponent<FireMageBallByDirection>();
                // Pooled balls are reused, so their state is reset before each Fire.
                b.ResetFromPool();
                // The direction is the raw offset from the launch point to the enemy's position at
                // firing time, not at the start of the attack.
                b.Fire(enemy.transform.position - bulletStartPos.position, _heroDataModel);
                SoundManager.GetInstance().PlaySoundAtPoint(soundShoot, this.transform, 0.2f);

            });

            // Idle returns at animationTime / 1.1, after the fire ball launch at animationTime /
            // 1.5.
            PlayCoroutine(animationTime / 1.1f, () => {
                skeletonAnimation.loop = true;
                skeletonAnimation.AnimationName = "Idle";
                skeletonAnimation.timeScale = 1;
            });
        }
    }
}
