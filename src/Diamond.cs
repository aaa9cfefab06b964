/*
 * Makes a diamond pickup collected when the stage controller comes within radius r, tested each
 * LateUpdate by squared distance. Collection marks it dead, notifies the facade, plays a pooled
 * eat effect and hides it; OnEnable clears the flag so a re-enabled diamond can be collected
 * again.
 */
using UnityEngine;

public class Diamond : MonoBehaviour
{
    [HideInInspector]
    public StageController sc;
    bool death = false;
    public float r = 0.3f;
    private float sqrR = 0.09f;
    private void Awake()
    {
        // Squaring once here lets the per-frame check skip a square root; with r 0.3, sqrR is
        // 0.09.
        sqrR = r * r;
    }
    private void OnEnable()
    {
        death = false;
    }

    private void Start()
    {
        SpriteRenderer spr = transform.GetComponentInChildren<SpriteRenderer>();

        spr.sprite = Facade.Instance.GetSprite("spr_StageDiamond");
        spr.sortingOrder = 1;//font小白菱形的颜色不对，这里调整一下层级

        if (sc is SnakeStageController)//相反因为是镜像模式，遮挡位置相反。
        {
            spr.transform.localPosition = new Vector2(-0.008f, 0.38f);
        }
    }

    private void LateUpdate()
    {
        if (death) return;
        Vector2 pos = this.transform.position;
        if (Vector2.SqrMagnitude(sc.position - pos) < sqrR)
        {
            if (sc is BreakLineStageController && ((BreakLineStageController)sc).isMiss) return;//如果为失败状态，不能获取菱形了。
            death = true;
            Facade.Instance.OnEatDiamond(this.transform.position);

            Facade.Instance.PoolManager.hitCrownDiamondEatPool.Allocate().PlayEffect(this.transform.position);
            gameObject.SetActive(false);
        }
    }

    public void OnAnimPlayEnd()
    {
        if (death)
        {
            Facade.Instance.PoolManager.hitCrownDiamondEatPool.Allocate().PlayEffect(this.transform.position);
            gameObject.SetActive(false);
        }
    }
}
