/*
 * Moves a hero projectile in a straight line and resolves its hits on enemies and on the area
 * border. After it is spawned, SetDirection or SetDirectionWithSpeed aims it and SetHeroDataModel
 * re-arms it. Update then moves it every frame until isHit is set. An enemy contact deals damage
 * and spawns a blood effect. After that the bullet either keeps flying if it pierces, plays its
 * hit effect for _hitDuration, or goes straight back to the "Bullet" pool. Border contact pools
 * ordinary bullets and destroys Skill-tagged ones.
 */
using solrezo.Character;
using solrezo.DataManager;
using solrezo.enemy;
using PathologicalGames;
using UnityEngine;

namespace solrezo.bullet
{
    public class BulletPlayerNormal : MonoBehaviour
    {
        protected Transform _transform;
        public float speed = 0.5f;
        public float damage = 5;
        public float critPercent = 0.1f;
        protected Vector3 direction = Vector3.zero;
        /// <summary>
        /// SetDirection scales the direction to this length, so the world speed is speed × velocity
        /// per second. With the defaults that is 0.5 × 25 = 12.5 units/s.
        /// </summary>
        protected float velocity = 25;
        /// <summary>
        /// While this is true, Update leaves the bullet where it is, and a second enemy hit in the
        /// same flight is blocked. Only SetHeroDataModel and the piercing branch clear it.
        /// </summary>
        protected bool isHit;
        protected HeroData _mainHeroData;

        [SerializeField] protected TrailRenderer _trail;
        [SerializeField] protected Vector3 _defaultScale = Vector3.one;
        [SerializeField] protected bool _isSkill;
        [SerializeField]  protected bool _ignoreDespawnOnEnemy;

        [Header("Settings")]
        [SerializeField] protected bool _useHitEffect;
        [SerializeField] protected GameObject _projectileEffect;
        [SerializeField] protected GameObject _hitEffect;
        [SerializeField] protected float _hitDuration;

        /// <summary>
        /// This starts as an empty model, so an enemy hit before SetHeroDataModel still passes a
        /// non-null model.
        /// </summary>
        protected HeroDataModel _heroDataModel = new HeroDataModel();
        [SerializeField] protected HeroDamageType heroDamateType;

        protected virtual void Awake()
        {
            // When the effects are not set in the inspector, they are looked up as children named
            // "Projectile" and "Hit". Either one may stay null, and every use checks for that.
            if (!_projectileEffect)
            {
                _projectileEffect = transform.Find("Projectile")?.gameObject;
            }

            if (!_hitEffect)
            {
                _hitEffect = transform.Find("Hit")?.gameObject;
            }
        }


        protected virtual void Start()
        {
            ResetFromPool();
            _transform = transform;
            _mainHeroData = GameDataManager.GetInstance().playerData._mainHeroData;
            if (gameObject.tag != "Skill")
            {
                // Hero crit is given in percent, so 20 becomes 0.2. Skill-tagged bullets keep the
                // inspector value.
                critPercent = GameDataManager.GetInstance().playerData._mainHeroData.GetHeroCrit() / 100f;
            }
        }


        protected virtual void Update()
        {
            if (isHit) return;
            var postion = _transform.position;
            _transform.position = new Vector3(postion.x + speed * Time.deltaTime * direction.x,
                postion.y + speed * Time.deltaTime * direction.y, postion.z);
        }

