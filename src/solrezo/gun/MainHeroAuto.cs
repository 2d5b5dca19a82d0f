/*
 * Aims the hero at the nearest living, visible enemy in range and triggers an attack every frame
 * while gameplay runs and auto attack is on. The target is re-picked on a timer, and at once
 * whenever the current one dies, hides or is disabled. The toggle is saved to player prefs.
 */
using DG.Tweening;
using solrezo.BaseController;
using solrezo.Character;
using solrezo.enemy;
using UnityEngine;


namespace solrezo.gun
{
    public class MainHeroAuto : MonoBehaviour
    {
        [SerializeField] private float _delayTimeFindEnemy = 2f;
        [SerializeField] private GameObject gun;
        [SerializeField] private GamePlayController gamePlayController;
        public Enemy targetEnemy;
        [SerializeField] private ListEnemyOnRange enemyOnRange;
        [SerializeField] private MainHeroIngame _mainHeroIngame;
        [SerializeField] private SkillHeroInGameUI _skill1;
        [SerializeField] private SkillHeroInGameUI _skill2;
        [SerializeField] private SkillHeroInGameUI _skill3;
        float _tempTime = 0;
        private bool autoAttack = true;


        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (gamePlayController.gameStatus != GameStatus.Play || !autoAttack)
            {
                return;
            }

            // Countdown: with the default 2 s delay, a new nearest target is chosen every 2 s even
            // if the current one is still valid.
            if (_tempTime <= 0)
            {
                targetEnemy = GetNearestEnemy();
                _tempTime = _delayTimeFindEnemy;
            }
            else
            {
                _tempTime -= Time.deltaTime;
            }

            // Every check must pass to attack. Otherwise a new target is looked up this frame, so
            // with no enemy in range GetNearestEnemy runs every frame.
            if (targetEnemy != null && targetEnemy.gameObject.activeSelf &&
                targetEnemy.GetCollider().isActiveAndEnabled &&
                targetEnemy.enemyStatus != Enemy.EnemyStatus.Die && !targetEnemy.IsInvisable())
            {
                if (_mainHeroIngame == null)
                {
                    return;
                }

                // Direction runs from the gun, not the hero, to the enemy, flattened to 2D.
                Vector2 dir = targetEnemy.transform.position - gun.transform.position;
                _mainHeroIngame.Attack(dir, targetEnemy.GetComponent<Enemy>().stunObj);
            }
            else
            {
                targetEnemy = GetNearestEnemy();
            }
        }

        /// <summary>
        /// Picks the closest entry that has an Enemy component, is not dead and is not invisible,
        /// ignoring any farther than 50 units; on equal distances the later entry wins. If none
        /// qualify, index stays 0 and the first entry is returned, leaving Update's checks to
        /// decide.
        /// </summary>
        Enemy GetNearestEnemy()
        {
            if (enemyOnRange == null || enemyOnRange.listEnemy.Count == 0)
            {
                return null;
            }

            float minDistance = 50;
            int index = 0;
            for (int i = 0; i < enemyOnRange.listEnemy.Count; i++)
            {
                var enemy = enemyOnRange.listEnemy[i].GetComponent<Enemy>();
                if(enemy == null)
                    continue;
                if (enemy.enemyStatus == Enemy.EnemyStatus.Die)
                    continue;
                if (enemy.IsInvisable())
                    continue;
                var distance = Vector3.Distance(transform.position, enemyOnRange.listEnemy[i].transform.position);

                if (distance <= minDistance)
                {
                    minDistance = distance;
                    index = i;
                }
            }

            var targetEnemy = enemyOnRange.listEnemy[index].GetComponent<Enemy>();
            return targetEnemy;
        }

        /// <summary>
        /// Flips auto attack and writes 1 or 0 under the key "AutoAttack" at once. The field itself
        /// starts true in this class.
        /// </summary>
        public void OnChangeAutoAttack()
        {
            autoAttack = !autoAttack;
            PlayerPrefs.SetInt("AutoAttack", autoAttack ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
