/// <summary>
/// Pool of new()-built objects, where each recycled object gets OnRecycled after it returns to the
/// cache.
/// </summary>
public class SafeObjectPool<T> : ObjectPool<T> where T:IPoolAble,new()
{

    public SafeObjectPool()
    {
        factory = new DefaultObjectFactory<T>();
    }

    public override void Recycle(T obj)
    {
        base.Recycle(obj);
        obj.OnRecycled();
    }

}
