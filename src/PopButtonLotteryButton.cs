/*
 * Opens the lottery panel through the Facade when ShowLotteryButon is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopButtonLotteryButton : MonoBehaviour {

    public void ShowLotteryButon()
    {
        Facade.Instance.ShowLotteryPanel(true);
    }
}
