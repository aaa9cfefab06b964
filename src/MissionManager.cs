/*
 * Gathers Mission components, inactive ones included, from the daily list and the regular list.
 * Each one is set up with its saved progress and claimed flag from PlayerData. They are then
 * indexed by GameObject name so progress updates can be routed by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Firebase.Analytics;
using Firebase.Messaging;


public class MissionManager : MonoBehaviour
{
    Mission mission;
    Dictionary<string, Mission> missionDict = new Dictionary<string, Mission>();

    public void Init(PlayerData playerData)
    {
        Mission[] missions = transform.Find("DailyMissionsList/Viewport/MissionNode").GetComponentsInChildren<Mission>(true);



        foreach (Mission m in missions)
        {
            //                                                              为0代表未领取，领取了则大于0
            m.MissionName = m.name;
            m.Init(playerData.GetMissionProssage(m.MissionName), playerData.GetMissionGot(m.MissionName)!=0);
            // When a name appears twice, the dictionary keeps the first mission; the later one is
            // still set up but never receives updates.
            if (!missionDict.TryGetValue(m.MissionName, out mission))
            {
                missionDict.Add(m.MissionName, m);
            }
        }

        missions = transform.Find("MissionsList/Viewport/MissionNode").GetComponentsInChildren<Mission>(true);

        foreach (Mission m in missions)
        {
            m.MissionName = m.name;
            m.Init(playerData.GetMissionProssage(m.MissionName), playerData.GetMissionGot(m.MissionName)!=0);
            if (!missionDict.TryGetValue(m.MissionName, out mission))
            {
                missionDict.Add(m.MissionName, m);
            }
        }
    }

    public void ProssageUP(string missionName,int value)
    {
        // Throws KeyNotFoundException for a name not collected during Init.
        missionDict[missionName].ProssageUP(value);
    }
}
