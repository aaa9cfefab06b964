public interface IObjectFactory<T>
{
    T Create();
}

/// <summary>
/// For types with a public parameterless constructor.
/// </summary>
public class DefaultObjectFactory<T> : IObjectFactory<T> where T : new()
{
    public T Create()
    {
        return new T();
    }
}

/// <summary>
/// Wraps a delegate for objects that need setup, such as prefab instances.
/// </summary>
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
