/*
 * Wires the attached Button's click to open the Facade's buy-revive panel.
 */
using UnityEngine;
using UnityEngine.UI;
public class RevivePurchaseButton : MonoBehaviour {
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(Facade.Instance.ShowBuyRevivePanel);
    }
}
