using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One prize slot of the lottery wheel (pfb_Gift&lt;nameid&gt;), named after the prize's nameid so
/// that the spin finds the slot of the prize drawn. number shows the amount: "x10", or "3H" for the
/// hour prizes.
/// </summary>
public class GiftUI : MonoBehaviour
{
    public Text number;

    public void InitUI(Lottery lottery)
    {
        if (lottery.type == "3" || lottery.type == "4")
        {
            number.text = lottery.number + "H";
        }
        else
        {
            number.text = "x" + lottery.number;
        }
    }

    public void OnRecyle()
    {
        number.text = string.Empty;
    }
}
