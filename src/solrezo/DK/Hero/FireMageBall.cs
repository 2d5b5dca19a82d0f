/*
 * A pooled fireball that tweens to a destination, becomes able to hit on arrival, fades for one
 * second and then despawns to the "Bullet" pool. Fire stores the damage, damage type and passive,
 * which are then applied through TakeDamage to each Enemy that enters the trigger during the fade.
 * An enemy is skipped if it is dying or not shown on scene. Each hit also spawns a blood effect in
 * "VFXPool", which despawns itself after 2 seconds.
 */
using Solrezo.Base;
using Solrezo.Character;

using solrezo;
using solrezo.enemy;
using solrezo.DataManager;

using UnityEngine;
using PathologicalGames;
using DG.Tweening;

namespace Solrezo.DK.Hero
{
    public class FireMageBall : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer  _image;

        [SerializeField]
        float           _duration           = 2f;
        [SerializeField]
        float           _durationFator      = 0.8f;
        [SerializeField]
        Ease            _ease               = Ease.InQuart;

        [SerializeField]
        Collider2D      _collider;

        CharacterPassive    _additionPassive;
        float               _damage;
        DamageType          _dmgType;

        private void Awake()
        {
            // An inspector-assigned collider keeps its enabled state; only a collider found
            // through GetComponent is disabled here.
            if (_collider != null)
                return;

            _collider = GetComponent<Collider2D>();
            _collider.enabled = false;
        }

        // Use this for initialization
        void Start()
        {

        }

        public void Fire(Vector2 destination, float damage, DamageType dmgType, CharacterPassive additionPassive)
        {
            // Restores full alpha instantly, because the pooled instance last ended faded out.
            _image.DOFade(1f, 0f);
            _damage             = damage;
            _dmgType            = dmgType;
            _additionPassive    = additionPassive;

            float dis = Vector2.Distance(transform.position, destination);
            // Flight time grows with distance: 2 × 5 units × 0.8 = 8 seconds with the default
            // values.
            float duration = _duration * dis * _durationFator;
            transform.DOMove(destination, duration).SetEase(_ease).OnComplete(() =>
            {
                // The collider stays on only from arrival until the one-second fade completes,
                // which bounds the window in which damage can land.
                _collider.enabled = true;
                _image.DOFade(0f, 1f).OnComplete(() =>
                {
                    _collider.enabled = false;
                    // Tweens are killed before despawn, so the reused instance carries no stale
                    // movement or fade.
                    _image.DOKill();
                    transform.DOKill();
                    PathologicalGames.PoolManager.Pools["Bullet"].Despawn(transform);
                });
            });
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("Enemy"))
                return;
            Enemy enemy = other.gameObject.GetComponent<Enemy>();
            // Enemies that are dying or not shown on scene take no damage and get no effect.
            if (enemy == null || enemy.enemyStatus == Enemy.EnemyStatus.Die || !enemy._isShowOnScene)
                return;

            other.gameObject.GetComponent<Enemy>().TakeDamage(_dmgType, _damage, new Vector2(0.1f, 0.1f), _additionPassive, "No Info");

            SpawnPool vfxPool = PathologicalGames.PoolManager.Pools["VFXPool"];
            Transform ef = vfxPool.Spawn(PrefabsInGame.GetInstance().GetPrefabEnemyHitBlood(), new Vector3(transform.position.x, transform.position.y, -2f), Quaternion.identity);
            ef.GetComponent<Solrezo.Base.AutoDestroy>().StartDespawn("VFXPool", 2f);
        }
    }
}
