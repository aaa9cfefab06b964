/*
 * Builds a StageManager from the XML text of the static targetStage. Each child of the root
 * element whose t attribute is "BLSC" or "SSC" becomes a controller object that generates itself
 * from that element, in document order. Root attributes set the offset and delay times, and the
 * first controller also gets a LineRecord built from the LINE_RECORD child. The manager is then
 * initialized and returned, still disabled.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class GameStageLoader : MonoBehaviour
{
    public static Stage targetStage;
    [ContextMenu("Load")]
    public StageManager Load()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(targetStage.sceneData);

        XmlElement root = doc.FirstChild as XmlElement;
        XmlNodeList list = root.ChildNodes;
        StageManager sm = new GameObject("StageManager").AddComponent<StageManager>();
        // Left disabled here; enabling it is up to the caller of Load.
        sm.enabled = false;

        List<StageController> controllers = new List<StageController>();
        for (int i = 0; i != list.Count; i++)
        {
            if ((list[i] as XmlElement).GetAttribute("t") == "BLSC")
            {
                BreakLineStageController blsc = new GameObject("BLSC").AddComponent<BreakLineStageController>();
                blsc.Generate(list[i] as XmlElement);
                controllers.Add(blsc);
            }
            else if ((list[i] as XmlElement).GetAttribute("t") == "SSC")
            {
                SnakeStageController ssc = new GameObject("SSC").AddComponent<SnakeStageController>();
                ssc.Generate(list[i] as XmlElement);
                controllers.Add(ssc);
            }
        }
        sm.offsetTime = float.Parse(root.GetAttribute("OFFSET_TIME"), CultureInfo.InvariantCulture);
        // Adds to the existing value rather than assigning it, so any delay already set on the new
        // component is kept. Both times are parsed with the invariant culture, so "0.5" reads the
        // same under any locale.
        sm.delayTime += float.Parse(root.GetAttribute("DELAY_TIME"), CultureInfo.InvariantCulture);
        sm.controllers = controllers.ToArray();
        // Requires at least one controller; with none, controllers[0] throws before the manager is
        // initialized.
        controllers[0].gameObject.AddComponent<LineRecord>().Generate(root["LINE_RECORD"]);
        sm.InitStageManager();
        return sm;
    }
}
