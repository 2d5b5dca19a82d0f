using UnityEngine;

namespace solrezo.DataManager
{
    /// <summary>
    /// Registry of the battle's prefabs: the main heroes and allies placed in the castle (indexed by
    /// charID - 1) and the hit, critical and death effects.
    /// </summary>
    public class PrefabsInGame : MonoBehaviour
    {
        private static PrefabsInGame instance;

        [SerializeField] private GameObject[] mainHeroPrefabs;
        [SerializeField] private GameObject[] supportHeroPrefabs;
        [SerializeField] private GameObject prefabCrit;
        [SerializeField] private Transform prefabEnemyDie;
        [SerializeField] private Transform prefabEnemyHitBlood;

        /// <summary>
        /// The live instance set in Awake, or null before one exists.
        /// </summary>
        public static PrefabsInGame GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        public GameObject GetMainHero(int charID)
        {
            return mainHeroPrefabs[charID - 1];
        }

        public GameObject GetPrefabsSupport(int charID)
        {
            return supportHeroPrefabs[charID - 1];
        }

        public GameObject GetPrefabCrit()
        {
            return prefabCrit;
        }

        public Transform GetPrefabEnemyDie()
        {
            return prefabEnemyDie;
        }

        public Transform GetPrefabEnemyHitBlood()
        {
            return prefabEnemyHitBlood;
        }
    }
}
