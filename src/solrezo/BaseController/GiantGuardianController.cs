/*
 * Runs one rate-limited normal attack for a support hero at a time. AttachNormal skips while the
 * hero is tied up or still cooling down. Otherwise it plays the attack animation scaled to fit the
 * shot interval, spawns a pooled bullet aimed at the enemy part way through, and then restores the
 * looping Idle animation.
 */
using Solrezo.Base;
using solrezo.DataManager;
using solrezo.enemy;
using UnityEngine;

namespace solrezo.BaseController
{
    public class GiantGuardianController : SupportHeroInGameController {

        public override void AttachNormal (Enemy enemy)
        {
            if (_curHeroStatus == MainHeroStatus.TiedUp) {
                return;
            }
            currentTime = Time.time;
            // lastShootTime moves only when a shot goes through, so calls that are skipped here or
            // while tied up do not push the cooldown back.
            if (currentTime - lastShootTime < shootInterval)
                return;
            lastShootTime = currentTime;
            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = attack.Animation.name;

            float timeAttack = attack.Animation.duration;
            float timePlayAnimation = 0;
            if(shootInterval > timeAttack){
                timePlayAnimation = timeAttack;
                skeletonAnimation.timeScale = 1.0f;
            }else{
                // When the animation is longer than the interval it is sped up to finish within
                // about 91% of it. For example, a 2.2 s animation and a 1.0 s interval give
                // timeScale 2.2 / (1.0 / 1.1) = 2.42, with the bullet at about 0.67 s and Idle at
                // about 0.91 s, both before the next shot is allowed.
                skeletonAnimation.timeScale = timeAttack / (shootInterval / 1.1f);
                timePlayAnimation = (shootInterval);
            }

            this.PlayCoroutine (timePlayAnimation / 1.5f, delegate {   
                _spawnPoolBullet.Spawn (bulletPrefab, bulletStartPos.position, Quaternion.identity).gameObject.GetComponent<GiantGuardianLighting> ().Init (
                    this.transform.position,
                    _heroDataModel, enemy, 4, 100
                );
                SoundManager.GetInstance().PlaySoundAtPoint(soundShoot, this.transform, 0.2f);
            });

            this.PlayCoroutine (timePlayAnimation / 1.1f, delegate {   
                skeletonAnimation.loop = true;
                skeletonAnimation.AnimationName = "Idle";
                skeletonAnimation.timeScale = 1.0f;
            });
        }

    }
}
