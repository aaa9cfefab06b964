/*
 * Drives the lottery menu button: it shows or hides a red-dot image from the player's lottery flag
 * and today's draw count, logs analytics events on show and click, and opens the lottery panel. It
 * reads and writes player state held by Facade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LotteryButton : MonoBehaviour
{
    public Button showLotteryPanel;
    public Image Image;
    private void Start()
    {
        // Start shows the dot only when no draw has happened today, but Update recomputes it every
        // frame with the looser test of fewer than three draws, so this setting lasts only until
        // the first Update.
        if (Facade.Instance.GetLotteryCount1Day() == 0 && Facade.Instance.playerData.LottertRed == 1)
        {
            Image.gameObject.SetActive(true);
        }
        else
        {
            Image.gameObject.SetActive(false);
        }
        Dictionary<string, string> properties = new Dictionary<string, string>();
        properties.Add("red", Facade.Instance.playerData.LottertRed.ToString());
        PushEventButton.PushEvent(PushEventButton.PushEventType.MenuLotteryIcon.ToString(), properties);
    }

    public void ShowPanel()
    {
        Dictionary<string, string> properties = new Dictionary<string, string>();
        properties.Add("u", Facade.Instance.GetUserInfo);
        properties.Add("red", Facade.Instance.playerData.LottertRed.ToString());
        PushEventButton.PushEvent(PushEventButton.PushEventType.clicklottery.ToString(), properties);
		Facade.Instance.ShowLotteryPanel (false);
        // Setting finalSignInTime to now makes NotificationTest's daily-reward check see a sign-in
        // dated today, so the sign-in popup is not raised again on the next focus today.
        if(Facade.Instance.playerData.LottertRed == 1 && Facade.Instance.GetSignInCount() > 7 && Facade.Instance.playerData.LotteryCounr1Day == 0)
        {
            Facade.Instance.finalSignInTime = System.DateTime.Now;
        }
        // Clearing the flag after the panel opens keeps the dot hidden until some other code sets
        // LottertRed back to 1.
        Facade.Instance.playerData.LottertRed = 0;
        Image.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (NetTime.Instance.GetSync)
        {
            Facade.Instance.LotteryTimeReset();
        }
        if (Facade.Instance.playerData.LottertRed == 1 && Facade.Instance.playerData.LotteryCounr1Day < 3)
        {
            Image.gameObject.SetActive(true);
        }
        else
        {
            Image.gameObject.SetActive(false);
        }
    }
}
