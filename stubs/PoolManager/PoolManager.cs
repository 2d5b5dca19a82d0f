// Stand-in for PoolManager (PathologicalGames): named spawn pools that spawn by Instantiate and despawn by deactivating, reusing despawned instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>
    /// The pools by name. A SpawnPool registers itself under its poolName when it wakes; asking for a
    /// name no live pool has makes a new pool object of that name in the current scene.
    /// </summary>
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool pool;
                if (!pools.TryGetValue(key, out pool) || pool == null)
                {
                    pool = new GameObject(key).AddComponent<SpawnPool>();
                    pool.poolName = key;
                    pools[key] = pool;
                }
                return pool;
            }
            set
            {
                pools[key] = value;
            }
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool current;
            if (pools.TryGetValue(pool.poolName, out current) && ReferenceEquals(current, pool))
            {
                pools.Remove(pool.poolName);
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly List<Transform> despawned = new List<Transform>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public Transform Spawn(GameObject prefab)
        {
            return Spawn(prefab.transform, prefab.transform.position, prefab.transform.rotation, null);
        }

        /// <summary>Spawns under parent, with the prefab's local position, rotation and scale.</summary>
        public Transform Spawn(GameObject prefab, Transform parent)
        {
            Transform inst = Spawn(prefab.transform, Vector3.zero, Quaternion.identity, parent);
            inst.localPosition = prefab.transform.localPosition;
            inst.localRotation = prefab.transform.localRotation;
            inst.localScale = prefab.transform.localScale;
            return inst;
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent = null)
        {
            return Spawn(prefab.transform, pos, rot, parent);
        }

        /// <summary>
        /// Reuses a despawned instance of the prefab or instantiates a new one, places it (under parent,
        /// or else under the pool) and activates it.
        /// </summary>
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent = null)
        {
            Transform inst = despawned.Find(t => t != null && ReferenceEquals(prefabOf[t], prefab));
            despawned.RemoveAll(t => t == null || t == inst);
            Transform under = parent != null ? parent : transform;
            if (inst == null)
            {
                inst = Instantiate(prefab.gameObject, pos, rot, under).transform;
                prefabOf[inst] = prefab;
            }
            else
            {
                inst.SetParent(under, true);
                inst.position = pos;
                inst.rotation = rot;
            }
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>Deactivates the instance and keeps it under the pool for reuse.</summary>
        public void Despawn(Transform instance)
        {
            if (instance == null) return;
            instance.gameObject.SetActive(false);
            if (prefabOf.ContainsKey(instance) && !despawned.Contains(instance))
            {
                instance.SetParent(transform, true);
                despawned.Add(instance);
            }
        }
    }
}
