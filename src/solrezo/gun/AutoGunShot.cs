using solrezo.BaseController;
using UnityEngine;

namespace solrezo.gun
{
    /// <summary>
    /// An ally slot's auto-fire: while enabled and the battle is in Play, it asks the ally placed
    /// in its castle slot to attack the first live enemy in range (the ally keeps its own shot
    /// interval). The slot is a scene object; the ally itself is spawned into it by LoadHero.
    /// </summary>
    public class AutoGunShot : MonoBehaviour
    {
        [SerializeField] private AlliesHeroIngame _ally;
        [SerializeField] private ListEnemyOnRange _enemyOnRange;

        private void Update()
        {
            var gamePlay = GamePlayController.GetInstance();
            if (_ally == null || !_ally.gameObject.activeInHierarchy || _ally.heroController == null
                || _enemyOnRange == null || gamePlay == null || gamePlay.gameStatus != GameStatus.Play)
            {
                return;
            }

            var target = _enemyOnRange.TargetEnemy;
            if (target != null)
            {
                _ally.Attack(target.transform.position - _ally.transform.position, target);
            }
        }
    }
}
