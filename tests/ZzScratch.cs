using System;
using System.IO;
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
            sw.WriteLine("A " + GameHost.Execute("click SettingsTab"));
            sw.WriteLine("B " + GameHost.Execute("click Bg/Chooses/Sound"));
            sw.WriteLine("C " + GameHost.Execute("click Bg/Chooses/Language"));
            sw.WriteLine("D " + GameHost.Execute("click Bg/Language/View/French/Button"));
            GameHost.Execute("wait 1");
            sw.WriteLine(GameHost.Execute("screen"));
        }
        finally { Console.SetOut(old); File.WriteAllText("/tmp/scratch/out.txt", sw.ToString()); }
    }
}
