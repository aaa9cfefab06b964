/// <summary>
/// An object kept by SafeObjectPool; OnRecycled resets it when it goes back to the pool.
/// </summary>
public interface IPoolAble
{
    void OnRecycled();
}
