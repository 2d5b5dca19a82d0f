/*
 * A pooled projectile that tweens to a destination and can hit only after it arrives. Fire resets
 * alpha, stores the hero data and starts the move. On arrival the collider turns on for a
 * one-second fade, then the object is despawned to the "Bullet" pool. During that window, any
 * Enemy that enters the trigger and is not dying gets AttachByHero with the stored hero data, and
 * a blood effect is spawned.
 */
using solrezo;
using solrezo.Character;
using solrezo.enemy;
using solrezo.DataManager;
using PathologicalGames;
using DG.Tweening;
using UnityEngine;

namespace Solrezo.DK.Hero
{
    public class EntRock : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer      _image;

        [SerializeField]
        float               _duration = 2f;
        [SerializeField]
        float               _durationFator = 0.1f;
        [SerializeField]
        Ease                _ease = Ease.InQuart;

        [SerializeField]
        Collider2D          _collider;
        HeroData            _mainHeroData;

        HeroDataModel _heroDataModel = new HeroDataModel();

        /// <summary>
        /// If a collider is assigned in the inspector, Awake returns early and leaves its enabled
        /// state as it is; only a collider found through GetComponent is disabled here.
        /// </summary>
        void Awake()
        {
            if (_collider != null)
                return;

            _collider = GetComponent<Collider2D>();
            _collider.enabled = false;
        }

        // Use this for initialization
        void Start()
        {

        }

        public void Fire(Vector2 destination, HeroDataModel _heroData)
        {
            _heroDataModel = _heroData;
            // Restores full alpha instantly, because a reused pooled instance last ended faded to
            // zero.
            _image.DOFade(1f, 0f);
            float dis = Vector2.Distance(transform.position, destination);
            // Travel time scales with distance, for example 2 × 5 units × 0.1 = 1 second with the
            // default values.
            float duration = _duration * dis * _durationFator;
            transform.DOMove(destination, duration).SetEase(_ease).OnComplete(() =>
            {
                // Hits are possible only from landing until the end of the fade.
                _collider.enabled = true;
                _image.DOFade(0f, 1f).OnComplete(() =>
                {
                    _collider.enabled = false;
                    // Both tweens are killed before despawn, so no leftover tween moves or fades
                    // the pooled instance after it is reused.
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
            if (enemy == null || enemy.enemyStatus == Enemy.EnemyStatus.Die)
                return;

            other.gameObject.GetComponent<Enemy>()
            .AttachByHero(_heroDataModel, Vector2.zero, false, false);

            SpawnPool vfxPool = PathologicalGames.PoolManager.Pools["VFXPool"];
            // The effect is placed at z = -2 and handed to AutoDestroy, which returns it to
            // "VFXPool" after 2 seconds.
            Transform ef = vfxPool.Spawn(PrefabsInGame.GetInstance().GetPrefabEnemyHitBlood(), new Vector3(transform.position.x, transform.position.y, -2f), Quaternion.identity);
            ef.GetComponent<Solrezo.Base.AutoDestroy>().StartDespawn("VFXPool", 2f);
        }
    }
}
