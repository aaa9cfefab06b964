/*
 * Drives the VIP subscription panel: it fills price and tip texts from localization and the Unity
 * IAP store, and reports show, click and opt-out analytics events. PushShowEvent records which
 * entry point opened the panel in flag and btnName, and PushClickButtonCount later reuses them, so
 * the show call has to come first; until then flag is -1 and clicks send nothing. Prices are
 * refreshed each time the panel becomes active, and link buttons open hosted subscription, terms
 * and privacy pages in the browser.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Umeng;
using System;
using UnityEngine.Purchasing;
using ArabicSupport;

public class VIPPanel : MonoBehaviour
{
    public Button FreeTrialVIP;
    public Text price;
    public IAPButton iAPButton;
    public Text iapprice;
    public GameObject Restore;
    public HorizontalLayoutGroup layoutGroup;
    public Text tips;
    public Toggle toggle;
    /// <summary>
    /// Index into clickEvent and showEvent; -1 means no show event has been recorded yet.
    /// </summary>
    int flag = -1;
    string btnName = string.Empty;
    //统计vip事件
    PushEventButton.PushEventType[] clickEvent = new PushEventButton.PushEventType[]{
        PushEventButton.PushEventType.Click_201_VIP,//201-1
        PushEventButton.PushEventType.Click_202_VIP,//202-1
        PushEventButton.PushEventType.Click_203_VIP,//203-1
        PushEventButton.PushEventType.Click_201_2_VIP,//201-2
        PushEventButton.PushEventType.Click_VIP_BTN//点击头像VIP按钮弹出
    };
    /// <summary>
    /// Kept in the same index order as clickEvent, so one flag value selects the matching show and
    /// click events.
    /// </summary>
    PushEventButton.PushEventType[] showEvent = new PushEventButton.PushEventType[]{
        PushEventButton.PushEventType.Show_201_VIP,//201-1
        PushEventButton.PushEventType.Show_202_VIP,//202-1
        PushEventButton.PushEventType.Show_203_VIP,//203-1
        PushEventButton.PushEventType.Show_201_2_VIP,//201-2
        PushEventButton.PushEventType.Show_VIP_BTN//点击头像VIP按钮弹出
    };

    private void Start()
    {
        Restore.SetActive(false);
    }

    private void OnEnable()
    {
        // Runs on every activation, so a price that became available after store initialization
        // appears the next time the panel opens.
        OnUpdatePriceText();
    }

    public void CloseVIPPanel()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 充值界面事件推送--弹出
    /// </summary>
    /// <param name="flag">0，1，2，3分别代表 201-1 202-1 203-1 201-2</param>
    /// <param name="btnName">按钮名称</param>
    public void PushShowEvent(int flag, string btnName)
    {
        this.flag = flag;
        this.btnName = btnName;
        // Each event carries the user info under "u" and, when a button name was given, that name
        // under "btn".
        Dictionary<string, string> dictionary = new Dictionary<string, string>()
        {
             {"u",Facade.Instance.GetUserInfo }//用户信息
        };
        if (btnName != string.Empty)//如果按键名字不为空
        {
            dictionary.Add("btn", btnName);//按键名称
        }
        PushEventButton.PushEvent(showEvent[flag].ToString(), dictionary);
    }

    /// <summary>
    /// 价格加载
    /// </summary>
    public void LoadingPrice()
    {
    }

    public void OnUpdatePriceText()
    {
        // Fallback shown until the IAP store has finished initializing, or when the 7_day_vip
        // product is not found.
        string price = "$7.99";
        if (CodelessIAPStoreListener.initializationComplete)
        {
            Product product = CodelessIAPStoreListener.Instance.GetProduct("7_day_vip");
            if (product != null)
                price = product.metadata.localizedPriceString;
        }

        string money = SimpleLocalization.Instance.GetText("vip_tip_5");
        // The localized template's {0} placeholder receives the price, either the fallback or the
        // store's localized string.
        money = string.Format(money, price);
        // Only Arabic text goes through ArabicFixer, after the price is in (it would turn the placeholder's 0 into a Hindu digit).
        money = SimpleLocalization.Instance.Language == SystemLanguage.Arabic ? ArabicFixer.Fix(money) : money;
        if (this.price != null)
        {
            this.price.text = money;
        }

        string tips = SimpleLocalization.Instance.GetText("vip_tip_6_ios");
        tips = SimpleLocalization.Instance.GetText("vip_tip_6");
        tips = SimpleLocalization.Instance.Language == SystemLanguage.Arabic ? ArabicFixer.Fix(tips) : tips;
        // The tip text contains the default price literally, so a different store price replaces
        // that substring, e.g. "€8.99" is swapped in wherever "$7.99" appears.
        if (!price.Equals("$7.99"))
        {
            tips = tips.Replace("$7.99", price);
        }
        // Unity's implicit bool test is false both for a missing reference and for a destroyed
        // Text.
        if (this.tips)
        {
            this.tips.text = tips;
        }
    }
    /// <summary>
    /// 统计点击量
    /// </summary>
    public void PushClickButtonCount()
    {
        // Without an earlier PushShowEvent, flag is still -1 and no click is reported.
        if (flag < 0 || flag >= clickEvent.Length)
        {
            return;
        }
        Dictionary<string, string> dictionary = new Dictionary<string, string>()
        {
             {"u",Facade.Instance.GetUserInfo }//用户信息
        };
        if (btnName != string.Empty)//如果按键名字不为空
        {
            dictionary.Add("btn", btnName);//按键名称
        }
        PushEventButton.PushEvent(clickEvent[flag].ToString(), dictionary);
    }
    /// <summary>
    /// 今日不再提示
    /// </summary>
    public void NoPopToday()
    {
        // Stored as 0 when the box is ticked and 1 otherwise; the analytics event below is sent
        // only in the ticked case.
        Facade.Instance.playerData.ShouldShowVIPPanel = toggle.isOn ? 0 : 1;
        if (toggle.isOn) //选中状态的值
        {
            string EventName = PushEventButton.PushEventType.Click_201_NoVIP.ToString();//今日不再提示事件
            //打点
            Dictionary<string, string> dictionary = new Dictionary<string, string>()
            {
                 {"u",Facade.Instance.GetUserInfo }//用户信息
            };
            PushEventButton.PushEvent(EventName, dictionary);
        }

    }
    public bool IsDisplay()
    {
        // activeSelf reflects only this object's own flag, not whether its parents are active.
        return gameObject.activeSelf;
    }

    private void Update()
    {

    }

    public void SubscMessage()
    {
        Application.OpenURL("https://firebasestorage.googleapis.com/v0/b/example-app-ios.appspot.com/o/IOS%2FResources%2FSubscription.html?alt=media&token=YOUR_STORAGE_TOKEN");
    }
    public void Terms()
    {
        Application.OpenURL("https://firebasestorage.googleapis.com/v0/b/example-app.appspot.com/o/TOS.html?alt=media&token=YOUR_STORAGE_TOKEN");
    }
    public void Privac()
    {
        Application.OpenURL("https://firebasestorage.googleapis.com/v0/b/example-app.appspot.com/o/PP.html?alt=media&token=YOUR_STORAGE_TOKEN");
    }
}
