/*
 * Drives the tabbed purchase screen for diamonds, energy and revives. The Show methods open the
 * tab canvas and switch the matching toggle on. CloseBuyItemPanel resets every toggle, runs a
 * one-shot callback and hands back to the player item panel. The purchase-finish callbacks report
 * success to Facade before granting items or extending unlimited time. m_Closed is the shared flag
 * that tells the Show methods whether the canvas and unlimited badges still need setting up, and
 * stops close from running twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;


/// <summary>
/// 购买物体管理器
/// </summary>
public class BuyPlayerItemManger : MonoBehaviour
{
    [SerializeField]
    private Canvas m_TabCanvas;

    [SerializeField]
    private Canvas m_DiamondCanvas;

    [SerializeField]
    private Canvas m_EnergyCanvas;

    [SerializeField]
    private Canvas m_ReviveCanvas;

    [SerializeField]
    private Toggle m_DiamondToggle;

    [SerializeField]
    private Toggle m_EnergyToggle;

    [SerializeField]
    private Toggle m_ReviveToggle;

    /// <summary>
    /// True while the tab canvas is hidden. Start forces it to true whatever value is serialized,
    /// and each Show method sets it to false.
    /// </summary>
    [SerializeField]
    private bool m_Closed = true;

    public Transform freeDiamondPos;
    public Transform freeEnergyPos;
    public Transform freeRevivePos;

    /// <summary>
    /// Invoked in Start when Facade.isFirstPurchase is false; otherwise it is invoked at the end of
    /// a frame after the first purchase-success callback.
    /// </summary>
    public UnityEvent firstPurchaseEvent;

    [SerializeField]
    private Text CurrenDiamondNum;
    [SerializeField]
    private Text CurrenEnergyNum;
    [SerializeField]
    private Text CurrenReviveNum;

    [SerializeField]
    private GameObject EnergyUnlimited;
    [SerializeField]
    private GameObject reviveUnlimited;

    /// <summary>
    /// One-shot callback: CloseBuyItemPanel runs it and then clears it, so a caller must set it
    /// again each time the panel opens.
    /// </summary>
    public Action onCloseAction;

    /// <summary>
    /// A value of -1 means nothing has been displayed yet, so the first Update call with any count
    /// other than -1 always writes the text.
    /// </summary>
    private int diamondNum = -1;
    private int energyNum = -1;
    private int reviveNum = -1;


    void Start()
    {
        // Each tab toggle reports events only when it turns on, and turning off, as
        // CloseBuyItemPanel does, sends nothing. Only the diamond and energy tabs also report the
        // two ad events.
        m_DiamondToggle.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
            {
                PushEventButton.PushEvent("Show_204", new Dictionary<string, string> { { "p", "1" } });
                PushEventButton.PushEvent(PushEventButton.PushEventType.ad_buttonshow.ToString(), new Dictionary<string, string> { { "p", "store_diamond" } });
                PushEventButton.PushEvent(PushEventButton.PushEventType.ad_shouldshow.ToString(), new Dictionary<string, string> { { "p", "store_diamond" } });
            }
        });
        m_ReviveToggle.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
            {
                PushEventButton.PushEvent("Show_204", new Dictionary<string, string> { { "p", "2" } });
            }
        });
        m_EnergyToggle.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
            {
                PushEventButton.PushEvent("Show_204", new Dictionary<string, string> { { "p", "0" } });
                PushEventButton.PushEvent(PushEventButton.PushEventType.ad_buttonshow.ToString(), new Dictionary<string, string> { { "p", "store_heart" } });
                PushEventButton.PushEvent(PushEventButton.PushEventType.ad_shouldshow.ToString(), new Dictionary<string, string> { { "p", "store_heart" } });
            }
        });

        // Start hides everything and resets m_Closed so that the first Show call runs the full
        // setup branch.
        m_TabCanvas.gameObject.SetActive(false);
        m_DiamondCanvas.enabled = false;
        m_EnergyCanvas.enabled = false;
        m_ReviveCanvas.enabled = false;
        m_Closed = true;

        // The flag is copied into a local that the listener closure captures. The closure sets it
        // to false after the first success, so later purchases do not start the coroutine again.
        bool isFirstPurchase = Facade.Instance.isFirstPurchase;
        if (!isFirstPurchase)
        {
            firstPurchaseEvent.Invoke();
        }
        else
        {
            Facade.Instance.AddPurchaseSuccessListerer(() =>
            {
                if (isFirstPurchase)
                {
                    StartCoroutine(TaskOnPurchaseFinish());
                }
                isFirstPurchase = false;
            });
        }

    }

    private IEnumerator TaskOnPurchaseFinish()
    {

        Debug.Log("移除");
        // Waiting for the end of the frame defers the event until after the purchase-success
        // callback and the frame's rendering have completed.
        yield return new WaitForEndOfFrame();

        firstPurchaseEvent.Invoke();
    }

    /// <summary>
    /// 显示能量无限时间
    /// </summary>
    /// <param name="show"></param>
    public void ShowEnergyUnlimited(bool show)
    {
        // The badge and the numeric count are mutually exclusive: showing one hides the other.
        EnergyUnlimited.SetActive(show);
        CurrenEnergyNum.gameObject.SetActive(!show);
    }


    /// <summary>
    /// 展示复活次数无限时间
    /// </summary>
    /// <param name="show"></param>
    public void ShowReviveUnlimited(bool show)
    {
        reviveUnlimited.SetActive(show);
        CurrenReviveNum.gameObject.SetActive(!show);
    }

    /// <summary>
    /// 更新显示当前钻石数量
    /// </summary>
    public void UpdateCurrentDiamondNum(int num)
    {
        // Skips the string allocation and text rebuild when the count is unchanged; for example,
        // two calls with 5 write the text once.
        if (diamondNum == num)
        {
            return;
        }

        diamondNum = num;
        CurrenDiamondNum.text = num.ToString();
    }

    /// <summary>
    /// 更新显示当前体力数量
    /// </summary>
    public void UpdateCurrentEnergyNum(int num)
    {
        if(energyNum == num)
        {
            return;
        }

        energyNum = num;
        CurrenEnergyNum.text = num.ToString();
    }

    /// <summary>
    /// 更新显示复活数量
    /// </summary>
    public void UpdateCurrentReviveNum(int num)
    {
        if (reviveNum == num)
        {
            return;
        }

        reviveNum = num;
        CurrenReviveNum.text = num.ToString();
    }
    /// <summary>
    /// 完成支付
    /// </summary>
    /// <param name="count"></param>
    public void OnBuDiamondFinish(int count)
    {
        // Each finish callback reports the success to Facade before it grants the purchased
        // amount.
        Facade.Instance.OnPurchaseSuccess();
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Diamond, value = count }, true, false, null);
    }



    /// <summary>
    /// 完成复活购买
    /// </summary>
    public void OnBuyReviveFinish(int count)
    {
        Facade.Instance.OnPurchaseSuccess();
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Revive, value = count }, true, false, null);
    }

    /// <summary>
    /// 完成体力购买
    /// </summary>
    /// <param name="count"></param>
    public void OnBuyEnergyFinish(int count)
    {
        Facade.Instance.OnPurchaseSuccess();
        Facade.Instance.GetItem(new ItemGetData { type = ItemType.Energy, value = count }, true, false, null);
    }


    /// <summary>
    /// 当购买无限复活之后执行
    /// </summary>
    /// <param name="h">购买小时数</param>
    public void OnBuyInfinteReviveFinish(float h)
    {
        Facade.Instance.OnPurchaseSuccess();
        // Converts hours to ticks; for example, h = 1 gives 3,600 seconds × 10,000,000 =
        // 36,000,000,000 ticks.
        Facade.Instance.UpdateExpirationTime4Revive(System.TimeSpan.FromHours(h).Ticks);
    }

    /// <summary>
    /// 当购买无限体力之后执行
    /// </summary>
    /// <param name="day">购买天数</param>
    public void OnBuyEnergyDayFinsih(int day)
    {
        Facade.Instance.OnPurchaseSuccess();
        // Days become hours first; for example, day = 7 gives 168 hours, which is
        // 6,048,000,000,000 ticks.
        Facade.Instance.UpdateExpirationTime4Heart(System.TimeSpan.FromHours(24 * day).Ticks);
    }

    /// <summary>
    /// 关闭购买物体类型面板
    /// </summary>
    public void CloseBuyItemPanel()
    {
        // Guards against a second close, so onCloseAction and ShowPlayerItemPanel run once per
        // opening.
        if (m_Closed)
        {
            return;
        }

        m_TabCanvas.gameObject.SetActive(false);
        // Resetting all three toggles means the next Show switches one from off to on, so its
        // onValueChanged listener fires again. Setting isOn to true on a toggle that is already on
        // fires nothing.
        m_ReviveToggle.isOn = false;
        m_EnergyToggle.isOn = false;
        m_DiamondToggle.isOn = false;
        m_Closed = true;

        if (onCloseAction != null)
        {
            onCloseAction();
        }
        onCloseAction = null;

        // The player item panel is shown only after the close callback has run and been cleared.
        Facade.Instance.ShowPlayerItemPanel();
    }

    /// <summary>
    /// 当点击物体购买面板关闭按钮时执行
    /// </summary>
    public void OnClickBuyItemPanelCloseButton()
    {
        Facade.Instance.CloseBuyItemPanel();
    }

   
    /// <summary>
    /// 显示复活次数面板
    /// </summary>
    public void ShowBuyRevivePanel()
    {
        // Setup runs only when opening from the closed state; switching tabs while open just flips
        // the toggle. Each unlimited badge shows when the matching heart or revive expiration flag
        // is false.
        if (m_Closed)
        {
            m_TabCanvas.gameObject.SetActive(true);

            ShowEnergyUnlimited(!Facade.Instance.HeartIsExpiration);
            ShowReviveUnlimited(!Facade.Instance.ReviveIsExpiration);
        }

        m_Closed = false;
        m_ReviveToggle.isOn = true;
    }

    /// <summary>
    /// 显示体力选项面板
    /// </summary>
    public void ShowBuyEnergyPanel()
    {
        if (m_Closed)
        {
            m_TabCanvas.gameObject.SetActive(true);

            ShowEnergyUnlimited(!Facade.Instance.HeartIsExpiration);
            ShowReviveUnlimited(!Facade.Instance.ReviveIsExpiration);
        }

        m_Closed = false;
        m_EnergyToggle.isOn = true;
    }

    /// <summary>
    /// 显示钻石选项面板
    /// </summary>
    public void ShowBuyDiamondPanel()
    {
        if (m_Closed)
        {
            m_TabCanvas.gameObject.SetActive(true);

            ShowEnergyUnlimited(!Facade.Instance.HeartIsExpiration);
            ShowReviveUnlimited(!Facade.Instance.ReviveIsExpiration);
        }

        m_Closed = false;
        m_DiamondToggle.isOn = true;
    }

    public void RemoveAdas()
    {
        Facade.Instance.RemovePopAds = true;
    }
}
