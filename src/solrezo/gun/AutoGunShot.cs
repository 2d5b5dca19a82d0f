using solrezo.BaseController;
using UnityEngine;

namespace solrezo.gun
{
    /// <summary>
    /// An ally's auto-fire: while enabled and the battle is in Play, it asks the ally on this object
    /// to attack the first live enemy in range (the ally keeps its own shot interval).
    /// </summary>
    public class AutoGunShot : MonoBehaviour
    {
        [SerializeField] private SupportHeroInGameController _ally;
        [SerializeField] private ListEnemyOnRange _enemyOnRange;

        private void Update()
        {
            var gamePlay = GamePlayController.GetInstance();
            if (_ally == null || _enemyOnRange == null || gamePlay == null || gamePlay.gameStatus != GameStatus.Play)
            {
                return;
            }

            var target = _enemyOnRange.TargetEnemy;
            if (target != null)
            {
                _ally.AttachNormal(target);
            }
        }
    }
}
