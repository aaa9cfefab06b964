/*
 * Success panel whose close button asks Facade to close the VIP get panel.
 */
using UnityEngine;

public class VIPSuccessPanel : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public void ClosePanel()
    {
        Facade.Instance.CloseVipGetPanel();
    }

    public void Facebook()
    {

    }

    public void Line()
    {

    }

    public void KaKao()
    {

    }
}
