using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prize table of the lottery wheel: groups of 8 prizes in a row, group n (from 1) at entries
/// 8 * (n - 1) to 8 * n - 1. Within a group the roll ranges cover 0 to 9999.
/// </summary>
public class LotteryConfig : ScriptableObject
{
    public List<Lottery> lotterieslist = new List<Lottery>();
}
