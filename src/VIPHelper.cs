/*
 * Button hooks that ask Facade to show the VIP panel; ShowVIPPanel2 does so only when
 * playerData.VIP is 0.
 */
using UnityEngine;

public class VIPHelper : MonoBehaviour
{
    public void ShowVIPPanel2()
    {
        if (Facade.Instance.playerData.VIP == 0)
        {
            Facade.Instance.ShowVipPanel(false, 2, string.Empty);
        }
    }

    public void ShowVIPPanel201_2()
    {
        Facade.Instance.ShowVipPanel(false, 3, string.Empty);
    }
}
