using UnityEngine;

public class TextColor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Applied once at Start, so later BGColor changes are not picked up.
        gameObject.GetComponent<UnityEngine.UI.Text>().color = Facade.Instance.BGColor();
    }
}
