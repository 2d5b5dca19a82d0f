/*
 * Gives the Ent support hero its own normal attack. The attack is a throttled, animation-timed
 * rock throw at one enemy: the rock launches partway through the attack clip, and the idle loop is
 * restored afterwards.
 */
using UnityEngine;

using PathologicalGames;
using solrezo.enemy;

using solrezo.Character;
using solrezo.Items;
using Solrezo.DK.Hero;

namespace solrezo.BaseController{
    public class EntHeroController: SupportHeroInGameController
    {
        public override void AttachNormal(Enemy enemy)
        {
            if (enemy.gameObject.activeSelf == false || enemy.enemyStatus == Enemy.EnemyStatus.Die)
            {
                return;
            }

            if (_curHeroStatus == MainHeroStatus.TiedUp)
            {
                return;
            }

            // The cooldown counts from the start of each accepted attack; calls rejected above
            // never touch lastShootTime.
            currentTime = Time.time;
            if (currentTime - lastShootTime < shootInterval) return;
            lastShootTime = currentTime;

            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = attack.Animation.name;

            float animationDuration = attack.Animation.duration;
            float animationTime;

            // When the clip is longer than the interval it is sped up to fit, e.g. duration 1.5
            // and interval 1 give timeScale 1.5 / (1 / 1.1) = 1.65 and animationTime 1.
            if (shootInterval > animationDuration)
            {
                animationTime = animationDuration;
                skeletonAnimation.timeScale = 1;
            }
            else {
                skeletonAnimation.timeScale = animationDuration / (shootInterval / 1.1f);
                animationTime = shootInterval;
            }

            // The rock spawns at animationTime / 1.5 (0.67 in the example above), at double scale,
            // and aims at where the enemy is when that delay ends, not where it was when the
            // attack began.
            PlayCoroutine(animationTime / 1.5f, () => {
                GameObject b = _spawnPoolBullet.Spawn(bulletPrefab, bulletStartPos.position, Quaternion.identity).gameObject;
                b.transform.localScale = new Vector3(2,2,2);
                b.GetComponent<EntRockByDirection>().Fire(enemy.transform.position - bulletStartPos.position, _heroDataModel);
                SoundManager.GetInstance().PlaySoundAtPoint(soundShoot, this.transform, 0.2f);

            });

            // Back to the looping idle at animationTime / 1.1, shortly before the next attack may
            // begin.
            PlayCoroutine(animationTime / 1.1f, () => {
                skeletonAnimation.loop = true;
                skeletonAnimation.AnimationName = "Idle";
                skeletonAnimation.timeScale = 1;
            });
        }
    }
}
