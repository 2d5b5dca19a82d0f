/*
 * Returns a pooled object to its named PathologicalGames pool after a delay, either on its own
 * when enabled with _autoDespawn set, or when StartDespawn is called. Both paths end in Despawn,
 * which hides the object before handing its transform back to the pool.
 */
using PathologicalGames;
using UnityEngine;

namespace Solrezo.Base
{
    public class AutoDestroy : MonoBehaviour
    {
        [SerializeField]
        private bool _autoDespawn = false;
        [SerializeField]
        private string _poolName = "";
        [SerializeField]
        private float _autoDespawnDuration = 0.5f;
        
        private void OnEnable()
        {
            if (!_autoDespawn) return;
            
            // Invoke finds Despawn by its name string, so renaming that method stops this call;
            // the default 0.5 plus 0.2 gives 0.7 s.
            Invoke("Despawn",_autoDespawnDuration + 0.2f);
        }

        public void StartDespawn(string poolName, float afterTime)
        {
            _poolName = poolName;
            // The pool name is stored first because Despawn reads _poolName when the delay runs
            // out.
            Invoke("Despawn",afterTime);
        }
        
        private void Despawn()
        {
            this.gameObject.SetActive(false);
            PoolManager.Pools[_poolName].Despawn(base.transform);
        }
    }
}
