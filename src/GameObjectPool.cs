/*
 * Keeps a queue of inactive, pre-instantiated copies of a prefab and hands out their T component.
 * GetInstance activates the next queued object and grows the pool by one when the queue is empty.
 * ReleaseInstance moves an object back under the pool's parent, deactivates it and requeues it
 * unless it is already queued. Clear only empties the queue; it doesn't destroy the objects.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class GameObjectPool<T> where T : Component
{
    Queue<T> pool = new Queue<T>();

    Transform parent;

    GameInstantiator instantiator;

    GameObject pf;

    public GameObjectPool(GameObject prefab, int size, GameInstantiator instantiator, Transform parent)
    {
        pf = prefab;
        this.instantiator = instantiator;
        this.parent = parent;

        IncreasePoolSize(size);
    }

    public T GetInstance()
    {
        if (pool.Count == 0)
        {
            IncreasePoolSize(1);
        }
        if (pool.Count > 0)
        {
            var obj = pool.Dequeue();
            obj.gameObject.SetActive(true);
            return obj;
        }

        return null;
    }

    public void ReleaseInstance(T obj)
    {
        obj.transform.SetParent(parent, false);
        obj.gameObject.SetActive(false);
        // A linear scan of the queue that stops a double release from queueing the same object
        // twice.
        if (!pool.Contains(obj))
        {
            pool.Enqueue(obj);
        }
    }

    public void Clear()
    {
        pool.Clear();
    }

    void IncreasePoolSize(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var newItem = instantiator.Instantiate(pf);
            // i counts within this batch, so each one-object growth names its object with a
            // trailing " 0".
            newItem.name = "POOL - " + newItem.name + " " + i;
            var controller = newItem.GetComponent<T>();
            newItem.SetActive(false);
            newItem.transform.SetParent(parent, false);
            pool.Enqueue(controller);
        }
    }
}
