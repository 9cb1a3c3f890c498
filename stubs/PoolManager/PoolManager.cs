// Stand-in for PathologicalGames PoolManager (asset-store package, not on this machine): spawn pools registered by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        private void Awake()
        {
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }
    }

    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

        static PoolManager()
        {
            PlayerLoop.Resetting += () => Pools.pools.Clear();
        }
    }

    public class SpawnPoolsDict
    {
        internal readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public bool ContainsKey(string poolName)
        {
            return pools.ContainsKey(poolName);
        }

        internal void Add(SpawnPool pool)
        {
            if (pools.ContainsKey(pool.poolName))
            {
                Debug.LogError("SpawnPoolsDict: a pool named '" + pool.poolName + "' already exists");
                return;
            }
            pools.Add(pool.poolName, pool);
        }

        // A pool destroyed after its name was taken again leaves the newer pool registered.
        internal void Remove(SpawnPool pool)
        {
            SpawnPool registered;
            if (pools.TryGetValue(pool.poolName, out registered) && ReferenceEquals(registered, pool))
            {
                pools.Remove(pool.poolName);
            }
        }

        public bool Destroy(string poolName)
        {
            SpawnPool pool;
            if (!pools.TryGetValue(poolName, out pool))
            {
                Debug.LogWarning("SpawnPoolsDict: no pool named '" + poolName + "'");
                return false;
            }
            pools.Remove(poolName);
            Object.Destroy(pool.gameObject);
            return true;
        }

        public void DestroyAll()
        {
            foreach (SpawnPool pool in pools.Values)
            {
                Object.Destroy(pool.gameObject);
            }
            pools.Clear();
        }
    }
}
