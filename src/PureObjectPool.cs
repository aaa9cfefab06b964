using System;
using System.Collections.Generic;

/// <summary>
/// Pool driven by two callbacks: create gets the pool, so an object can keep it and return itself;
/// onRecycle runs when an object comes back. The pool never activates or deactivates objects.
/// </summary>
public class PureObjectPool<T>
{
    Func<PureObjectPool<T>, T> create;
    Action<PureObjectPool<T>, T> onRecycle;
    Stack<T> cache = new Stack<T>();

    public PureObjectPool(Func<PureObjectPool<T>, T> create, Action<PureObjectPool<T>, T> onRecycle = null)
    {
        this.create = create;
        this.onRecycle = onRecycle;
    }

    /// <summary>
    /// Creates count objects ahead of time into the idle cache.
    /// </summary>
    public void Spawn2Cache(int count)
    {
        for (int i = 0; i != count; i++)
            cache.Push(create(this));
    }

    public T Allocate()
    {
        return cache.Count != 0 ? cache.Pop() : create(this);
    }

    public void Recycle(T obj)
    {
        onRecycle?.Invoke(this, obj);
        cache.Push(obj);
    }
}
