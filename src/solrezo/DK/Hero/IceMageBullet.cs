/*
 * Pooled ice projectile with the same flight, border and pool handling as the fire ball, except
 * that its hit also reaches nearby enemies. On touching an enemy it sets the hero data's timeSlow
 * to 1, hits that enemy and spawns a hit effect. It then calls AttachByEffect on every
 * Enemy-tagged object with an Enemy component within _defaultColliderSize. Finally it runs its hit
 * effect or despawns. Fire sets up each shot, and Despawn undoes the freeze before pooling.
 */
using System;
using Solrezo.Base;
using solrezo.BaseController;
using Solrezo.Character;
using solrezo.Character;
using solrezo.DataManager;
using Solrezo.DK.BuffDebuff;
using solrezo.enemy;
using solrezo.model;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

namespace Solrezo.DK.Hero
{
    public class IceMageBullet : solrezo.bullet.BulletPlayerNormal
    {
        [SerializeField]
        private Rigidbody2D _rigid;

        /// <summary>
        /// The radius of the area scan on a hit, not the size of a collider; the default is 1 unit.
        /// </summary>
        [SerializeField]
        private float _defaultColliderSize = 1f;

        protected override void Start()
        {
            base.Start();
        }
        
        protected override void Update()
        {
            if (isHit)
            {
                return;
            }
			
            Vector3 position = this._transform.position;
            // The step is speed × deltaTime × direction, and direction has length velocity.
            this._transform.position = new Vector3(position.x + this.speed * Time.deltaTime * this.direction.x, position.y + this.speed * Time.deltaTime * this.direction.y, position.z);
        }

        protected override void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Boder"))
            {
                // Normal bullets go back to the pool with their scale reset; Skill-tagged ones are
                // destroyed after 4 s with their collider off.
                if(this.gameObject.tag != "Skill")
                {
                    this.transform.localScale = Vector3.one;
                    PoolManager.Pools["Bullet"].Despawn(this.transform);
                }
                else
                {
                    this.gameObject.GetComponent<Collider2D>().enabled = false;
                    Destroy(this.gameObject, 4f);
                }
            }

            if (other.CompareTag("Enemy"))
            {
                isHit = true;
                // Set before both the direct hit and the area effect, so this bullet's slows use a
                // timeSlow of 1 whatever value Fire received.
                _heroDataModel.timeSlow = 1f;
                other.gameObject.GetComponent<Enemy>().AttachByHero(this._heroDataModel, (Vector2)this.direction, this._isSkill);
                
                GameObject spawnExplode = PoolManager.Pools["VFXPool"].Spawn(PrefabsInGame.GetInstance().GetPrefabEnemyHitBlood(), new Vector3(this.transform.position.x,this.transform.position.y,-2f), Quaternion.identity).gameObject;
                spawnExplode.GetComponent<AutoDestroy>().StartDespawn("VFXPool", 2f);
					
                // Freezing the rigidbody keeps the bullet still while a hit effect plays; Fire and
                // Despawn release it.
                this._rigid.constraints = RigidbodyConstraints2D.FreezeAll;
                
                //scan enemy around and slow down
                var overlapHitEnemies = Physics2D.OverlapCircleAll(this.transform.position, _defaultColliderSize, 1 << LayerMask.NameToLayer("Enemy"));
                // Only colliders on the Enemy layer inside the radius are returned, and each one
                // also needs the Enemy tag and an Enemy component. The enemy hit directly can be
                // found again and receive the effect too.
                for (int i = 0; i < overlapHitEnemies.Length; i++)
                {
                    if (overlapHitEnemies[i].CompareTag("Enemy") &&
                        overlapHitEnemies[i].gameObject.GetComponent<Enemy>() != null)
                    {
                        var enemyTarget = overlapHitEnemies[i].gameObject.GetComponent<Enemy>();
                        enemyTarget.AttachByEffect(_heroDataModel, true);
                    }
                }
                
                // With _useHitEffect set, the base HitTarget takes over; otherwise the bullet
                // despawns at once.
                if (_useHitEffect)
                {
                    HitTarget();
                }
                else
                {
                    Despawn();
                }
            }
        }
        public void Fire(Vector3 dir,HeroDataModel heroData)
        {
            // Undoes the freeze left on a pooled instance by its last hit.
            this._rigid.constraints = RigidbodyConstraints2D.None;
            _heroDataModel = heroData;
            isHit = false;
            this._transform = base.transform;
            // The direction is scaled to length velocity: dir (0, −5, 0) with velocity 4 gives num
            // 1.25 and direction (0, −4, 0), and the rotation becomes −90 + (−90) = −180.
            float num = (float)Math.Sqrt((double)(dir.x * dir.x + dir.y * dir.y)) / this.velocity;
            this.direction = new Vector3(dir.x / num, dir.y / num, dir.z / num);
            this._transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -90f + Mathf.Atan2(this.direction.y, this.direction.x) * 57.29578f));
        }
        
        void Despawn()
        {
            // Releases the freeze and hides the object before it is returned to the "Bullet" pool.
            _rigid.constraints = RigidbodyConstraints2D.None;
            this.gameObject.SetActive(false);
            PoolManager.Pools["Bullet"].Despawn(base.transform);
        }
    }
}