        /// <summary>
        /// Re-arms a bullet taken from the pool. Clearing isHit lets Update move it again, and
        /// clearing the trail stops a streak being drawn from its last position.
        /// </summary>
        public void SetHeroDataModel(HeroDataModel _heroData)
        {
            _heroDataModel = _heroData;
            isHit = false;
            if (_trail != null)
            {
                _trail.Clear();
            }
        }

        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            //Đầu đạn ra khỏi phạm vi bắn đạn
            if (other.CompareTag("Boder"))
            {
                if (!gameObject.CompareTag("Skill"))
                {
                    Despawn();
                }
                else
                {
                    // Skill bullets that leave the area are not pooled. Turning the collider off
                    // stops further hits, and the object is destroyed after 4 seconds.
                    gameObject.GetComponent<Collider2D>().enabled = false;
                    Destroy(gameObject, 4f);
                }
            }
            else
            //Đầu đạn dính Enemy
            if (other.CompareTag("Enemy"))
            {
                //Quái ăn sát thương
                if (!isHit)
                {
                    isHit = true;

                    other.gameObject.GetComponent<Enemy>()
                        .AttachByHero(_heroDataModel, (Vector2) direction, _isSkill, false);

                    var vfxHitEnemy =
                        PoolManager.Pools["VFXPool"].Spawn(DataManager.PrefabsInGame.GetInstance()
                            .GetPrefabEnemyHitBlood(),
                            new Vector3(transform.position.x, transform.position.y, -2), Quaternion.identity);
                    // The blood effect returns itself to VFXPool after 2 seconds.
                    vfxHitEnemy.GetComponent<Solrezo.Base.AutoDestroy>().StartDespawn("VFXPool", 2f);
                    //真牛仔子弹打中敌人后，不会消失，直接穿透过去
                    if (gameObject.CompareTag("Skill") || _ignoreDespawnOnEnemy)
                    {
                        // Piercing bullets clear the flag and keep flying, so every further enemy
                        // they touch is hit as well.
                        isHit = false;
                        return;
                    }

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
        }

        protected void HitTarget()
        {
            if (_projectileEffect)
            {
                _projectileEffect.SetActive(false);
            }

            if (_hitEffect)
            {
                _hitEffect.SetActive(true);
            }

            // Coroutines cannot start on an inactive object, so in that case the bullet is pooled
            // at once and the hit effect is not played.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DespawnEnumerator(_hitDuration));
            }
            else
            {
                Despawn();
            }
        }

        private System.Collections.IEnumerator DespawnEnumerator(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            if (_projectileEffect)
            {
                _projectileEffect.SetActive(true);
            }

            if (_hitEffect)
            {
                _hitEffect.SetActive(false);
            }

            // isHit is already true from the hit. It stays true until SetHeroDataModel re-arms the
            // pooled instance.
            isHit = true;
            _transform.gameObject.SetActive(false);

            _transform.localScale = _defaultScale;
            PoolManager.Pools["Bullet"].Despawn(_transform);
        }

        private void Despawn()
        {
            // The effects are restored before pooling so the next spawn shows the projectile, not
            // the hit.
            if (_projectileEffect)
            {
                _projectileEffect.SetActive(true);
            }

            if (_hitEffect)
            {
                _hitEffect.SetActive(false);
            }

            isHit = true;
            _transform.gameObject.SetActive(false);

            _transform.localScale = _defaultScale;
            PoolManager.Pools["Bullet"].Despawn(transform);
        }


        public void ResetFromPool()
        {
            if (_projectileEffect)
            {
                _projectileEffect.SetActive(true);
            }

            if (_hitEffect)
            {
                _hitEffect.SetActive(false);
            }
        }


        public virtual void SetDirection(Vector3 dir)
        {
            _transform = transform;
            // num is the 2D length divided by velocity, so dividing by it rescales dir to length
            // 25. For example, (3,4) has length 5, num is 0.2, and the result is (15,20). A zero
            // vector makes num 0 and the direction NaN.
            float num = (float) System.Math.Sqrt(dir.x * dir.x + dir.y * dir.y) / velocity;
            direction = new Vector3(dir.x / num, dir.y / num, dir.z / num);
            // Atan2 gives radians, and 57.29578 converts them to degrees. The -90 offset turns a
            // sprite whose forward is +y toward the direction of travel.
            _transform.rotation =
                Quaternion.Euler(new Vector3(0, 0, -90f + Mathf.Atan2(direction.y, direction.x) * 57.29578f));
        }

        public virtual void SetDirectionWithSpeed(Vector3 dir, float newSpeed = 0.5f)
        {
            // Works like SetDirection but also replaces speed, which scales how fast the bullet
            // moves.
            speed = newSpeed;
            _transform = transform;
            float num = (float) System.Math.Sqrt(dir.x * dir.x + dir.y * dir.y) / velocity;
            direction = new Vector3(dir.x / num, dir.y / num, dir.z / num);
            _transform.rotation =
                Quaternion.Euler(new Vector3(0, 0, -90f + Mathf.Atan2(direction.y, direction.x) * 57.29578f));
        }
    }
}
