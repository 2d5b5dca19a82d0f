/*
 * A straight-line projectile built on BulletPlayerNormal. Fire stores the hero data, scales the
 * aim vector to length velocity and rotates the object to face it. Update then moves it by speed ×
 * deltaTime × direction each frame until isHit is set. A "Boder" trigger despawns the object to
 * the "Bullet" pool or, for objects tagged "Skill", destroys it after a delay. An "Enemy" trigger
 * applies AttachByHero, spawns a blood effect, and then either plays the hit effect or despawns.
 */
using UnityEngine;
using solrezo;
using solrezo.bullet;
using solrezo.enemy;
using solrezo.Character;
using solrezo.DataManager;
using PathologicalGames;

namespace Solrezo.DK.Hero
{
    public class EntRockByDirection : BulletPlayerNormal
    {
        [SerializeField]
        Rigidbody2D             _rigid;
        [SerializeField]
        CircleCollider2D        _collider;

        [SerializeField]
        GameObject              _image;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        protected override void Update()
        {
            // Once the projectile hits, it stops moving and stays in place until it is despawned
            // or HitTarget finishes.
            if (isHit) return;
            Vector3 vec = _transform.position;
            // If Fire received a zero vector, f is 0 and direction becomes 0/0 = NaN. The next
            // step is then NaN, so the object is destroyed instead of being moved or pooled.
            if (double.IsNaN(vec.x + ((float)speed * Time.deltaTime) * direction.x))
            {
                Destroy(gameObject);
                return;
            }
            _transform.position = new Vector3(vec.x + ((float)speed * Time.deltaTime) * direction.x,
                                    vec.y + ((float)speed * Time.deltaTime) * direction.y, vec.z);
        }

        protected override void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Boder"))
            {
                if (gameObject.tag != "Skill")
                {
                    // Scale is reset before the object goes back to the pool, and the position is
                    // parked at local (-20,-20,-20) after despawn.
                    transform.localScale = Vector3.one;
                    PathologicalGames.PoolManager.Pools["Bullet"].Despawn(transform);
                    transform.localPosition = new Vector3(-20, -20, -20);
                }
                else
                {
                    // Skill-tagged objects stop colliding and are destroyed after 4 seconds
                    // instead of being pooled.
                    gameObject.GetComponent<Collider2D>().enabled = false;
                    Destroy(gameObject, 4f);
                }
            }

            if (other.CompareTag("Enemy"))
            {
                // Setting isHit first freezes movement in Update for the rest of this hit.
                isHit = true;
                other.gameObject.GetComponent<Enemy>()
                    .AttachByHero(_heroDataModel, direction, _isSkill, false);
                SpawnPool vfxPool   = PathologicalGames.PoolManager.Pools["VFXPool"];
                Transform ef        = vfxPool.Spawn(PrefabsInGame.GetInstance().GetPrefabEnemyHitBlood(), new Vector3(transform.position.x, transform.position.y, -2f), Quaternion.identity);
                ef.GetComponent<Solrezo.Base.AutoDestroy>().StartDespawn("VFXPool", 2f);

                // If use hit effect (play animation).
                if (_useHitEffect)
                    HitTarget();
                else
                {
                    Despawn();
                }
            }
        }

        public void Fire(Vector3 dir, HeroDataModel heroData)
        {
            _heroDataModel = heroData;

            isHit                   = false;
            _transform              = transform;
            // f = |dir.xy| / velocity, so dir / f has length velocity in xy. For example, dir
            // (3,4) with velocity 10 gives f = 0.5 and direction (6,8).
            float f                 = (float)System.Math.Sqrt(dir.x * dir.x + dir.y * dir.y) / velocity;
            direction               = new Vector3(dir.x / f, dir.y / f, dir.z / f);

            // 57.29578 converts radians to degrees; subtracting 90 turns the object so its local
            // up axis points along direction.
            _transform.rotation     = Quaternion.Euler(new Vector3(0f, 0f, -90f + (Mathf.Atan2(direction.y, direction.x) * 57.29578f)));
        }

        /// <summary>
        /// Puts the object back in its flight state (projectile effect on, hit effect off, image
        /// scale 1, no rigidbody constraints) before returning it to the "Bullet" pool.
        /// </summary>
        void Despawn()
        {
            if (_projectileEffect)
                _projectileEffect.SetActive(true);
            if (_hitEffect)
                _hitEffect.SetActive(false);

            _image.transform.localScale = Vector3.one;
            _rigid.constraints = RigidbodyConstraints2D.None;
            PathologicalGames.PoolManager.Pools["Bullet"].Despawn(transform);
            transform.localPosition = new Vector3(-20, -20, -20);
        }
    }
}
