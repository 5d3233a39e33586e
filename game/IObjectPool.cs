/*
 * Pooling contracts: objects that hold their PrefabPool, objects with init and release hooks, and
 * a generic pool that hands out and takes back instances.
 */
using UnityEngine;

public interface IPoolObject
{
    PrefabPool Pool { get; set; }
    void POGet();
    void POReset();
    void PODestroy();
}

public interface IPoolable
{
    void Init();
    void Release();
}

public interface IObjectPool<T>
{
    T Prefab { get; }
    T GetFree();
    T CreateInstance();
    void Release(T obj);
    bool ResizePool(int size);        
    void RemoveAll();
}
