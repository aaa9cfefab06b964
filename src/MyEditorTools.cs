/*
 * Context-menu actions that log either this object's direct child count or the summed pointCount
 * of every BeatPoint on it and its active children.
 */
using UnityEngine;

#pragma warning disable 0219
public class MyEditorTools : MonoBehaviour {


    [ContextMenu("LogChildCount")]
    public void LogChildCount()
    {
        Debug.Log(transform.childCount);
    }

    [ContextMenu("LogBeatPointCount")]
    public void LogBeatPointCount()
    {
        int count = 0;
        BeatPoint[] allBeatPoints = GetComponentsInChildren<BeatPoint>();
        foreach (var p in allBeatPoints)
        {
            count += p.pointCount;
        }
        Debug.Log(count);
    }
}
