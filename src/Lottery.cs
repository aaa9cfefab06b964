using System;
using UnityEngine;

/// <summary>
/// One prize of the lottery wheel (an entry of LotteryConfig.lotterieslist). type: "0" hearts,
/// "1" diamonds, "2" revives, "3" hours of unlimited revive, "4" hours of unlimited hearts and
/// revive; number is the amount or the hours. nameid names the wheel slot (pfb_Gift&lt;nameid&gt;,
/// sprite Lottery0&lt;nameid&gt;, the prize picture of GetGiftPanel). A roll t from 0 to 9999 wins the
/// entry with minpercent &lt;= t &lt;= maxpercent. showimage is set when the wheel is built.
/// </summary>
[Serializable]
public class Lottery
{
    public string type;
    public int number;
    public string nameid;
    public int minpercent;
    public int maxpercent;
    public Sprite showimage;
}
