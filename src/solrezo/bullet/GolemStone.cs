/*
 * A falling stone thrown by the golem. It moves like a ThornBullet but handles its own hits. On
 * touching the castle it damages it through EnemyAttack. On touching the castle or the border it
 * either shows a hit effect for _hitDuration or goes straight back to the "Bullet" pool. Contact
 * with enemies is ignored.
 */
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.enemy;
using PathologicalGames;
using UnityEngine;

namespace solrezo.bullet
{
    public class GolemStone : ThornBullet
    {
        [Header("Settings")]
        [SerializeField] protected bool _useHitEffect;
        [SerializeField] protected GameObject _projectileEffect;
        [SerializeField] protected GameObject _hitEffect;
        [SerializeField] protected float _hitDuration;

        protected override void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Castle"))
            {
                // isHit stops ThornBullet.Update from moving the stone during the hit effect, and
                // it stays set until SetDirection clears it.
                isHit = true;
                // The castle is handed the projectile itself.
                other.gameObject.GetComponent<CastleIngameController>().EnemyAttack(this);
                if (_useHitEffect)
                {
                    HitTarget();
                }
                else
                {
                    Despawn();
                }
            }
            else
            {
                //Đầu đạn ra khỏi phạm vi bắn đạn
                if (other.CompareTag("Boder"))
                {
                    isHit = true;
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

            // Despawn is called by name after _hitDuration seconds, so the hit effect stays
            // visible for that long.
            Invoke(nameof(Despawn), _hitDuration);
        }

        private void Despawn()
        {
            if (_projectileEffect)
            {
                _projectileEffect.SetActive(true);
            }

            if (_hitEffect)
            {
                _hitEffect.SetActive(false);
            }

            PoolManager.Pools["Bullet"].Despawn(transform);
            isHit = true;
            // After it is returned to the pool, the stone is parked at the local position
            // (-20,-20,-20).
            transform.localPosition = new Vector3(-20, -20, -20);
        }
    }
}
