using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 7-day cycle of lottery odds: daylist[SignInCount % 7] gives the LotteryConfig group (from 1)
/// used for the first, second and third draw of that day.
/// </summary>
public class LotteryCycleConfig : ScriptableObject
{
    public List<Day> daylist = new List<Day>();

    [Serializable]
    public class Day
    {
        public int firsttime;
        public int secondtime;
        public int thirdtime;
    }
}
