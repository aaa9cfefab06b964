/*
 * Pools instances of a prefab that carry a MonoObjectPoolAble-derived component. Objects are
 * created inactive under root and activated on Allocate. On Recycle they are reparented to root,
 * deactivated and then reported through onRecycleAction.
 */
using UnityEngine;

using System;

public class MonoObjectPool<T> : ObjectPool<T> where T : MonoObjectPoolAble
{
    protected GameObject prefab;
    protected Transform root;

    public MonoObjectPool(GameObject prefab, Transform root, int count = 0)
    {
        this.prefab = prefab;
        this.root = root;

        // Objects prewarmed here go straight into the cache, already inactive, without raising
        // onRecycleAction.
        factory = new CustomObjectFactory<T>(FactoryMethod);

        for (var i = 0; i != count; ++i)
        {
            this.cacheStack.Push(this.factory.Create());
        }
    }

    T FactoryMethod()
    {
        var obj = UnityEngine.Object.Instantiate(this.prefab,this.root);
        
        obj.SetActive(false);

        var ret = obj.GetComponent<T>();

        // Lets the component return itself to this pool through its own Recycle method.
        ret.actRecycle = ()=> { Recycle(ret); };

        return ret;
    }

    public event Action<T> onRecycleAction;

    public override T Allocate()
    {
        T ret = base.Allocate();

        ret.gameObject.SetActive(true);

        return ret;
    }

    public override void Recycle(T obj)
    {
        base.Recycle(obj);

        if (obj.transform.parent != root)
        {
            obj.transform.SetParent(root,false);
        }

        obj.gameObject.SetActive(false);

        if (onRecycleAction != null)
        {
            onRecycleAction(obj);
        }
    }

    public override void Release()
    {
        RecycleAll();

        while (this.cacheStack.Count != 0)
        {
            UnityEngine.Object.Destroy(this.cacheStack.Pop().gameObject);
        }
    }

    public void RecycleAll()
    {
        // Recycle removes the item from activeList, so index 0 holds a different object on each
        // pass until the list is empty.
        while (this.activeList.Count != 0)
        {
            Recycle(this.activeList[0]);
        }
    }
}
