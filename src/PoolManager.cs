/*
 * Builds and holds pools of effect, hint, animation and audio prefabs, all instantiated as
 * children of this object's transform. Awake sets up the audio source pool at once. Start launches
 * TaskInit, which waits one frame and then builds the rest, so those properties stay null until
 * then. When a Mono pool already exists it is recycled instead of rebuilt. Each Pure pool gets a
 * factory lambda that clones its prefab under this transform and stores the owning pool in the new
 * object, and then Spawn2Cache(3) is called on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//------------------------------------------------------------------------------------
// PoolManager : 预制物实体对象池管理器，后面会使用这里的方法申请预制物资
//------------------------------------------------------------------------------------
public class PoolManager : MonoBehaviour
{
    #region 声明
    /// <summary>
    /// Setters are private, so only Awake and TaskInit assign these; other code that reads them
    /// before those run gets null.
    /// </summary>
    public MonoObjectPool<GotScoreHit> gotScoreHitPool { get; private set; }
    public MonoObjectPool<LineStageBoomEffect> lineStageBoomPool { get; private set; }
    public MonoObjectPool<AudioSourcePoolAble> audioSourcePool { get; private set; }
    public PureObjectPool<SnakeTouchAnim> snakeTouchAnimPool { get; private set; }
    public PureObjectPool<SnakeTouchAnim> snakeTouchAnimEndlessPool { get; private set; }
    public PureObjectPool<GotScoreHintAnim> perfectHintAnimPool { get; private set; }
    public PureObjectPool<GotScoreHintAnim> goodHintPool { get; private set; }
    public PureObjectPool<HitLineEffect> hitLinePrefectEffectPool { get; private set; }
    public PureObjectPool<HitLineEffect> hitLinePrefectEffectEndlessPool { get; private set; }
    public PureObjectPool<HitLineEffect> hitLineEffectPool { get; private set; }
    public PureObjectPool<CrownAndDiamondEatEffect> hitCrownDiamondEatPool { get; private set; }
    #endregion

    #region 对象池数据载入
    /// <summary>
    /// Runs before Start, so the audio source pool is ready earlier than the pools made in
    /// TaskInit. Because the method is public, the null check makes a repeat call recycle the
    /// existing pool instead of building a second one.
    /// </summary>
    public void Awake()
    {
        if (audioSourcePool != null)
        {
            audioSourcePool.RecycleAll();
        }
        else
        {
            // Unlike the Pure pools, the Mono pools take the loaded GameObject prefab itself plus
            // a parent transform and a number, which is 1 here and 5 for gotScoreHitPool.
            audioSourcePool = new MonoObjectPool<AudioSourcePoolAble>(Facade.Instance.ResourcesLoad<GameObject>("pfb_AudioSourcePoolAble"), this.transform, 1);
        }
    }
    #endregion
    void Start()
    {
        StartCoroutine(TaskInit());
    }
    IEnumerator TaskInit()
    {
        // Yielding null resumes the coroutine on the next frame, so every pool below is still null
        // during the frame in which Start ran.
        yield return null;
        if (gotScoreHitPool != null)
        {
            gotScoreHitPool.RecycleAll();
        }
        else
        {
            gotScoreHitPool = new MonoObjectPool<GotScoreHit>(Facade.Instance.ResourcesLoad<GameObject>("pfb_GotScoreHit"), this.transform, 5);
        }//得分提示
        // The prefab is loaded once here and captured by the lambda, so each instance the pool
        // creates later is cloned from this same asset.
        GotScoreHintAnim gotScoreHintAnimPfb = Facade.Instance.ResourcesLoad<GotScoreHintAnim>("pfb_GotScoreHintAnim");

        // The factory receives the pool being built and stores it in obj.pool, which gives each
        // spawned object a way back to its owner.
        perfectHintAnimPool = new PureObjectPool<GotScoreHintAnim>((PureObjectPool<GotScoreHintAnim> pool) =>
        {
            GotScoreHintAnim obj = Instantiate(gotScoreHintAnimPfb, transform);
            obj.pool = pool;
            return obj;
        });
        perfectHintAnimPool.Spawn2Cache(3);
        GotScoreHintAnim goodHintAnimPfb = Facade.Instance.ResourcesLoad<GotScoreHintAnim>("pfb_goodHint");
        goodHintPool = new PureObjectPool<GotScoreHintAnim>((PureObjectPool<GotScoreHintAnim> pool) =>
        {
            GotScoreHintAnim obj = Instantiate(goodHintAnimPfb, transform);
            obj.pool = pool;
            return obj;
        });
        goodHintPool.Spawn2Cache(3);

        HitLineEffect hitlinePerfectEffectPfb = Facade.Instance.ResourcesLoad<HitLineEffect>("pfb_HitLinePrefectEffect");
        hitLinePrefectEffectPool = new PureObjectPool<HitLineEffect>((PureObjectPool<HitLineEffect> pool) =>
        {
            HitLineEffect obj = Instantiate(hitlinePerfectEffectPfb, transform);
            obj.pool = pool;
            return obj;
        });
        hitLinePrefectEffectPool.Spawn2Cache(3);

        // The three HitLineEffect pools share a type but clone different prefabs, so the pool a
        // caller picks decides which prefab it gets.
        HitLineEffect hitlinePerfectEffectEndlessPfb = Facade.Instance.ResourcesLoad<HitLineEffect>("pfb_HitLinePrefectEffectEndless");
        hitLinePrefectEffectEndlessPool = new PureObjectPool<HitLineEffect>((PureObjectPool<HitLineEffect> pool) =>
        {
            HitLineEffect obj = Instantiate(hitlinePerfectEffectEndlessPfb, transform);
            obj.pool = pool;
            return obj;
        });
        hitLinePrefectEffectEndlessPool.Spawn2Cache(3);

        HitLineEffect hitLineEffectPfb = Facade.Instance.ResourcesLoad<HitLineEffect>("pfb_HitLineEffect");
        hitLineEffectPool = new PureObjectPool<HitLineEffect>((PureObjectPool<HitLineEffect> pool) =>
        {
            HitLineEffect obj = Instantiate(hitLineEffectPfb, transform);
            obj.pool = pool;
            return obj;
        });
        hitLineEffectPool.Spawn2Cache(3);

        SnakeTouchAnim snakeTouchAnimPfb = Facade.Instance.ResourcesLoad<SnakeTouchAnim>("pfb_SnakeTouchAnim");
        snakeTouchAnimPool = new PureObjectPool<SnakeTouchAnim>((PureObjectPool<SnakeTouchAnim> pool) =>
        {
            SnakeTouchAnim obj = Instantiate(snakeTouchAnimPfb, transform);
            obj.pool = pool;
            return obj;
        });
        snakeTouchAnimPool.Spawn2Cache(3);

        // Same pattern as snakeTouchAnimPool with a separate prefab; both pools hold
        // SnakeTouchAnim.
        SnakeTouchAnim snakeTouchAnimEndlessPfb = Facade.Instance.ResourcesLoad<SnakeTouchAnim>("pfb_SnakeTouchAnimEndless");
        snakeTouchAnimEndlessPool = new PureObjectPool<SnakeTouchAnim>((PureObjectPool<SnakeTouchAnim> pool) =>
        {
            SnakeTouchAnim obj = Instantiate(snakeTouchAnimEndlessPfb, transform);
            obj.pool = pool;
            return obj;
        });
        snakeTouchAnimEndlessPool.Spawn2Cache(3);

        CrownAndDiamondEatEffect hitCrownDiamondEatPfb = Facade.Instance.ResourcesLoad<CrownAndDiamondEatEffect>("pfb_EatCrownAndDiamondEffect");
        hitCrownDiamondEatPool = new PureObjectPool<CrownAndDiamondEatEffect>((PureObjectPool<CrownAndDiamondEatEffect> pool) =>
        {
            CrownAndDiamondEatEffect obj = Instantiate(hitCrownDiamondEatPfb, transform);
            obj.pool = pool;
            return obj;
        });
        hitCrownDiamondEatPool.Spawn2Cache(3);

        // Handled like gotScoreHitPool: recycled when present and created otherwise. The Pure
        // pools above, by contrast, are replaced with new ones on every run of TaskInit.
        if (lineStageBoomPool != null)
        {
            lineStageBoomPool.RecycleAll();
        }
        else
        {
            lineStageBoomPool = new MonoObjectPool<LineStageBoomEffect>(Facade.Instance.ResourcesLoad<GameObject>("pfb_LineStageBoomEffect"), transform, 1);
        }
        
    }
}
