using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ZzScratch
{
    [Fact]
    public void Explore()
    {
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try
        {
            LanguageSettingsTests.SecondLaunch();
            var home = UnityEngine.Object.FindObjectOfType<HomePanelStageButtonPool>();
            var list = (System.Collections.IList)typeof(HomePanelStageButtonPool).GetField("stageElementList", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic).GetValue(home);
            foreach (var e in list) sw.WriteLine("EL " + string.Join(" ", e.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(e))));
            Transform content = GameObject.Find("pfb_NewHomePanel(Clone)/Root/StageList/Viewport/Content").transform;
            sw.WriteLine("CONTENT " + content + " " + content.localPosition + " inited=" + home.inited);
        }
        finally { Console.SetOut(old); File.WriteAllText("/tmp/scratch/out.txt", sw.ToString()); }
    }
}
