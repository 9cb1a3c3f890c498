/*
 * Spawns a pool from a prefab, destroys it by name after two seconds, spawns a fresh copy, then
 * after two more seconds destroys every pool through PoolManager.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class DeleteAndCreateInSameFrame : MonoBehaviour
{
    public SpawnPool poolPrefab;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DoIt());
    }

    IEnumerator DoIt()
    {
        var pool = Instantiate(poolPrefab);
        yield return new WaitForSeconds(2);
        PoolManager.Pools.Destroy(pool.poolName);
        pool = Instantiate(poolPrefab);
        yield return new WaitForSeconds(2);
        PoolManager.Pools.DestroyAll();
    }
}
