/*
 * Shared registry of PrefabPools, one per prefab. GetFree creates a pool on the first request,
 * hands out an instance and records which prefab it came from. RemoveInstance returns an instance
 * to its pool and parks it inactive under this object. Instances with IPoolObject components find
 * their pool through the first such component; others are looked up through _instPrefMap, so they
 * must have been handed out by GetFree.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPoolManager : MonoSingleton<PrefabPoolManager>
{
    public const int maxPoolSize = 1000;
    public const int poolResize = 5;

    /// <summary>
    /// One pool per prefab; each pool parents its instances under this object's transform.
    /// </summary>
    protected Dictionary<GameObject, PrefabPool> _pools;

    /// <summary>
    /// Maps each instance handed out by GetFree to its prefab, so RemoveInstance can find the pool.
    /// </summary>
    protected Dictionary<GameObject, GameObject> _instPrefMap = new Dictionary<GameObject, GameObject>();

    public PrefabPoolManager()
    {
        _pools = new Dictionary<GameObject, PrefabPool>();
    }

    /// <summary>
    /// Returns an existing pool unchanged, ignoring resize and maxSize; only a newly built pool
    /// uses them.
    /// </summary>
    public PrefabPool CreatePool(GameObject prefab, int resize = poolResize, int maxSize = maxPoolSize)
    {
        if (prefab == null)
        {
            throw new UnityException("Pool registration error: prefab is Null!");
        }

        PrefabPool pool = GetPool(prefab);

        if (pool != null)
        {
            return pool;
        }

        pool = new PrefabPool(prefab, resize, maxSize, transform);
        _pools.Add(prefab, pool);

        return pool;
    }

    /// <summary>
    /// Like CreatePool, except that an existing pool is topped up to at least resize free
    /// instances.
    /// </summary>
    public PrefabPool CreateStartPool(GameObject prefab, int resize = poolResize, int maxSize = maxPoolSize)
    {
        if (prefab == null)
        {
            throw new UnityException("Pool registration error: prefab is Null!");
        }

        PrefabPool pool = GetPool(prefab);

        if (pool != null)
        {
            pool.CheckInstanceCount(resize);
            return pool;
        }

        pool = new PrefabPool(prefab, resize, maxSize, transform);
        _pools.Add(prefab, pool);

        return pool;
    }

    protected PrefabPool GetPool(GameObject prefab)
    {
        if (!_pools.ContainsKey(prefab))
        {
            return null;
        }
        return _pools[prefab];
    }

    /// <summary>
    /// Adds resize instances to an existing pool; a prefab without a pool is ignored.
    /// </summary>
    public void ResizePoolRow(GameObject prefab, int resize = 5)
    {
        PrefabPool pool = GetPool(prefab);
        if (pool != null)
        {
            pool.ResizePool(resize);
        }
    }

    public void ResizePoolRow<T>(T prefab, int resize = poolResize) where T : MonoBehaviour
    {
        ResizePoolRow(prefab.gameObject, resize);
    }

    /// <summary>
    /// Always uses the default sizes when a pool has to be created here.
    /// </summary>
    public GameObject GetFree(GameObject prefab)
    {
        PrefabPool pool = CreatePool(prefab, poolResize, maxPoolSize);
        GameObject instance = pool != null ? pool.GetFree() : null;
        if (instance == null)
        {
            return null;
        }

        if (!_instPrefMap.ContainsKey(instance))
        {
            _instPrefMap.Add(instance, prefab);
        }

        // An instance left without a parent is reattached under this object.
        if (instance.transform.parent == null)
        {
            instance.transform.SetParent(transform);
        }
        return instance;
    }

    public T GetFree<T>(T prefab) where T : MonoBehaviour
    {
        GameObject instance = GetFree(prefab.gameObject);
        return instance != null ? instance.GetComponent<T>() : null;
    }

    /// <summary>
    /// Returns false only when the first IPoolObject component has no pool. Without such components
    /// the instance must be in _instPrefMap, because the dictionary indexer throws
    /// KeyNotFoundException for an unknown key.
    /// </summary>
    public bool RemoveInstance(GameObject instance)
    {
        IPoolObject[] objs = instance.GetComponents<IPoolObject>();
        if (objs.Length > 0)
        {
            PrefabPool pool = objs[0].Pool;
            if (pool == null)
            {
                return false;
            }
            pool.Release(instance);
        }
        else
        {
            PrefabPool pool = GetPool(_instPrefMap[instance]);
            pool.Release(instance);
        }
        instance.SetActive(false);
        // With worldPositionStays false, the local position, rotation and scale are kept, now
        // relative to this object.
        instance.transform.SetParent(transform, false);
        return true;
    }

    public bool RemoveInstance<T>(T instance) where T : MonoBehaviour
    {
        return RemoveInstance(instance.gameObject);
    }

    public void ClearPool(GameObject prefab)
    {
        var pool = GetPool(prefab);
        if (pool != null)
        {
            pool.RemoveAll();
        }
    }

    /// <summary>
    /// Destroys every pooled instance and forgets all pools and mappings, so later requests build
    /// new pools.
    /// </summary>
    public void ClearAll()
    {
        foreach (var pair in _pools)
        {
            pair.Value.RemoveAll();
        }
        _pools.Clear();
        _instPrefMap.Clear();
    }
}
