/*
 * Reports click and show analytics events for a popup button, naming each event by appending
 * buttonName to an event-type name. It can also open the VIP panel with this button's name as the
 * source.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Button))]
public class GameOverPanelPopupBtn : MonoBehaviour
{
    public string buttonName;
    // Use this for initialization
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(delegate
        {
            // With a buttonName of "Vip", for example, the click event is named
            // "CLICK_207_POPUP_BTN_Vip".
            PushEventButton.PushEvent("" + PushEventButton.PushEventType.CLICK_207_POPUP_BTN_ + buttonName);
        });
    }

    public void PushShow()
    {
        PushEventButton.PushEvent("" + PushEventButton.PushEventType.SHOW_207_POPUP_BTN_ + buttonName);
    }

    public void ShowVIPPanel()
    {
        Facade.Instance.ShowVipPanel(false, (int)PayType.Homepage, buttonName);
    }
}
