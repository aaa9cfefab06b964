using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstLaunchBootsThroughTheHostToTheMenuWithTheStageTableAndTheGuide()
    {
        TestGame.Fresh();
        TestGame.BootToMenu();

        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(Facade.Instance.inited);
        Assert.Equal(new[] { 1, 2, 3, 5, 4, 6, 999 }, Facade.Instance.GetStageSceneNameList());
        string screen = GameHost.Execute("screen");
        Assert.Contains("\"Line Dance\"", screen);
        Assert.Contains("pfb_GuidePanel(Clone)", screen);
        Assert.DoesNotContain("Logo", screen);
    }
}
