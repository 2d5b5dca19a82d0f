/*
 * Support hero that also feeds the castle's HP regeneration while the castle reports its HP down,
 * and removes that extra regen once when it recovers. Its attack follows the base timing but aims
 * at the enemy's exact position.
 */
using solrezo.Character;
using solrezo.enemy;
using UnityEngine;

namespace solrezo.BaseController
{
    public class WhiteMageHero : SupportHeroInGameController
    {
        /// <summary>
        /// Starts true so that no removal is sent before any regen has been added.
        /// </summary>
        private bool _isCastleHPDown = false;
        private bool _isRestoredCastleRegen = true;
        
        private bool checkAlliesData = false;
        private void Update()
        {
            // Idle until SetAlliesHero assigns a hero, since the regen bonus reads that hero's
            // stats.
            if (curHero == null)
                return;
            
            _isCastleHPDown = CastleIngameController.GetInstance().IsCastleHPDown();
            
            if (_isCastleHPDown)
            {
                // Called every frame while HP is down, each time passing half the hero's damage: a
                // damage of 40 passes 20.
                CastleIngameController.GetInstance().IncreaseAdditionRegenHP(_heroDataModel.damage / 2f);
                _isRestoredCastleRegen = false;
            }
            else
            {
                // The flag makes the removal call happen once per recovery rather than every
                // frame.
                if (!_isRestoredCastleRegen)
                {
                    CastleIngameController.GetInstance().RemoveAdditionRegenHP();
                    _isRestoredCastleRegen = true;
                }
            }
        }

        public override void AttachNormal(Enemy enemy)
        {
            if (_curHeroStatus == MainHeroStatus.TiedUp)
            {
                return;
            }

            currentTime = Time.time;

            if (currentTime - lastShootTime < shootInterval) return;

            lastShootTime = currentTime;
            
            skeletonAnimation.loop = false;
            skeletonAnimation.AnimationName = attack.Animation.name;
            float fullTime = attack.Animation.duration;
            
            float delayTime = 0;

            if (shootInterval > fullTime)
            {
                delayTime = fullTime;
                skeletonAnimation.timeScale = 1;
            }
            else
            {
                skeletonAnimation.timeScale = fullTime / (shootInterval/1.1f);
                delayTime = shootInterval;
            }

            // Same timing as the base class, with the shot at delay / 1.5 and idle at delay / 1.1;
            // this version takes the enemy position unclamped and only sets the bullet's direction
            // and stats.
            PlayCoroutine(delayTime / 1.5f, () =>
            {
                solrezo.bullet.BulletPlayerNormal bullet = _spawnPoolBullet.Spawn(bulletPrefab, bulletStartPos.position, Quaternion.identity).gameObject
                    .GetComponent<solrezo.bullet.BulletPlayerNormal>();

                bullet.SetDirection(enemy.transform.position - bulletStartPos.position);
                bullet.SetHeroDataModel(_heroDataModel);

                SoundManager.GetInstance().PlaySoundAtPoint(soundShoot, transform, .2f);
            });
            
            PlayCoroutine(delayTime / 1.1f, () =>
            {
                skeletonAnimation.loop = true;
                skeletonAnimation.AnimationName = "Idle";
                skeletonAnimation.timeScale = 1;
            });
        }
    }
}
