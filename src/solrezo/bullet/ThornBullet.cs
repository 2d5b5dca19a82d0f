/*
 * Moves an enemy projectile toward the castle each frame. On hitting the castle it damages it, and
 * on hitting the castle or the border it returns to the "Bullet" pool. The public stun, dpsDamage,
 * dpsTime and damage fields travel with the projectile into CastleIngameController.EnemyAttack.
 * SetDirection aims it and re-arms a pooled instance by clearing isHit.
 */
using solrezo.BaseController;
using solrezo.DataManager;
using solrezo.enemy;
using PathologicalGames;
using UnityEngine;

namespace solrezo.bullet
{
    public class ThornBullet : MonoBehaviour
    {
        public float stun;
        public float dpsDamage;
        public float dpsTime;
        public float speed = 5;
        public float damage = 5;
        /// <summary>
        /// Without SetDirection the projectile falls straight down at speed units/s, which is 5 by
        /// default. SetDirection scales the direction to length 25, so the speed becomes 5 × 25 =
        /// 125.
        /// </summary>
        protected Vector3 direction = Vector3.down;
        protected float velocity = 25;
        protected Transform _transform;
        protected bool isHit;

        protected virtual void Start()
        {
            _transform = transform;
        }

        protected virtual void Update()
        {
            if (isHit) return;
            var postion = _transform.position;
            // If the new x would be NaN, for example after SetDirection was given a zero vector
            // and num became 0, the object is destroyed instead of moved.
            if (double.IsNaN(postion.x + speed * Time.deltaTime * direction.x))
            {
                Destroy(gameObject);
                return;
            }

            _transform.position = new Vector3(postion.x + speed * Time.deltaTime * direction.x,
                postion.y + speed * Time.deltaTime * direction.y, postion.y + speed * Time.deltaTime * direction.y);
        }

        public void SetDirection(Vector3 dir)
        {
            // Clearing isHit here re-arms a projectile that is reused from the pool.
            isHit = false;
            _transform = transform;
            float num = (float) System.Math.Sqrt(dir.x * dir.x + dir.y * dir.y) / velocity;
            direction = new Vector3(dir.x / num, dir.y / num, dir.z);
            _transform.rotation =
                Quaternion.Euler(new Vector3(0, 0, -90f + Mathf.Atan2(direction.y, direction.x) * 57.29578f));
        }


        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            //Xuất hiện dính Castle
            if (other.CompareTag("Castle"))
            {
                other.gameObject.GetComponent<CastleIngameController>().EnemyAttack(this);

                PoolManager.Pools["Bullet"].Despawn(transform);
                // isHit stops Update from moving the projectile after it has gone back to the
                // pool.
                isHit = true;
            }
            else
            //Đầu đạn ra khỏi phạm vi bắn đạn
            if (other.CompareTag("Boder"))
            {
                PoolManager.Pools["Bullet"].Despawn(transform);
                isHit = true;
            }
        }
    }
}
