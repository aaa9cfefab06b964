using UnityEngine;

/// <summary>
/// 购买钻石面板
/// </summary>
public class BuyDiamondPanel : MonoBehaviour {

    /// <summary>
    /// 通过观看广告获得钻石
    /// </summary>
    public void GetFreeDiamondByReward()
    {
        // Grants a single diamond; the two flags passed match those used for every purchase grant
        // in these panels.
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Diamond, value = 1 }, true, false, null);
    }

    /// <summary>
    /// 完成支付
    /// </summary>
    /// <param name="count"></param>
    public void OnBuyEnergyFinish(int count)
    {
        // Despite its name this grants diamonds, count of them.
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Diamond, value = count }, true, false, null);
    }

    /// <summary>
    /// 关闭购买面板
    /// </summary>
    public void ClosePanel()
    {
        Facade.Instance.CloseBuyItemPanel();
    }

    /// <summary>
    /// 去继续购买复活
    /// </summary>
    public void ToBuyRevive()
    {
        Facade.Instance.ShowBuyRevivePanel();
    }

    /// <summary>
    /// 继续购买钻石
    /// </summary>
    public void ToBuyEnergy()
    {
        Facade.Instance.ShowBuyEnergyPanel();
    }
}
