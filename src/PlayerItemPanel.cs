/*
 * Drives a top-bar strip that shows energy, diamond, cup, crown and revive counts, and opens the
 * matching buy panels through Facade. Start creates two MonoTimer objects that survive scene
 * loads. While an unlimited energy or revive period runs, their update callbacks write an HH:MM:SS
 * countdown with the shared StringBuilder, and their finish callbacks restore the plain counters.
 * UpdateItemLayout chooses which of the five itemList entries are visible and sizes the grid for
 * three items or for any other count. It also stores the chosen flags, so UpdateCupText can lay
 * the strip out again later. ActiveEnergyUnlimitedIcon and ActiveReviveUnlimitedIcon need the
 * timers, so they only work once Start has created them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PlayerItemPanel : MonoBehaviour
{

    #region 展示记数
    /// <summary>
    /// These are the flags from the last UpdateItemLayout call, which UpdateCupText replays.
    /// </summary>
    bool showCup, showHeart, showDiamond,ShowCrown,showRevive;
    [SerializeField]
    Text energyText;//疲劳值
    public Transform energyTransf, diamondImageTransf,reviveTransf;
    [SerializeField]
    Text timeCount4EnergyText;
    [SerializeField]
    Text crownText;
    [SerializeField]
    GameObject timeCount4EnergyCanvas;
    [SerializeField]
    Text diamondText;
    [SerializeField]
    Text cupText;
    [SerializeField]
    Text resurrectionText;
    [SerializeField]
    Text timeCount4ReviveText;
    [SerializeField]
    GameObject timeCount4ReviveCanvas;
    [SerializeField]
    GameObject crownGO;
    [SerializeField]
    GameObject resurrectionGO;
    public GameObject energyUnlimitedIcon,reviveUnlimitedIcon;
    /// <summary>
    /// Starts at -1, so the first UpdateEnergyText call with any other value writes the text.
    /// </summary>
    int energyValue = -1;
    /// <summary>
    /// Both timers are created in Start, and they stay null until then.
    /// </summary>
    MonoTimer energyMonoTimer, reviveMonoTimer;
    public Vector3 energyPosition
    {
        get => energyTransf.position;
    }
    public Vector3 diamondTextPosition
    {
        get => diamondText.transform.position;
    }
    public Vector3 resurrectionPosition
    {
        get => reviveTransf.position;
    }
	#endregion
    public void UpdateCupText(int value)//更新杯子数据
    {
        cupText.text = value.ToString();
        // If the cup was requested but its item is hidden because its text was "0" at layout time,
        // the layout runs again. For example, after a layout with cup true and text "0", calling
        // UpdateCupText(5) shows itemList[1].
        if (showCup && !itemList[1].gameObject.activeSelf)
            UpdateItemLayout(ShowCrown, showCup, showHeart, showDiamond,showRevive);
    }
    public void ActiveEnergyUnlimitedIcon()
    {
        // HeartIsExpiration being false means an unlimited-energy period is active.
        if (!Facade.Instance.HeartIsExpiration)
        {
            energyUnlimitedIcon.SetActive(true);
            // VIP players get no countdown and the icon stays at y 0. Other players get a timer
            // running from now until the stored expiry.
            if(Facade.Instance.IsVIP())
            {
                timeCount4EnergyCanvas.SetActive(false);
                energyText.transform.localPosition = new Vector3(16, 0);
            }
            else
            {
                DateTime now = DateTime.Now;
                // ExpirationTime4Heart is read as ticks by the DateTime(long) constructor, and
                // remainder is that moment minus now.
                var remainder = new DateTime(Facade.Instance.ExpirationTime4Heart) - now;
                energyMonoTimer.Play(now, remainder);
                timeCount4EnergyCanvas.SetActive(true);
                // The counter is raised to y 12 while the countdown canvas shows.
                // VIPEnergyRestart, HideTimeCount4Energy and onFinish put it back at y 0.
                energyText.transform.localPosition = new Vector3(16, 12);
            }
            energyText.gameObject.SetActive(false);
            // The icon copies the counter's position after the counter has moved, so it takes the
            // place of the hidden number.
            energyUnlimitedIcon.transform.localPosition = energyText.transform.localPosition;
        }

    }
    public void VIPEnergyRestart()
    {
        energyUnlimitedIcon.SetActive(false);
        energyText.gameObject.SetActive(true);
        timeCount4EnergyCanvas.SetActive(false);
        energyText.transform.localPosition = new Vector3(16, 0);
    }
    public void ActiveReviveUnlimitedIcon()
    {
        // Unlike energy, revive has no VIP branch. When the period has expired, the else branch
        // resets the revive view directly.
        if(!Facade.Instance.ReviveIsExpiration)
        {
            DateTime now = DateTime.Now;
            DateTime t = new DateTime(Facade.Instance.ExpirationTime4Revive);
            var remainder = t - now;
            reviveMonoTimer.Play(now, remainder);
            reviveUnlimitedIcon.SetActive(true);
            resurrectionText.gameObject.SetActive(false);
            timeCount4ReviveCanvas.SetActive(true);
        }
        else
        {
            reviveUnlimitedIcon.SetActive(false);
            resurrectionText.gameObject.SetActive(true);
            timeCount4ReviveCanvas.SetActive(false);
        }
    }
    void Start()
    {

        // Timers live on separate objects kept across scene loads; OnDestroy destroys them with
        // the panel.
        energyMonoTimer = new GameObject("timer4EnergyUnlimited").AddComponent<MonoTimer>();
        DontDestroyOnLoad(energyMonoTimer);
        energyMonoTimer.onUpdate += (TimeSpan remain) =>
        {
            // Hours come from TotalHours, so they can exceed 23, while Minutes and Seconds stay
            // within 0 to 59. For example, 1 day 2 h 5 min 9 s gives 26:05:09.
            int hour = (int)remain.TotalHours, min = remain.Minutes, sec = remain.Seconds;
            // One builder serves both timers' callbacks, so it is cleared before each string is
            // built.
            sb.Clear();
            // Values 0 to 9 get a leading zero: 1 h 5 min 9 s becomes "01:05:09", while 100 h is
            // written unpadded as "100".
            if (hour > 9)
                sb.Append(hour);
            else
                sb.Append(0).Append(hour);
            sb.Append(':');
            if (min > 9)
                sb.Append(min);
            else
                sb.Append(0).Append(min);
            sb.Append(':');
            if (sec > 9)
                sb.Append(sec);
            else
                sb.Append(0).Append(sec);
            timeCount4EnergyText.text = sb.ToString();
        };
        // Keeps the counter's x and drops its y back to 0, undoing the y 12 offset used while
        // counting down.
        energyMonoTimer.onFinish += (DateTime time) =>
        {
            energyText.gameObject.SetActive(true);
            float x = energyText.transform.localPosition.x;
            energyText.transform.localPosition = new Vector3(x, 0);
            energyUnlimitedIcon.SetActive(false);
            timeCount4EnergyCanvas.SetActive(false);
        };

        // The revive timer works like the energy timer but writes timeCount4ReviveText, and its
        // finish callback shows the revive count again.
        reviveMonoTimer = new GameObject("timer4ReviveUnlimited").AddComponent<MonoTimer>();
        DontDestroyOnLoad(reviveMonoTimer);
        reviveMonoTimer.onUpdate += (TimeSpan remain) =>
        {
            int hour = (int)remain.TotalHours, min = remain.Minutes, sec = remain.Seconds;
            sb.Clear();
            if (hour > 9)
                sb.Append(hour);
            else
                sb.Append(0).Append(hour);
            sb.Append(':');
            if (min > 9)
                sb.Append(min);
            else
                sb.Append(0).Append(min);
            sb.Append(':');
            if (sec > 9)
                sb.Append(sec);
            else
                sb.Append(0).Append(sec);
            timeCount4ReviveText.text = sb.ToString();
        };
        reviveMonoTimer.onFinish += (DateTime time) =>
        {
            reviveUnlimitedIcon.SetActive(false);
            resurrectionText.gameObject.SetActive(true);
            timeCount4ReviveCanvas.SetActive(false);
        };
        // Called only after both timers exist, because both methods may call Play on them.
        ActiveEnergyUnlimitedIcon();
        ActiveReviveUnlimitedIcon();
        // These child paths must exist under this object, or Find returns null and the listener
        // setup throws.
        transform.Find("Root/List/Energy").GetComponent<Button>().onClick.AddListener(() =>
        {
            Facade.Instance.ShowBuyEnergyPanel();
        });
        transform.Find("Root/List/Diamond").GetComponent<Button>().onClick.AddListener(() =>
        {
            Facade.Instance.ShowBuyDiamondPanel();
        });
        transform.Find("Root/List/Resurrection").GetComponent<Button>().onClick.AddListener(() =>
        {
            Facade.Instance.ShowBuyRevivePanel();
        });
    }

    void OnDestroy()
    {
        // The != null checks use Unity's overloaded equality, so a timer whose object is already
        // destroyed is skipped.
        if (energyMonoTimer != null)
            Destroy(energyMonoTimer.gameObject);
        if (reviveMonoTimer != null)
            Destroy(reviveMonoTimer.gameObject);
    }

    public void ShowAndHdieReviveItem()
    {
        // Shows crown, cup, heart and diamond and hides revive. The visible count is 4, or 3 when
        // the cup text is "0".
        UpdateItemLayout(true, true, true, true, false);
        gameObject.SetActive(true);
    }
    public void ShowAndHidCrownItem()
    {
        // Shows heart, diamond and revive only, which gives a count of 3 and the wider grid
        // settings.
        UpdateItemLayout(false, false, true, true, true  );
        gameObject.SetActive(true);
    }
    void UpdateItemLayout(bool crown, bool cup, bool heart, bool diamond,bool revive)
    {
        // Counts the visible items, and only a count of exactly 3 changes the grid.
        int count = 0;
        showCup = cup;
        ShowCrown = crown;
        showHeart = heart;
        showDiamond = diamond;
        showRevive = revive;
        if (crown)
        {
            itemList[0].gameObject.SetActive(true);
            count++;
        }
        else
        {
            itemList[0].gameObject.SetActive(false);
        }

        // The cup stays hidden while its text is exactly "0", even when cup is true. The flag is
        // still kept so UpdateCupText can reveal it later.
        if (cup && cupText.text.CompareTo("0") != 0)
        {
            
            itemList[1].gameObject.SetActive(true);
            count++;
        }
        else
        {
            itemList[1].gameObject.SetActive(false);
        }
        
        if (heart)
        {
            itemList[2].gameObject.SetActive(true);
            count++;
        }
        else
        {
            itemList[2].gameObject.SetActive(false);
        }

        if (diamond)
        {
            itemList[3].gameObject.SetActive(true);
            count++;
        }
        else
        {
            itemList[3].gameObject.SetActive(false);
        }
        if (revive)
        {
            itemList[4].gameObject.SetActive(true);
            count++;
        }
        else
        {
            itemList[4].gameObject.SetActive(false);
        }

        // Defaults are 200x60 cells, 66.2 spacing and add icons at x 82. With 3 items these become
        // 270x60 cells, 89.7 spacing and x 104, so fewer items fill the same width.
        Vector3 addIconPosition = new Vector3(82, 0, 0);
        Vector2 spacing = new Vector2(66.2f, 0);
        Vector2 size = new Vector2(200, 60);
        if (count == 3)
        {
            addIconPosition.x = 104;
            size = new Vector2(270, 60);
            spacing = new Vector2(89.7f, 0);
        }
        gridLayoutGroup.cellSize = size;
        gridLayoutGroup.spacing = spacing;
        // Every add icon gets the same local position, which depends on the chosen cell width.
        foreach (var item in addIconArray)
        {
            item.localPosition = addIconPosition;
        }
    }

    /// <summary>
    /// This builder is shared by both countdown callbacks.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    public void UpdateEnergyText(int value)
    {
        if (value != energyValue)
        {
            energyValue = value;
            // Below 15 the maximum is shown too, so 7 becomes "7/15". At 15 or more only the
            // number is shown, so 20 becomes "20".
            energyText.text = value<15? value.ToString()+"/15": value.ToString();
        }
    }
    public void UpdateCrownText(int value)
    {
        crownText.text = value.ToString();
    }
    public void UpdateReviveText(int value)
    {
        resurrectionText.text  = value.ToString();
    }
    public void UpdateDiamondText(int value)
    {
        diamondText.text = value.ToString();
    }
    public void ShowTimeCount4Energy(string time)
    {
        // The canvas is shown and the counter raised only on the first call. Later calls just
        // refresh the text.
        if (!timeCount4EnergyCanvas.activeSelf)
        {
            timeCount4EnergyCanvas.SetActive(true);
            energyText.transform.localPosition = new Vector3(16, 12);
            energyUnlimitedIcon.transform.localPosition = energyText.transform.localPosition;
        }
        // The text is written only when the string differs from what is shown.
        if (!timeCount4EnergyText.text.Equals(time))
            timeCount4EnergyText.text = time;
    }
    public bool CloseTimeCount4Energy()
    {
        // Returns whether the countdown was visible before this call. The counter is not moved
        // back down here.
        bool isActive = timeCount4EnergyCanvas.activeSelf;
        if (isActive)
            timeCount4EnergyCanvas.SetActive(false);
        return isActive;
    }
    public void HideTimeCount4Energy()
    {
        // Resets only if a countdown or icon shows, then puts back the energy counter at y 0.
        if (timeCount4EnergyCanvas.activeSelf || energyUnlimitedIcon.activeSelf)
        {
            timeCount4EnergyCanvas.SetActive(false);
            energyUnlimitedIcon.SetActive(false);
            energyText.gameObject.SetActive(true);
            energyText.transform.localPosition = new Vector3(16, 0);
            // Refreshes from playerData.Energy, but the energyValue cache skips the write when the
            // value has not changed.
            UpdateEnergyText(Facade.Instance.playerData.Energy);
            energyUnlimitedIcon.transform.localPosition = energyText.transform.localPosition;
        }
    }
    public UnityEngine.UI.GridLayoutGroup gridLayoutGroup;
    public Transform[] addIconArray;
    /// <summary>
    /// Indexed by role: 0 crown, 1 cup, 2 heart, 3 diamond, 4 revive. UpdateItemLayout needs at
    /// least five entries.
    /// </summary>
    public List<RectTransform> itemList = new List<RectTransform>();
}
