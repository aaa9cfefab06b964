/*
 * Pops up an offer to receive an item a second time. Show stores the data and grows the panel from
 * zero scale to full size over animLen seconds, using a per-frame action in Facade's action queue.
 * Accepting grants the stored data again, and declining only hides the panel.
 */
using UnityEngine;
/// <summary>
/// 双倍物品奖励面板
/// </summary>
public class DoubleRewardPanel : MonoBehaviour
{
    /// <summary>
    /// 需要奖励的物体类型
    /// </summary>
    [SerializeField]
    private ItemGetData data;

    /// <summary>
    /// 动画播放的时间
    /// </summary>
    public float animLen = 0.5f;
    /// <summary>
    /// 显示面板
    /// </summary>
    public void Show(ItemGetData data)
    {
        this.data = data;
        transform.localScale = new Vector3(0, 0, 1);
        gameObject.SetActive(true);

        // Each Show gets its own captured timer. The action returns false while growing and true
        // at full size; with animLen 0.5, an elapsed 0.25 s gives scale 0.5.
        float timeCount = 0;
        Facade.Instance.actionQueue.PushAction((deltaTime) =>
        {
            timeCount += deltaTime;

            float p = timeCount / animLen;
            if (p < 1f)
            {
                transform.localScale = new Vector3(p, p, 1f);
                return false;
            }

            transform.localScale = new Vector3(1f, 1f, 1f);
            return true;
        });
    }

    /// <summary>
    /// 不接受加倍
    /// </summary>
    public void OnClickNo()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 当点击双倍接受奖励
    /// </summary>
    public void OnClickYes()
    {
        Facade.Instance.GetItem(data, false, false, null);
        gameObject.SetActive(false);
    }
}
