/*
 * Tracks enemies inside a 2D trigger range and picks targets from them. Objects tagged Enemy are
 * added on trigger enter and removed on trigger exit. While an enemy is in range, its
 * OnEnemyDieing event is subscribed so that it leaves the list when it dies. TargetEnemy returns
 * the first usable entry in arrival order, while GetNearestEnemy sorts entries by distance from a
 * given enemy.
 */
using System.Collections.Generic;
using System.Linq;
using solrezo.enemy;
using UnityEngine;

namespace solrezo.BaseController
{
    public class ListEnemyOnRange : MonoBehaviour
    {
        /// <summary>
        /// Entries keep trigger-enter order. An object entering twice without exiting is listed
        /// twice, and each Remove takes out only one copy.
        /// </summary>
        public List<GameObject> listEnemy = new List<GameObject>();

        public Enemy TargetEnemy
        {
            get
            {
                // The first entry that is non-null and active, with an active and enabled
                // Collider2D, is returned. If none qualifies, the result is null.
                for (int i = 0; i < listEnemy.Count; i++)
                {
                    if (listEnemy[i] != null && listEnemy[i].activeSelf && listEnemy[i].GetComponent<Collider2D>().isActiveAndEnabled)
                    {
                        return listEnemy[i].GetComponent<Enemy>();
                    }
                }
                return null;
            }
        }

        public Enemy GetNearestEnemy(Enemy enemy)
        {
            if (listEnemy.Count == 0) return null;
            // Distance is measured from the given enemy, which is then removed from the sorted
            // copy so it cannot pick itself. For enemies at distances 0, 2 and 5, the one at 0 is
            // itself, so the one at 2 is returned without any collider or visibility check.
            var listClosest = listEnemy.OrderBy(e => Vector2.Distance(e.transform.position, enemy.transform.position)).ToList();
            listClosest.Remove(enemy.gameObject);
            if (listClosest == null || listClosest.Count() == 0) return null;
            return listClosest.First().GetComponent<Enemy>();
        }

        public Enemy GetNearestEnemy(Enemy enemy, List<Enemy> listIgnore)
        {
            if (listEnemy.Count == 0) return null;
            var listClosest = listEnemy.OrderBy(e => Vector2.Distance(e.transform.position, enemy.transform.position)).ToList();
            listClosest.Remove(enemy.gameObject);
            // Ignored enemies are removed from the sorted copy only. listEnemy itself is
            // unchanged.
            for (int i = 0; i < listIgnore.Count; i++)
            {
                listClosest.Remove(listIgnore[i].gameObject);
            }
            if (listClosest == null || listClosest.Count() == 0) return null;
            // Scans outward by distance and returns the first enemy whose collider is active and
            // enabled and for which IsInvisable returns false.
            for (int k = 0; k < listClosest.Count; k++)
            {
                Enemy _enemy = listClosest[k].GetComponent<Enemy>();
                if (_enemy != null && _enemy.GetCollider().isActiveAndEnabled && !_enemy.IsInvisable())
                {
                    return _enemy;
                }
            }
            return null;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Only the tag is checked, so a tagged object without an Enemy component is still
            // listed but gets no death subscription.
            if (collision.CompareTag("Enemy"))
            {
                listEnemy.Add(collision.gameObject);
                if (collision.gameObject.GetComponent<Enemy>() != null)
                    collision.gameObject.GetComponent<Enemy>().OnEnemyDieing += OnEnemyDie;
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.CompareTag("Enemy"))
            {
                listEnemy.Remove(collision.gameObject);
                if (collision.gameObject.GetComponent<Enemy>() != null)
                    collision.gameObject.GetComponent<Enemy>().OnEnemyDieing -= OnEnemyDie;
            }
        }

        /// <summary>
        /// Enemies that die inside the range leave the list through this handler, with no trigger
        /// exit needed, and the handler also unsubscribes itself.
        /// </summary>
        private void OnEnemyDie(Enemy _enemy)
        {
            listEnemy.Remove(_enemy.gameObject);
            _enemy.OnEnemyDieing -= OnEnemyDie;
        }
    }
}
