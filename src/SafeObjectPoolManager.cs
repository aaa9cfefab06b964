/// <summary>
/// Static entry point to one shared SafeObjectPool per element type T. It is created lazily on the
/// first Allocate or Recycle call and is never reset by this class.
/// </summary>
public class SafeObjectPoolManager<T> where T : IPoolAble, new()
{

    private static SafeObjectPoolManager<T> m_Instance = null;

    private static SafeObjectPoolManager<T> instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SafeObjectPoolManager<T>();
            }

            return SafeObjectPoolManager<T>.m_Instance;
        }
    }

    private SafeObjectPool<T> pool = new SafeObjectPool<T>();


    public static T Allocate()
    {
        return instance.pool.Allocate();
    }

    public static void Recycle(T target)
    {
        instance.pool.Recycle(target);
    }
}
