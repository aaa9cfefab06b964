using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// The recorded music times of a stage's line, kept on the first stage controller. Times flagged
/// crown are where the crowns lie; StageManager splits the progress bar at them.
/// </summary>
public class LineRecord : MonoBehaviour
{
    [Serializable]
    public class TimePointConfig
    {
        public float time;
        public bool crown;
    }

    public List<TimePointConfig> timePointConfigList = new List<TimePointConfig>();

    /// <summary>
    /// Reads the children of the LINE_RECORD node: attribute t is the time, c="1" marks a crown.
    /// </summary>
    public void Generate(XmlElement node)
    {
        timePointConfigList.Clear();
        foreach (XmlElement point in node.ChildNodes)
        {
            timePointConfigList.Add(new TimePointConfig()
            {
                time = float.Parse(point.GetAttribute("t"), CultureInfo.InvariantCulture),
                crown = point.GetAttribute("c") == "1",
            });
        }
    }
}
