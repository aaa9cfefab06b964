using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily "welcome back" reward panel (pfb_Welcome Back Panel), opened at most once a day by
/// Facade.ShowWelcomeBackPanel. Receive asks for the rewarded ad of the daily diamonds (AdsEvent,
/// "r3"); when the ad gives the reward, AdsEvent.UpdateWelcomeBackPanelCount calls OnGiven, which
/// keeps today as the day of the welcome diamonds and swaps Receive for the closing button
/// (pushEventButton, which also logs its event).
/// </summary>
public class WelcomeBackPanel : MonoBehaviour
{
    public Button Receive;
    public PushEventButton pushEventButton;
    public Text Top;

    private void Awake()
    {
        // AdsEvent reaches the panel through this static when the ad's reward arrives.
        AdsEvent.welcomeBackPanel = this;
        pushEventButton.GetComponent<Button>().onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void OnGiven()
    {
        Facade.Instance.playerData.FinalWelcomeDiamondDateTime = DateTime.Now.Ticks.ToString();
        Receive.gameObject.SetActive(false);
        pushEventButton.gameObject.SetActive(true);
    }
}
