/*
 * Splits a giant spider into smaller spiders when it dies. The overridden death routine never
 * calls base.EnemyDie and runs the whole dying sequence itself: it freezes the animation, plays
 * the sound, swaps in the dead shader, nudges the body along the hit direction, then plays the die
 * clip and hides stun, dust and shadow. It then spawns _noOfChilds child spiders from the wave
 * manager's pool and registers each one with a fraction of this enemy's blood. Only after that
 * does it report its own death to the wave manager.
 */
using UnityEngine;
using Solrezo.Character;
using DG.Tweening;
using solrezo.bullet;
using PathologicalGames;
using Solrezo.Base;
using System;
using solrezo.model;

namespace solrezo.enemy
{
    public class EnemyGiantSpider : Enemy
    {
        /// <summary>
        /// Stored as a float but used as a loop bound, so a value such as 2.5 still spawns three
        /// children (i = 0, 1, 2).
        /// </summary>
        [SerializeField][Range(1,10)] float _noOfChilds = 3;
        /// <summary>
        /// Child health as a percentage of this spider's base blood.
        /// </summary>
        [SerializeField][Range(.5f, 100)] float _childHPPercent = 10;
        [SerializeField] GameObject _childSpider;
        protected override void EnemyDie(Vector2 direction)
        {
            // Guards against a second call, which would otherwise spawn another batch of children.
            if(enemyStatus == EnemyStatus.Die)
            {
                return;
            }
            if(_buffController != null)
            {
                _buffController.HideAll();
            }
            enemyStatus = EnemyStatus.Die;
            skeletonAnimation.timeScale = 0;
            SoundManager.GetInstance().PlaySoundEnemyDie(_curEnemy.charID, this.transform);
            _meshRenderer.material.shader = BaseController.GamePlayController.GetInstance().EnemyDeadShader;
            Vector3 posMockOfSetDiedEnemy = new Vector3(gameObject.transform.localPosition.x + UnityEngine.Random.Range(.3f, .5f) * direction.x,
                 gameObject.transform.localPosition.y + UnityEngine.Random.Range(.3f, .5f) * direction.y,
                 gameObject.transform.localPosition.z);
            // Slides the body 0.3–0.5 units along each axis of the hit direction over 0.1 s, and
            // only then switches to the die animation. A missing die clip skips the animation and
            // also leaves the stun object shown.
            LeanTween.moveLocal(gameObject, posMockOfSetDiedEnemy, 0.1f).setOnComplete(
                () =>
                {
                    if (die == null)
                    {
                        return;
                    }
                    SetAnimation(die.name, 1f, false);
                    stunObj.SetActive(false);
                });
            // Restores the bar to full width, presumably so a pooled instance starts with a full
            // health bar.
            heathSprite.size = new Vector2(heathStart, heathSprite.size.y);
            if (footDust != null)
            {
                footDust.gameObject.SetActive(false);
                ParticleSystem.Burst newBurst = footDust.emission.GetBurst(0);
                newBurst.repeatInterval = 10f;
                footDust.emission.SetBurst(0, newBurst);
            }
            if (_shadow)
                _shadow.SetActive(false);
            PoolManager.Pools["VFXPool"].Spawn(DataManager.PrefabsInGame.GetInstance().GetPrefabEnemyDie(), new Vector3(transform.position.x, transform.position.y, -2), Quaternion.identity).GetComponent<AutoDestroy>().StartDespawn("VFXPool", 2);
            if(_noOfChilds > 0)
            {
                // Children are placed one unit apart, starting one unit left of the parent. With
                // three children they land at x - 1, x and x + 1.
                for(int i = 0; i < _noOfChilds; i++)
                {
                    Transform childTransform = DataManager.EnemyWaveManager.Instance.GetEnemyPool().Spawn(_childSpider);
                    childTransform.position = new Vector3(transform.position.x - 1 + i, transform.position.y, transform.position.z);
                    Enemy enemy = childTransform.GetComponent<Enemy>();
                    if(enemy == null)
                    {
                        // If the pooled child has no Enemy component, the whole method returns
                        // here. That skips any remaining children and also the OnEnemyDieing call
                        // for this spider.
                        return;
                    }
                    // HP is truncated to an integer. With base blood 500 and 10 percent, each
                    // child gets 50.
                    DataManager.EnemyWaveManager.Instance.AddEnemy(enemy, _curEnemy.charID, (int)((_curEnemy.blood * _childHPPercent)/100));
                }
            }
            DataManager.EnemyWaveManager.Instance.OnEnemyDieing(this);
        }
    }
}
