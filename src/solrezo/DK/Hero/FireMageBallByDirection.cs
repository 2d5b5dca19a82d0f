/*
 * Pooled fire projectile that moves itself each frame along a direction set by Fire. When it
 * touches an enemy, it hits that enemy with the hero data and spawns a hit effect. It then runs
 * its hit effect or returns to the "Bullet" pool. Fire prepares each shot: it stores the hero
 * data, clears isHit, caches the transform, and resets the constraints and collider radius changed
 * by an earlier hit. Touching a border removes the bullet: normal bullets go back to the pool,
 * while Skill-tagged ones are destroyed after a delay.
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

namespace  Solrezo.DK.Hero
{
    public class FireMageBallByDirection : solrezo.bullet.BulletPlayerNormal
    {
        [SerializeField]
        private Rigidbody2D _rigid;
        [SerializeField]
        private CircleCollider2D _collider;
        [SerializeField]
        private GameObject _image;
        /// <summary>
        /// The collider radius in flight; it widens to _activeColliderSize on a hit.
        /// </summary>
        [SerializeField]
        private float _defaultColliderSize = 0.15f;
        [SerializeField]
        private float _activeColliderSize = 0.3f;
        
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
            // The step is speed × deltaTime × direction, and direction already has length
            // velocity, so speed 5 with velocity 2 covers 10 units per second.
            this._transform.position = new Vector3(position.x + this.speed * Time.deltaTime * this.direction.x, position.y + this.speed * Time.deltaTime * this.direction.y, position.z);
        }

        protected override void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Boder"))
            {
                // Normal bullets return to the shared pool with their scale reset. Skill-tagged
                // ones lose their collider and are destroyed after 4 s instead of pooled.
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
                // isHit stops movement in Update; the wider radius and frozen rigidbody hold the
                // bullet in place while a hit effect plays.
                isHit = true;
                _collider.radius = _activeColliderSize;
                other.gameObject.GetComponent<Enemy>().AttachByHero(this._heroDataModel, (Vector2)this.direction, this._isSkill);
                
                GameObject spawnExplode = PoolManager.Pools["VFXPool"].Spawn(PrefabsInGame.GetInstance().GetPrefabEnemyHitBlood(), new Vector3(this.transform.position.x,this.transform.position.y,-2f), Quaternion.identity).gameObject;
                // The effect's AutoDestroy returns it to "VFXPool" after 2 s.
                spawnExplode.GetComponent<AutoDestroy>().StartDespawn("VFXPool", 2f);
					
                this._rigid.constraints = RigidbodyConstraints2D.FreezeAll;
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
            // Undoes the freeze and radius change that a pooled instance may still carry from its
            // last hit.
            this._rigid.constraints = RigidbodyConstraints2D.None;
            this._collider.radius = _defaultColliderSize;
            _heroDataModel = heroData;
            isHit = false;
            this._transform = base.transform;
            // num is the xy length divided by velocity, so dividing by it gives direction a length
            // of velocity: dir (3, 4, 0) with velocity 2 gives num 2.5 and direction (1.2, 1.6,
            // 0).
            float num = (float)Math.Sqrt((double)(dir.x * dir.x + dir.y * dir.y)) / this.velocity;
            this.direction = new Vector3(dir.x / num, dir.y / num, dir.z / num);
            // The z rotation is the direction's angle in degrees minus 90, so up (0, 1) gives 0
            // and right (1, 0) gives −90.
            this._transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -90f + Mathf.Atan2(this.direction.y, this.direction.x) * 57.29578f));
        }

        void Despawn()
        {
            // Image scale and constraints are reset before returning, and the object is hidden
            // first so it disappears at once.
            _image.transform.localScale = Vector3.one;
            _rigid.constraints = RigidbodyConstraints2D.None;
            this.gameObject.SetActive(false);
            PoolManager.Pools["Bullet"].Despawn(base.transform);
        }
    }
}
