using UnityEngine;

/// <summary>
/// 购买体力界面
/// </summary>
public class BuyEnergyPanel : MonoBehaviour {

    /// <summary>
    /// 免费获取体力
    /// </summary>
    public void GetFreeEnergyByReward()
    {
        // Grants a single unit of energy.
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Energy, value = 1 }, true, false, null);
    }

    /// <summary>
    /// 完成支付
    /// </summary>
    /// <param name="count"></param>
    public void OnBuyEnergyFinish(int count)
    {
        // Grants count units of energy.
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Energy, value = count }, true, false, null);
    }

    /// <summary>
    /// 关闭面板
    /// </summary>
    public void ClosePanel()
    {
        Facade.Instance.CloseBuyItemPanel();
    }

    /// <summary>
    /// 去购买钻石
    /// </summary>
    public void ToBuyDiamond()
    {
        Facade.Instance.ShowBuyDiamondPanel();
    }

    /// <summary>
    /// 去购买复活次数
    /// </summary>
    public void ToBuyRevive()
    {
        Facade.Instance.ShowBuyRevivePanel();
    }
}
