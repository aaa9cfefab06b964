/*
 * Shows a won lottery prize and grants it. Show keeps the given Lottery, turns on the prize image
 * chosen by nameid and the icon chosen by type, sets the amount text, and for some type and amount
 * pairs also reveals the triple button and reports a show event. ReceiveReward grants the kept
 * prize multiplied by the given factor through Facade, reports a click event for the same pairs,
 * and then calls Close. Type and nameid are numeric strings, used both as switch keys and as list
 * indexes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetGiftPanel : MonoBehaviour
{
    public List<Image> images = new List<Image>();
    public List<Image> icons = new List<Image>();
    public Text Type;
    public Button receive;
    public Button triple;
    /// <summary>
    /// Replaced by each Show; ReceiveReward and Close read this kept prize.
    /// </summary>
    Lottery newLottery = new Lottery();

    void Start()
    {
    }

    /// <summary>
    /// Index of the prize image that Show turned on, so Close can turn the same one off.
    /// </summary>
    int t;

    /// <summary>
    /// Undoes what Show turned on, using the stored index t and the kept prize's type, so it has to
    /// run against the same prize Show received; it then hides both buttons after calling Facade's
    /// lottery panel methods.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        images[t].gameObject.SetActive(false);
        Facade.Instance.ShowLotteryPanel(true);
        icons[int.Parse(newLottery.type)].gameObject.SetActive(false);
        Facade.Instance.CloseLotteryPanel();
        receive.gameObject.SetActive(false);
        triple.gameObject.SetActive(false);
    }

    /// <summary>
    /// Multiple scales the amount for types 0 to 2; for example, a type "1" prize of 50 with
    /// Multiple 3 adds 150 through DiamondUP. Types 3 and 4 ignore Multiple and extend expiration
    /// times by number hours, and type 4 extends both the heart time and the revive time.
    /// </summary>
    public void ReceiveReward(int Multiple)
    {
        switch (newLottery.type)
        {
            case "0":
                // Click events are reported only for the amounts that show the triple button: 10
                // or 20 for type 0, 50 for type 1 and 10 for type 2. They fire whatever Multiple
                // is.
                Facade.Instance.EnergyUP(newLottery.number * Multiple);
                if (newLottery.number == 10)
                {
                    PushEventButton.PushEvent(PushEventButton.PushEventType.Click_lottery_triple_10H.ToString(), new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "u",Facade.Instance.GetUserInfo}
                });
                }
                else if (newLottery.number == 20)
                {
                    PushEventButton.PushEvent(PushEventButton.PushEventType.Click_lottery_triple_20H.ToString(), new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "u",Facade.Instance.GetUserInfo}
                });
                }
                break;
            case "1":
                Facade.Instance.DiamondUP(newLottery.number * Multiple);
                if (newLottery.number == 50)
                {
                    PushEventButton.PushEvent(PushEventButton.PushEventType.Click_lottery_triple_50D.ToString(), new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "u",Facade.Instance.GetUserInfo}
                });
                }
                break;
            case "2":
                Facade.Instance.ReviveUP(newLottery.number * Multiple);
                if (newLottery.number == 10)
                {
                    PushEventButton.PushEvent(PushEventButton.PushEventType.Click_lottery_triple_10R.ToString(), new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "u",Facade.Instance.GetUserInfo}
                });
                }
                break;
            case "3":
                // One hour is 36,000,000,000 ticks, so a number of 2 passes 72,000,000,000.
                Facade.Instance.UpdateExpirationTime4Revive(System.TimeSpan.FromHours(newLottery.number).Ticks);
                break;
            case "4":
                Facade.Instance.UpdateExpirationTime4Heart(System.TimeSpan.FromHours(newLottery.number).Ticks);
                Facade.Instance.UpdateExpirationTime4Revive(System.TimeSpan.FromHours(newLottery.number).Ticks);
                break;
            default:
                break;
        }
        Close();
    }

    public void Show(Lottery lottery)
    {
        newLottery = lottery;
        // Every prize turns on the receive button; the cases below only decide whether the triple
        // button appears as well.
        receive.gameObject.SetActive(true);
        t = int.Parse(lottery.nameid);
        // nameid and type must parse to valid indexes into images and icons; a non-numeric or
        // out-of-range value throws before the amount text is set.
        images[int.Parse(lottery.nameid)].gameObject.SetActive(true);
        icons[int.Parse(lottery.type)].gameObject.SetActive(true);
        switch (lottery.type)
        {
            case "0":
                // Amount text such as "  x   20" for 20; types 3 and 4 append "H", as in "  x
                // 2H".
                Type.text = "  x   " + lottery.number.ToString();
                if (lottery.number == 10)
                {
                    triple.gameObject.SetActive(true);
                    PushEventButton.PushEvent(PushEventButton.PushEventType.Show_lottery_triple_10H.ToString(), new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "u",Facade.Instance.GetUserInfo}
                });
                }
                else if (lottery.number == 20)
                {
                    triple.gameObject.SetActive(true);
                    PushEventButton.PushEvent(PushEventButton.PushEventType.Show_lottery_triple_20H.ToString(), new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "u",Facade.Instance.GetUserInfo}
                });
                }
                else
                {
                    receive.gameObject.SetActive(true);
                }
                break;
            case "1":
                if (lottery.number == 50)
                {
                    triple.gameObject.SetActive(true);
                    PushEventButton.PushEvent(PushEventButton.PushEventType.Show_lottery_triple_50D.ToString(), new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "u",Facade.Instance.GetUserInfo}
                });
                }
                else
                {
                    receive.gameObject.SetActive(true);
                }
                Type.text = "  x   " + lottery.number.ToString();
                break;
            case "2":
                Type.text = "  x   " + lottery.number.ToString();
                if (lottery.number == 10)
                {
                    triple.gameObject.SetActive(true);
                    PushEventButton.PushEvent(PushEventButton.PushEventType.Show_lottery_triple_10R.ToString(), new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "u",Facade.Instance.GetUserInfo}
                });
                }
                else
                {
                    receive.gameObject.SetActive(true);
                }
                break;
            case "3":
                Type.text = "  x   " + lottery.number.ToString() + "H";
                break;
            case "4":
                Type.text = "  x   " + lottery.number.ToString() + "H";
                break;
            default:
                break;
        }
    }
}
