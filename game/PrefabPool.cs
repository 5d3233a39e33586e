/*
 * Keeps reusable instances of one prefab. Each instance is tracked in _instsAll for later
 * destruction and, while unused, in _instsFree; GetFree takes an instance from the free queue and
 * Release puts one back. Components implementing IPoolObject are given their pool when the
 * instance is created. They get POReset on creation and on release, and POGet on checkout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PrefabPool : IObjectPool<GameObject>
{
    protected int _resizeValue = 10;

    protected int _maxPoolSize = 2000;

    protected Transform _root;
    protected GameObject _prefab;
    protected Queue<GameObject> _instsFree;
    /// <summary>
    /// Every instance ever created, read only by RemoveAll.
    /// </summary>
    protected Queue<GameObject> _instsAll;

    public PrefabPool(GameObject prefab, int resize, int max, Transform root)
    {
        if (prefab == null)
        {
            throw new UnityException("New pool prefab NULL!");
        }
        _prefab = prefab;
        _resizeValue = resize;
        _maxPoolSize = max;
        _instsAll = new Queue<GameObject>();
        _root = root;
        // The initial fill also allocates _instsFree, which ResizePool creates on first use.
        ResizePool(resize);
    }

    public GameObject Prefab
    {
        get
        {
            return _prefab;
        }
    }

    /// <summary>
    /// Tops the free queue up to size; for example, 2 free instances and a size of 5 create 3 more.
    /// </summary>
    public void CheckInstanceCount(int size)
    {
        if (_instsFree.Count < size)
        {
            ResizePool(size - _instsFree.Count);
        }
    }

    public GameObject CreateInstance()
    {
        var inst = GameObject.Instantiate(Prefab);

        IPoolObject[] objs = inst.GetComponents<IPoolObject>();

        if (objs.Length > 0)
        {
            Array.ForEach(objs, (o) =>
            {
                o.Pool = this;
                o.POReset();
            });
        }
        // New instances start inactive under the root and go straight into the free queue.
        inst.gameObject.SetActive(false);
        inst.transform.SetParent(_root);
        _instsFree.Enqueue(inst);
        _instsAll.Enqueue(inst);
        return inst;
    }

    /// <summary>
    /// Does not deactivate or reparent the object; PrefabPoolManager.RemoveInstance does that after
    /// calling this.
    /// </summary>
    public void Release(GameObject obj)
    {
        IPoolObject[] objs = obj.GetComponents<IPoolObject>();

        if (objs.Length > 0)
        {
            Array.ForEach(objs, (o) =>
            {
                o.POReset();
            });
        }

        _instsFree.Enqueue(obj);
    }

    public GameObject GetFree()
    {
        // An empty pool grows by the resize step before the dequeue.
        if (_instsFree.Count == 0)
        {
            ResizePool(_resizeValue);
        }
        var inst = _instsFree.Dequeue();
        IPoolObject[] objs = inst.GetComponents<IPoolObject>();

        if (objs.Length > 0)
        {
            Array.ForEach(objs, (o) =>
            {
                o.POGet();
            });
        }

        return inst;
    }

    public bool ResizePool(int size)
    {
        if (_instsFree == null)
        {
            _instsFree = new Queue<GameObject>();
        }

        for (int i = 0; i < size; i++)
        {
            CreateInstance();
        }

        return true;
    }

    /// <summary>
    /// Destroys every instance, including ones still checked out, and empties the free queue.
    /// </summary>
    public void RemoveAll()
    {
        if (_instsAll.Count == 0)
        {
            return;
        }
        while (_instsAll.Count > 0)
        {
            var inst = _instsAll.Dequeue();
            UnityEngine.GameObject.Destroy(inst);
        }

        _instsFree.Clear();
    }
}
