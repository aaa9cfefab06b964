/// <summary>
/// Defines how pools get new objects: a factory either calls a parameterless constructor or invokes
/// a supplied delegate. The base pool reuses cached objects before it asks its factory for a new
/// one.
/// </summary>
public interface IObjectFactory<T>
{
    T Create();
}

public class DefaultObjectFactory<T> : IObjectFactory<T> where T : new()
{
    public T Create()
    {
        return new T();
    }
}

public class CustomObjectFactory<T> : IObjectFactory<T>
{
    protected System.Func<T> factoryMethod;

    public CustomObjectFactory(System.Func<T> factoryMethod)
    {
        this.factoryMethod = factoryMethod;
    }

    public T Create()
    {
        var ret = factoryMethod();

        return ret;
    }
}

/// <summary>
/// Base pool: idle objects wait in cacheStack, handed-out ones are kept in activeList. New objects
/// come from factory, which each subclass sets.
/// </summary>
public abstract class ObjectPool<T>
{
    protected IObjectFactory<T> factory;
    protected System.Collections.Generic.Stack<T> cacheStack = new System.Collections.Generic.Stack<T>();
    protected System.Collections.Generic.List<T> activeList = new System.Collections.Generic.List<T>();

    public virtual T Allocate()
    {
        // Reuses the most recently recycled object first, and asks the factory only when the cache
        // is empty.
        T obj = cacheStack.Count != 0 ? cacheStack.Pop() : factory.Create();
        activeList.Add(obj);
        return obj;
    }

    public virtual void Recycle(T obj)
    {
        activeList.Remove(obj);
        cacheStack.Push(obj);
    }

    public virtual void Release()
    {
        // Drops only idle objects; those in activeList stay referenced.
        cacheStack.Clear();
    }
}
