// Stand-in for PathologicalGames PoolManager (asset-store package, not on this machine): spawn pools registered by name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Only registers itself here; the package's pools also spawn and despawn.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        private void Awake()
        {
            PoolManager.Pools.pools.Add(poolName, this);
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

        public void Destroy(string poolName)
        {
            Object.Destroy(pools[poolName].gameObject);
            pools.Remove(poolName);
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
