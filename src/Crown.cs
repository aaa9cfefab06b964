/*
 * Makes a crown pickup that is collected once the stage controller's position rises above it, if
 * it can be eaten. Collection reports to the stage manager, hides the crown and plays a pooled eat
 * effect; Change swaps between normal and disabled sprites, which are loaded once and shared by
 * all crowns.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Crown : MonoBehaviour
{
    SpriteRenderer sr;

    private static Sprite defaultSpr;
    private static Sprite disableSpr;

    [HideInInspector]
    public StageController sc;

    bool death = false;

    public float r = 0.2f;
    private float sqrR = 0.09f;

    public bool canEat = true;//与当前关卡搭配的

    private void Start()
    {
        if (defaultSpr == null) defaultSpr = Facade.Instance.GetSprite("spr_stageCrown");
        if (disableSpr == null) disableSpr = Facade.Instance.GetSprite("spr_stageCrownDisabled");

        sr = GetComponent<SpriteRenderer>();

        sqrR = r * r;
    }

    private void OnEnable()
    {
        death = false;
    }

    public void Change(bool canEat)
    {
        this.canEat = canEat;
        // Relies on Start having cached sr and both sprites, so calling it before Start runs would
        // fail.
        sr.sprite = (canEat ? defaultSpr : disableSpr);
    }

    private void Update()
    {
        if (death) return;
        //判断是不是吃到
        if (canEat)
        {
            if (sc.transform.position.y > transform.position.y)//有y坐标判断
            {
                sc.stageManager.GetCrown(this);
                gameObject.SetActive(false);
                Facade.Instance.PoolManager.hitCrownDiamondEatPool.Allocate().PlayEffect(transform.position);
            }
        }
    }

    public void OnAnimEnd()
    {
        if (death)
        {
            gameObject.SetActive(false);
            Facade.Instance.PoolManager.hitCrownDiamondEatPool.Allocate().PlayEffect(transform.position);
        }
    }
}
