/*
 * An enemy that comes back once. The first death plays the usual death effects and then revives it
 * with a third of its base blood. Only the second death spawns the death effect and reports the
 * enemy to the wave manager. _isRevived tells the two deaths apart and is cleared on the second,
 * so the next death would revive again.
 */
using System.Collections;
using solrezo.BaseController;
using solrezo;
using solrezo.enemy;
using PathologicalGames;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Solrezo.Base
{
    public class EnemySandWarrior : Enemy
    {
        private bool _isRevived;

        protected override void EnemyDie(Vector2 direction)
        {
            // Repeated death calls are ignored. Revive later sets a different status, which lets
            // the second death through.
            if (enemyStatus == EnemyStatus.Die)
                return;

            _buffController?.HideAll();
            enemyStatus = EnemyStatus.Die;
            // Freezing the skeleton's time scale stops the current animation before the knockback.
            skeletonAnimation.timeScale = 0;
            SoundManager.GetInstance().PlaySoundEnemyDie(_curEnemy.charID, transform);
            _meshRenderer.material.shader = GamePlayController.GetInstance().EnemyDeadShader;

            // Knockback moves the enemy 0.3 to 0.5 units along each axis of the hit direction in
            // 0.1s. The die animation plays afterwards, if one is set.
            var pos = new Vector3(gameObject.transform.localPosition.x + Random.Range(0.3f, 0.5f) * direction.x,
                gameObject.transform.localPosition.y + Random.Range(0.3f, 0.5f) * direction.y,
                gameObject.transform.localPosition.z);

            LeanTween.moveLocal(gameObject, pos, 0.1f).setOnComplete(() =>
            {
                if (die == null) return;
                SetAnimation(die.name, 1f, false);
                stunObj.SetActive(false);
            });
            heathSprite.size = new Vector2(heathStart, heathSprite.size.y);

            if (footDust != null)
            {
                footDust.gameObject.SetActive(false);
                var burst = footDust.emission.GetBurst(0);
                burst.repeatInterval = 10;
                footDust.emission.SetBurst(0, burst);
            }

            // Only the second death hides the shadow, spawns the death effect at z -2 and notifies
            // the wave manager. The first death falls through to Revive.
            if (_isRevived)
            {
                if (_shadow) _shadow.SetActive(false);

                var enemyDieFx = PoolManager.Pools["VFXPool"]
                    .Spawn(solrezo.DataManager.PrefabsInGame.GetInstance().GetPrefabEnemyDie(),
                        new Vector3(transform.position.x, transform.position.y, -2), Quaternion.identity);

                enemyDieFx.GetComponent<AutoDestroy>().StartDespawn("VFXPool", 2f);

                solrezo.DataManager.EnemyWaveManager.Instance.OnEnemyDieing(this);

                _isRevived = false;
                return;
            }
            
            StartCoroutine(Revive());
        }

        private IEnumerator Revive()
        {
            UnityEngine.Debug.Log("Revive " + gameObject.name + " after " + die.Animation.duration);
            // The enemy lies dead for two seconds and then switches to the looping idle animation.
            // After another half second it becomes active again.
            yield return new WaitForSeconds(2f);
            enemyStatus = EnemyStatus.Revive;
            SetAnimation(idle.name, 0.5f, true);
            yield return new WaitForSeconds(0.5f);
            ResetFromDead();
            // The flag is set only after the reset. A death during the last half second, when the
            // status is already Revive, still takes the first-death path and starts Revive again.
            _isRevived = true;
        }

        private void ResetFromDead()
        {
            if (_shadow) _shadow.SetActive(true);

            // Without a mesh renderer the reset stops after the shadow, leaving blood, the
            // collider and movement unchanged.
            if (!_meshRenderer) return;
            // The revived enemy gets a third of its base blood; 300 becomes 100.
            blood = _curEnemy.blood / 3f;
            _meshRenderer.material.shader = GamePlayController.GetInstance().EnemyTintShader;
            _meshRenderer.material.SetColor("_Black", GamePlayController.GetInstance()._colorSettings.EnemyDefaultColor);
            // Movement and the collider are re-enabled before EnemyMove so the enemy can walk and
            // be hit again.
            _moveObj.enabled = true;
            _collider.enabled = true;
            EnemyMove();
        }
    }
}
