/*
 * Reuses objects of any IPoolable type. Get hands out the item at index pos and moves pos down,
 * and Put writes a returned item at pos + 1 and moves pos up, so indices 0 through pos hold free
 * items. Release runs on each item as it enters the pool and Init as it leaves. An empty pool
 * falls back to the creation callback.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Классический объектный пулл.
/// Содержит обычные список и указатель.
/// </summary>
public class ObjectsPool<T> where T : IPoolable
{
    private int  pos;
    private List<T> pool = new List<T>();
    private Func<T> creationCallback;

    public ObjectsPool(Func<T> callback, int baseSize)
    {
        Init(callback, baseSize);
    }
    /// <summary>
    /// Leaves pos at 0 with an empty list, so Init must run before Get or Put.
    /// </summary>
    public ObjectsPool()
    {
    }
    public void Init(Func<T> callback, int baseSize)
    {
        creationCallback = callback;
        for (int i = 0; i < baseSize; ++i)
        {
            var nevalue = callback.Invoke();
            if (nevalue != null)
            {
                nevalue.Release();
                pool.Add(nevalue);
            }
        }
        // pos points at the last free item. With baseSize 0 it is -1, and the first Get uses the
        // callback.
        pos = baseSize - 1;
    }

    public void Put(T item)
    {
        item.Release();

        ++pos; // end elem --> where put
        if (this.pool.Count <= pos)
        {
            pool.Add(item);
        }
        else // put to remove elem
        {
            // Overwrites a slot whose earlier item was handed out by Get.
            pool[pos] = item;
        }
    }
    
    public T Get()
    {
        T result;
        if (pos < 0)
        {
            result = creationCallback.Invoke();
        }
        else // last elem| from last to visible group
        {
            result = pool[pos];
            --pos;
        }

        result.Init();
        return result;
    }
}
